using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Sloth;
using Sloth.Packets;
using Xunit;

namespace BattleArenaGame.Tests
{
    // Sloth's own Server and Client, in this process, over the Lidgren.Network stand-in on 127.0.0.1.
    public class SlothTests
    {
        /// <summary>
        /// Passed to both ServerSettings and ClientSettings, so the two ends share it.
        /// </summary>
        private const string AppName = "slothtest";
        /// <summary>
        /// Upper bound for each WaitFor poll; reaching it fails the test.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);

        // A game-defined packet: what arrives is recorded in the userData object the Server/Client hand to Process.
        public sealed class ScoreTestPacket : PacketBase
        {
            public int Score { get; set; }
            public string Name { get; set; }
            public float Speed { get; set; }
            public bool Alive { get; set; }
            public long Ticks { get; set; }

            /// <summary>
            /// Deserialize must read the fields in exactly this order and with the same types,
            /// since the stream carries no field names.
            /// </summary>
            public override void Serialize(BinaryWriter writer)
            {
                writer.Write(Score);
                writer.Write(Name);
                writer.Write(Speed);
                writer.Write(Alive);
                writer.Write(Ticks);
            }

            public override void Deserialize(BinaryReader reader)
            {
                Score = reader.ReadInt32();
                Name = reader.ReadString();
                Speed = reader.ReadSingle();
                Alive = reader.ReadBoolean();
                Ticks = reader.ReadInt64();
            }

            /// <summary>
            /// data is the object given to Server.Start or Client.Connect, here always a
            /// ConcurrentQueue, so the packet records itself wherever it arrived.
            /// </summary>
            public override void Process(Server server, Client target, object data)
            {
                ((ConcurrentQueue<ScoreTestPacket>)data).Enqueue(this);
            }

            /// <summary>
            /// Only the score goes into the packet log.
            /// </summary>
            protected override void Log(XElement parent)
            {
                parent.Add(new XElement("Score", Score));
            }
        }

