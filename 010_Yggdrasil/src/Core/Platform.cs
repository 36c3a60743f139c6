namespace Yggdrasil.Core {
	/// <summary>
	/// Describes the various platforms that Yggdrasil supports.
	/// </summary>
  public enum Platform {
		/// <summary>
		/// Unknown is 0 and is therefore the value of any unset Platform.
		/// </summary>
		Unknown,
		PC,
		Android
	}
}
