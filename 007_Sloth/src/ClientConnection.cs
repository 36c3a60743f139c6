/*
 * Server-side record of one remote client around its Lidgren connection; Key and Address are read
 * from that connection on every access, while Username, State and LastPingTime are plain settable
 * values.
 */
using System;
using System.Net;
using Lidgren.Network;

namespace Sloth
{
  public sealed class ClientConnection
  {
    private Server server;

    internal NetConnection rawConnection;

    public string Key
    {
      get
      {
        return rawConnection.RemoteUniqueIdentifier.ToString();
      }
    }

    public string Username { get; set; }

    public IPAddress Address
    {
      get
      {
        return rawConnection.RemoteEndpoint.Address;
      }
    }

    public ConnectionState State { get; set; }

    public DateTime LastPingTime { get; set; }

    public ClientConnection(Server server, NetConnection rawConnection)
    {
      this.server = server;
      this.rawConnection = rawConnection;
    }
  }
}
