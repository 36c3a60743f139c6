/*
 * Entry point: creates a GameEngine, runs it, and disposes it when Run returns.
 */
using System;

using CydeNo.Core;

namespace CydeNo.Core
{
  public static class Program
  {
    private static GameEngine game;

    [STAThread]
    private static void Main()
    {
      using (game = new GameEngine())
        game.Run();
    }
  }
}
