using Lidgren.Network;

namespace Sloth
{
	/// <summary>
	/// Enumeration of delivery methods for packets.
	/// </summary>
	public enum DeliveryMethod
	{
		/// <summary>
		/// Send normal packets, unreliable and unordered.
		/// </summary>
		Standard = NetDeliveryMethod.Unreliable,

		/// <summary>
		/// Send sequenced packets, unreliable and ordered.
		/// </summary>
		Sequenced = NetDeliveryMethod.UnreliableSequenced,

		/// <summary>
		/// Send reliable packets, reliable but unordered.
		/// </summary>
		ReliableUnordered = NetDeliveryMethod.ReliableUnordered,

		/// <summary>
		/// Send reliable sequenced packets, reliable and ordered, except when two packets are sent at the same time - then ordering between these aren't guaranteed.
		/// </summary>
		ReliableSequenced = NetDeliveryMethod.ReliableSequenced,

		/// <summary>
		/// Send reliable ordered packets.
		/// </summary>
		ReliableOrdered = NetDeliveryMethod.ReliableOrdered,
	}
}
