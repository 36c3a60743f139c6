namespace Sloth
{
	/// <summary>
	/// Enumeration of all the connection states that a <see cref="ClientConnection">client connection</see> can be in.
	/// </summary>
	public enum ConnectionState
	{
		/// <summary>
		/// Unknown is zero, the default for an unassigned field of this type.
		/// </summary>
		Unknown,
		Connecting,
		Connected,
		Pinging,
		Disconnected,
	}
}