        /// <summary>
        /// Polls every 10 ms until the condition holds, and fails the test with the name of what it
        /// was waiting for once Timeout has passed.
        /// </summary>
        private static void WaitFor(Func<bool> condition, string what)
        {
            DateTime end = DateTime.UtcNow + Timeout;
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "Timed out waiting for " + what);
                Thread.Sleep(10);
            }
        }

        private sealed class ServerProbe : IDisposable
        {
            public readonly Server Server;
            public readonly int Port;
            public readonly ConcurrentQueue<ScoreTestPacket> Received = new ConcurrentQueue<ScoreTestPacket>();
            public readonly ConcurrentQueue<ClientConnection> Connected = new ConcurrentQueue<ClientConnection>();
            public readonly ConcurrentQueue<ClientConnection> Disconnected = new ConcurrentQueue<ClientConnection>();

            /// <summary>
            /// versionKey must match the client's for a connection to be accepted; check, when
            /// given, is called with each connect packet, and a false result refuses the connection
            /// as HostDenied.
            /// </summary>
            public ServerProbe(string versionKey, string password = "", int maxClients = 4, Func<ConnectPacket, bool> check = null)
            {
                Port = GameHost.FreePort();
                Server = new Server(new ServerSettings(AppName, Port, "test server", "host", password, maxClients, false), versionKey);
                // Without this registration the server drops ScoreTestPacket like any other
                // unregistered type.
                Server.RegisterPacketType<ScoreTestPacket>();
                Server.ConnectCheckCallback = check;
                Server.ClientConnected += (sender, args) => Connected.Enqueue(args.Client);
                Server.ClientDisconnected += (sender, args) => Disconnected.Enqueue(args.Client);
                // Received becomes the data object handed to each packet's Process.
                Server.Start(Received);
            }

            public void Dispose()
            {
                Server.Stop();
            }
        }

        private sealed class ClientProbe : IDisposable
        {
            public readonly Client Client;
            public readonly ConcurrentQueue<ScoreTestPacket> Received = new ConcurrentQueue<ScoreTestPacket>();
            public readonly ConcurrentQueue<ConnectResponsePacket> Responses = new ConcurrentQueue<ConnectResponsePacket>();
            public readonly ConcurrentQueue<string> Disconnects = new ConcurrentQueue<string>();

            /// <summary>
            /// A logFile turns on the client's packet logging to that XML file, which the message
            /// test reads to see relayed chat.
            /// </summary>
            public ClientProbe(int port, string versionKey, string username, string password = "", string logFile = null)
            {
                Client = new Client(versionKey);
                Client.Settings = new ClientSettings(AppName, "127.0.0.1", port, password, username);
                Client.RegisterPacketType<ScoreTestPacket>();
                Client.ConnectResponse = packet => Responses.Enqueue(packet);
                Client.Disconnected = reason => Disconnects.Enqueue(reason);
                if (logFile != null)
                {
                    Client.PacketLogFileName = logFile;
                    Client.LogPackets = true;
                }
                Client.Connect(Received);
            }

            /// <summary>
            /// Peeks rather than dequeues, so repeated calls return the same first response.
            /// </summary>
            public ConnectResponsePacket Response()
            {
                WaitFor(() => !Responses.IsEmpty, "the connect response");
                ConnectResponsePacket response;
                Responses.TryPeek(out response);
                return response;
            }

            public void Dispose()
            {
                // Ends the connection with a reason, which the server reports through
                // ClientDisconnected.
                Client.Disconnect("test over");
            }
        }

        private static ScoreTestPacket Score(int score, string name)
        {
            // Derived fields give each score a checkable shape: Score(3) has Speed 1.5, Alive
            // false (odd) and Ticks 1000000000003, beyond int range, so the long round-trip is
            // tested.
            return new ScoreTestPacket { Score = score, Name = name, Speed = score * 0.5f, Alive = score % 2 == 0, Ticks = 1000000000000L + score };
        }

        [Fact]
        public void ServerApprovesMatchingVersion_PacketsFlowBothWays_RefusesOtherVersion_SeesDisconnect()
        {
            using (ServerProbe server = new ServerProbe("1.0"))
            {
                using (ClientProbe alice = new ClientProbe(server.Port, "1.0", "alice"))
                {
                    Assert.Equal(ConnectResult.Success, alice.Response().Result);
                    // The second call sees the same packet, because Response only peeks.
                    Assert.Equal("alice", alice.Response().Username);
                    WaitFor(() => server.Connected.Count == 1, "ClientConnected");
                    ClientConnection connection = server.Connected.Single();
                    Assert.Equal("alice", connection.Username);
                    // The server's connection record and the client agree on the key.
                    Assert.Equal(alice.Client.Key, connection.Key);
                    Assert.Equal(IPAddress.Loopback, connection.Address);
                    Assert.Equal(ConnectionState.Connected, alice.Client.ConnectionState);

                    // Client to server; the server tags the packet with the sender's key.
                    alice.Client.SendPacket(Score(3, "up3"), DeliveryMethod.ReliableSequenced);
                    WaitFor(() => server.Received.Count == 1, "the client's packet");
                    ScoreTestPacket third = server.Received.Single();
                    Assert.Equal("up3", third.Name);
                    Assert.Equal(1.5f, third.Speed);
                    Assert.False(third.Alive);
                    Assert.Equal(1000000000003L, third.Ticks);
                    // ClientKey is not among the serialized fields, so it must have been set on
                    // the server side.
                    Assert.Equal(alice.Client.Key, third.ClientKey);

                    // Server to client: SendPacket to one connection and Broadcast.
                    server.Server.SendPacket(Score(10, "down"), connection, DeliveryMethod.Standard);
                    server.Server.SendPacket(Score(11, "down"), connection, DeliveryMethod.ReliableUnordered);
                    server.Server.Broadcast(Score(12, "all"), DeliveryMethod.Sequenced);
                    WaitFor(() => alice.Received.Count == 3, "the server's packets");
                    // Three delivery methods give no shared order, so the scores are sorted before
                    // comparison.
                    Assert.Equal(new[] { 10, 11, 12 }, alice.Received.Select(p => p.Score).OrderBy(s => s));

                    // A ping from the server is answered by the client, which marks the connection as connected.
                    Assert.Equal(ConnectionState.Unknown, connection.State);
                    server.Server.SendPacket(new PingPacket(null, false), connection);
                    WaitFor(() => connection.State == ConnectionState.Connected, "the ping response");

                    // A client with another version key is refused, and the server never lists it.
                    using (ClientProbe old = new ClientProbe(server.Port, "0.9", "bob"))
                    {
                        // bob's version key 0.9 differs from the server's 1.0.
                        Assert.Equal(ConnectResult.IncompatibleVersions, old.Response().Result);
                        WaitFor(() => old.Client.ConnectionState == ConnectionState.Disconnected, "the refused client to disconnect");
                        // The refused client never raised ClientConnected and never appears in
                        // ClientConnections.
                        Assert.Single(server.Connected);
                        Assert.Equal(1, server.Server.ClientConnections.Count);
                    }

                    alice.Client.Disconnect("leaving");
                    WaitFor(() => server.Disconnected.Count == 1, "ClientDisconnected");
                    Assert.Equal(alice.Client.Key, server.Disconnected.Single().Key);
                    Assert.Equal(0, server.Server.ClientConnections.Count);
                    Assert.Equal(ConnectionState.Disconnected, alice.Client.ConnectionState);
                }
            }
        }

        [Fact]
        public void ConnectRules_PasswordHostCheckAndUniqueNames()
        {
            // The check callback refuses only the name "mallory".
            using (ServerProbe server = new ServerProbe("1.0", "secret", 4, packet => packet.Username != "mallory"))
            {
                // eve offers "guess" against the server's "secret".
                using (ClientProbe wrongPassword = new ClientProbe(server.Port, "1.0", "eve", "guess"))
                    Assert.Equal(ConnectResult.InvalidPassword, wrongPassword.Response().Result);

                // mallory has the right password and version, so only the check refuses it, and
                // the result is HostDenied.
                using (ClientProbe denied = new ClientProbe(server.Port, "1.0", "mallory", "secret"))
                    Assert.Equal(ConnectResult.HostDenied, denied.Response().Result);

                // One after the other, so that the first "alice" keeps her name.
                using (ClientProbe first = new ClientProbe(server.Port, "1.0", "alice", "secret"))
                {
                    Assert.Equal(ConnectResult.Success, first.Response().Result);
                    // Both later names clash, "alice" with the connected client and "host" with
                    // the host name given in ServerSettings, so each gets " #2" appended.
                    using (ClientProbe second = new ClientProbe(server.Port, "1.0", "alice", "secret"))
                    using (ClientProbe hostName = new ClientProbe(server.Port, "1.0", "host", "secret"))
                    {
                        Assert.Equal(ConnectResult.Success, second.Response().Result);
                        Assert.Equal(ConnectResult.Success, hostName.Response().Result);
                        Assert.Equal("alice", first.Client.Username);
                        Assert.Equal("alice #2", second.Client.Username);
                        Assert.Equal("host #2", hostName.Client.Username);
                        WaitFor(() => server.Connected.Count == 3, "three accepted clients");
                        Assert.Equal(new[] { "alice", "alice #2", "host #2" }, server.Server.ClientConnections.Select(c => c.Username).OrderBy(n => n));
                    }
                }
                // Leaving the using blocks disposes hostName, second, then first; eve and mallory
                // were never connected, so three disconnects are expected.
                WaitFor(() => server.Disconnected.Count == 3, "three disconnects");

                using (ClientProbe braces = new ClientProbe(server.Port, "1.0", "{carol}", "secret"))
                {
                    Assert.Equal(ConnectResult.Success, braces.Response().Result);
                    WaitFor(() => server.Connected.Count == 4, "a name with braces");
                }
            }
        }

        [Fact]
        public void FullServer_StoppedServer_AndMissingServer_ReachTheClientAsDisconnects()
        {
            // maxClients is 1, so the server holds at most one client.
            using (ServerProbe server = new ServerProbe("1.0", "", 1))
            {
                using (ClientProbe first = new ClientProbe(server.Port, "1.0", "alice"))
                {
                    Assert.Equal(ConnectResult.Success, first.Response().Result);

                    // The server holds at most MaximumNumberOfConnections and answers the next one ServerFull.
                    using (ClientProbe extra = new ClientProbe(server.Port, "1.0", "bob"))
                    {
                        Assert.Equal(ConnectResult.ServerFull, extra.Response().Result);
                        // A ServerFull answer leaves the client already disconnected when the
                        // response is read.
                        Assert.Equal(ConnectionState.Disconnected, extra.Client.ConnectionState);
                        Assert.Single(server.Connected);
                    }

                    // Stopping while alice is connected sends her the reason checked next; the
                    // probe's Dispose calls Stop again on leaving the block.
                    server.Server.Stop();
                    WaitFor(() => !first.Disconnects.IsEmpty, "the stopped server's disconnect");
                    Assert.Equal("Server stopped", first.Disconnects.First());
                    Assert.Equal(ConnectionState.Disconnected, first.Client.ConnectionState);
                }
            }

            // No server is started on the port from GameHost.FreePort, so the connect fails and
            // the client reports exactly one disconnect.
            using (ClientProbe nobody = new ClientProbe(GameHost.FreePort(), "1.0", "alice"))
            {
                WaitFor(() => !nobody.Disconnects.IsEmpty, "the failed connect");
                Assert.Single(nobody.Disconnects);
                Assert.Equal(ConnectionState.Disconnected, nobody.Client.ConnectionState);
            }
        }

        [Fact]
        public void MessagesAndUnknownPackets_AreRelayedOrDropped()
        {
            // Bob's packet log, unique to each run and deleted in finally.
            string log = Path.Combine(Path.GetTempPath(), "sloth-" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                using (ServerProbe server = new ServerProbe("1.0"))
                using (ClientProbe alice = new ClientProbe(server.Port, "1.0", "alice"))
                {
                    Assert.Equal(ConnectResult.Success, alice.Response().Result);
                    // Only bob logs packets, so the log shows what the server relayed to him.
                    using (ClientProbe bob = new ClientProbe(server.Port, "1.0", "bob", "", log))
                    {
                        Assert.Equal(ConnectResult.Success, bob.Response().Result);
                        WaitFor(() => server.Connected.Count == 2, "two clients");

                        // The server prefixes a chat message with the sender's name and relays it to everyone else.
                        alice.Client.SendPacket(new MessagePacket { Message = "hello" }, DeliveryMethod.ReliableOrdered);
                        // Chat reaches bob only through the server, which adds the sender's name
                        // as a prefix.
                        WaitFor(() => LoggedMessages(log).Contains("alice: hello"), "the relayed message in bob's packet log");

                        // A packet type the server has not registered (ClientConnectedPacket is a client-side packet) is dropped; the connection keeps working.
                        alice.Client.SendPacket(new ClientConnectedPacket { Username = "ignored" });
                        // This score packet following the dropped one proves the connection
                        // survived.
                        alice.Client.SendPacket(Score(7, "after"), DeliveryMethod.ReliableOrdered);
                        WaitFor(() => server.Received.Count == 1, "the packet after the unknown one");
                        Assert.Equal(7, server.Received.Single().Score);

                        // Bob hears that alice left.
                        alice.Client.Disconnect("bye");
                        WaitFor(() => LoggedMessages(log).Contains("alice disconnected"), "the leave notice in bob's packet log");
                    }
                }
            }
            finally
            {
                // File.Delete does nothing if the log was never created.
                File.Delete(log);
            }
        }

        /// <summary>
        /// Reads the text of every Message element in the log; while the client is still writing,
        /// the file may be locked or incomplete, so those errors return an empty array and WaitFor
        /// tries again.
        /// </summary>
        private static string[] LoggedMessages(string log)
        {
            try
            {
                return XDocument.Load(log).Descendants("Message").Select(e => e.Value).ToArray();
            }
            catch (Exception e) when (e is IOException || e is XmlException)
            {
                return new string[0];
            }
        }
    }
}
