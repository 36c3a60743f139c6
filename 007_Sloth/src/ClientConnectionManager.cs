/*
 * Keeps the server's connected clients in a keyed collection indexed by each connection's Key, the
 * remote unique identifier as a string. AddClient and RemoveClient invoke the ClientConnected and
 * ClientDisconnected callbacks only after the collection has changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Sloth
{
  /// <summary>
  /// Represents a type of <see cref="Collection{T}"/> that manages a set of
  /// <see cref="ClientConnection"/> objects that can be referenced by ID.
  /// </summary>
  public sealed class ClientConnectionManager : IEnumerable<ClientConnection>
  {
    private sealed class ClientCollection :
      KeyedCollection<string, ClientConnection>
    {
      /// <summary>
      /// The key is read from the live connection, so an item needs its rawConnection set before it
      /// is added.
      /// </summary>
      protected override string GetKeyForItem(ClientConnection item)
      {
        return item.Key;
      }
    }

    private ClientCollection clients = null;

    public ClientConnection[] Clients
    {
      // Returns a copy, so callers can enumerate it while clients are added or removed.
      get { return clients.ToArray(); }
    }

    public int Count
    {
      get { return clients.Count; }
    }

    /// <summary>
    /// Invoked when a <see cref="ClientConnection"/> connects to the
    /// <see cref="Server"/>.
    /// </summary>
    public Action<ClientConnection> ClientConnected { get; set; }

    /// <summary>
    /// Invoked when a <see cref="ClientConnection"/> disconnects from the
    /// <see cref="Server"/>.
    /// </summary>
    public Action<ClientConnection> ClientDisconnected { get; set; }

    public ClientConnection this[string clientKey]
    {
      // Throws KeyNotFoundException for an unknown key; ClientKeyExists can check first.
      get { return clients[clientKey]; }
    }

    public ClientConnectionManager()
    {
      clients = new ClientCollection();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    public bool ClientKeyExists(string clientKey)
    {
      return clients.Contains(clientKey);
    }

    /// <summary>
    /// Linear, case-sensitive scan; ConnectPacket uses it to make usernames unique.
    /// </summary>
    public bool ClientUsernameExists(string username)
    {
      foreach (ClientConnection client in clients)
      {
        if (client.Username == username)
          return true;
      }

      return false;
    }

    public void AddClient(ClientConnection client)
    {
      // A duplicate key throws here, before ClientConnected runs.
      clients.Add(client);

      if (ClientConnected != null)
      {
        ClientConnected(client);
      }
    }

    public void RemoveClient(ClientConnection client)
    {
      if (clients.Remove(client))
      {
        if (ClientDisconnected != null)
        {
          ClientDisconnected(client);
        }
      }
    }

    public void RemoveClient(string clientKey)
    {
      ClientConnection client = null;

      // An unknown key is ignored and raises no callback.
      if (clients.Contains(clientKey))
      {
        client = clients[clientKey];
        clients.Remove(clientKey);

        if (ClientDisconnected != null)
        {
          ClientDisconnected(client);
        }
      }
    }

    public IEnumerator<ClientConnection> GetEnumerator()
    {
      return clients.GetEnumerator();
    }
  }
}
