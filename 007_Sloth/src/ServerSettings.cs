namespace Sloth
{
  /// <summary>
  /// Represents the underlying configuration for a "server" that hosts a game.
  /// </summary>
  public sealed class ServerSettings
  {
    /// <summary>
    /// Gets or sets the name of the application associated with this server.
    /// </summary>
    public string ApplicationName { get; set; }

    /// <summary>
    /// Gets or sets the port number on which this server awaits connections.
    /// </summary>
    public int PortNumber { get; set; }

    /// <summary>
    /// Gets or sets the name associated with this server.  This name may be
    /// displayed to clients through <see cref="SearchForHosts"/>.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the username associated with the local "host".  A host is a
    /// specialized "client" that is also responsible for managing network
    /// communication involving remote clients as wel as simulating the game.
    /// </summary>
    public string HostUsername { get; set; }

    /// <summary>
    /// Gets or sets the password that clients must supply in order to connect
    /// to the server.
    /// </summary>
    public string Password { get; set; }

    /// <summary>
    /// Gets or sets the maximum number of clients that may be connected to the
    /// <see cref="Server"/> at once.
    /// </summary>
    public int MaximumNumberOfConnections { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the game hosted by the server
    /// allows cheats.  The meaning of a "cheat" depends on the game and is the
    /// responsibility of the user.
    /// </summary>
    public bool AllowCheats { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ServerSettings"/> class
    /// based on the specified name for the underlying application (see
    /// <see cref="ApplicationName"/>).
    /// </summary>
    /// <param name="applicationName">
    /// The name of the application associated with the "server".
    /// </param>
    public ServerSettings(string applicationName)
      : this(applicationName, 31491, "server", string.Empty, string.Empty, 3, true)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ServerSettings"/> class
    /// based on the specified settings.
    /// </summary>
    /// <param name="applicationName">
    /// The name of the application associated with the "server".
    /// </param>
    /// <param name="portNumber">The port number for the "server".</param>
    /// <param name="serverName">The name for the "server".</param>
    /// <param name="hostUsername">The username for the "server host".</param>
    /// <param name="password">
    /// The password that a client must supply in order to connect.
    /// </param>
    /// <param name="maxNumberOfConnections">
    /// The maximum number of clients that may connect to the "server".
    /// </param>
    /// <param name="allowCheats">
    /// A value indicating whether the game hosted by the server allows cheats.
    /// </param>
    public ServerSettings(string applicationName, int portNumber,
      string serverName, string hostUsername, string password,
      int maxNumberOfConnections, bool allowCheats)
    {
      // The one-argument constructor uses port 31491, the name "server", an empty host username
      // and password, at most 3 connections, and cheats allowed. No value is validated here.
      ApplicationName = applicationName;
      PortNumber = portNumber;
      Name = serverName;
      // A client requesting this name is given a suffixed one, such as "Name #2", when it
      // connects.
      HostUsername = hostUsername;
      // An empty, null or whitespace password disables the password check, so any password is
      // accepted.
      Password = password;
      // The client count is compared with >=, so 3 admits at most three remote clients. Zero or a
      // negative value rejects every client as ServerFull.
      MaximumNumberOfConnections = maxNumberOfConnections;
      AllowCheats = allowCheats;
    }
  }
}
