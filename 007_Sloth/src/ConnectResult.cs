namespace Sloth
{
	/// <summary>
	/// Enumeration of all the results a connection to a client may have.
	/// </summary>
	public enum ConnectResult
	{
		/// <summary>
		/// Success is zero, the default for an unassigned field of this type.
		/// </summary>
		Success,
		InvalidPassword,
		ServerFull,
		HostDenied,
		IncompatibleVersions,
	}
}
