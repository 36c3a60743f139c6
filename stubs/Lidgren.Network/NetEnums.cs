// Stand-in for Lidgren.Network, written for this project (Lidgren.Network is served by no registry here).
// It carries only what 007_Sloth calls. Messages travel over TCP streams, so every delivery method
// is delivered reliably and in order; the method is still carried with each message.
namespace Lidgren.Network
{
	/// <summary>
	/// How a message should be delivered. Over this stand-in's TCP streams every method arrives reliably and in order.
	/// </summary>
	public enum NetDeliveryMethod : byte
	{
		Unreliable = 1,
		UnreliableSequenced = 2,
		ReliableUnordered = 34,
		ReliableSequenced = 35,
		ReliableOrdered = 67,
	}

	/// <summary>
	/// The kinds of message that <see cref="NetPeer.ReadMessage"/> hands out.
	/// </summary>
	public enum NetIncomingMessageType
	{
		Error = 0,
		StatusChanged = 1,
		ConnectionApproval = 4,
		Data = 8,
		VerboseDebugMessage = 512,
		DebugMessage = 1024,
		WarningMessage = 2048,
		ErrorMessage = 4096,
	}

	/// <summary>
	/// The states a <see cref="NetConnection"/> passes through. A StatusChanged message carries one of these as a byte, followed by a reason string.
	/// </summary>
	public enum NetConnectionStatus : byte
	{
		None = 0,
		InitiatedConnect = 1,
		RespondedAwaitingApproval = 3,
		Connected = 5,
		Disconnecting = 6,
		Disconnected = 7,
	}
}
