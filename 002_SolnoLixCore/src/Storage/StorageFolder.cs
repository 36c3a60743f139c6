/*
 * Storage locations, with Data as the zero default, then Music, Pictures and Movies.
 */
namespace SolnoLix.Core.Storage
{
	public enum StorageFolder
	{
		Data = 0,
		Music, Pictures, Movies
	}
}
