namespace Sloth
{
  /// <summary>
  /// Represents the underlying configuration for a "client" that connects to
  /// a "server" and plays a game.
  /// </summary>
  public sealed class ClientSettings
  {
    /// <summary>
    /// Gets or sets the name of the application associated with this client.
    /// </summary>
    public string ApplicationName { get; set; }

    /// <summary>
    /// Gets or sets the address of the host to which this client connects.
    /// </summary>
    public string HostAddress { get; set; }

    /// <summary>
    /// Gets or sets the port number on which the host associated with this
    /// client awaits connections.
    /// </summary>
    public int PortNumber { get; set; }

    /// <summary>
    /// Gets or sets the password that this client must supply in order to
    /// connect to the host.
    /// </summary>
    public string ServerPassword { get; set; }

    /// <summary>
    /// Gets or sets the name with which this client connects to the host.
    /// </summary>
    public string Username { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ClientSettings"/> class
    /// based on the specified application name.
    /// </summary>
    /// <param name="applicationName">
    /// The name of the application associated with the client.
    /// </param>
    public ClientSettings(string applicationName)
      : this(applicationName, "127.0.0.1", 31491, string.Empty, "Player")
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ClientSettings"/> class
    /// based on the specified settings.
    /// </summary>
    /// <param name="applicationName">
    /// The name of the application associated with the client.
    /// </param>
    /// <param name="hostAddress">
    /// The address of the host to which the client connects.
    /// </param>
    /// <param name="portNumber">
    /// The port number on which the host awaits connections.
    /// </param>
    /// <param name="serverPassword">
    /// The password that the client must supply in order to connect to the host.
    /// </param>
    /// <param name="username">
    /// The name with which the client connects to the host.
    /// </param>
    public ClientSettings(string applicationName, string hostAddress,
      int portNumber, string serverPassword, string username)
    {
      ApplicationName = applicationName;
      HostAddress = hostAddress;
      PortNumber = portNumber;
      // Keep this non-null: ConnectPacket writes it with BinaryWriter.Write(string), which throws
      // on null.
      ServerPassword = serverPassword;
      // This is only a requested name; if it is taken, the server assigns a suffixed one such as
      // "Player #2" and returns it in its response.
      Username = username;
    }
  }
}
