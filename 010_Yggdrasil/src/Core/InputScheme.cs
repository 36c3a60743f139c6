namespace Yggdrasil.Core {
	/// <summary>
	/// Describes the various input schemes per hardware platform.
	/// </summary>
	public enum InputScheme {
		/// <summary>
		/// Implicit values follow declaration order, so KeyboardAndMouse is the default.
		/// </summary>
		KeyboardAndMouse,
		Touch,
		GamePad
	}
}
