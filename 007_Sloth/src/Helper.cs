/*
 * Packet type IDs are the first eight ASCII bytes of the type name, read as a long.
 */
using System;
using System.Text;

namespace Sloth
{
  static class Helper
  {
    public static long GetPacketTypeValue(Type packetType)
    {
      return BitConverter.ToInt64(Encoding.ASCII.GetBytes(packetType.Name), 0);
    }
  }
}
