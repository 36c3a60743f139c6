namespace Lust
{
	/// <summary>
	/// Determines how a looped animation is handled.
	/// </summary>
	public enum LoopStyle { None, Normal, PingPong }
}
