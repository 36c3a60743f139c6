using System;

namespace Sloth
{
  /// <summary>
  /// Represents the arguments passed to any "client" event (such as :
  /// <see cref="Server.ClientConnected"/>).
  /// </summary>
  public sealed class ClientEventArgs : EventArgs
  {
    /// <summary>
    /// Gets the client responsible for raising the event.
    /// </summary>
    public ClientConnection Client { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ClientEventArgs"/> class
    /// based on the specified client.
    /// </summary>
    /// <param name="client">The client responsible for raising the event.</param>
    public ClientEventArgs(ClientConnection client)
    {
      // The private setter fixes the client once the arguments exist, so every handler sees the
      // same client.
      Client = client;
    }
  }
}
