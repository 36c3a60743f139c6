using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Scribe.Packages {
	/// <summary>
	/// An abstract package which provides basic stream functionality.
	/// </summary>
	public abstract class StreamPackageBase : PackageBase {
		/// <summary>
		/// Guards the cached name and stream so they always change together.
		/// </summary>
		private object lockObject = new object();
		/// <summary>
		/// A one-entry cache of the last name looked up. It can hold null for a name that was not
		/// found.
		/// </summary>
		private string cachedStreamName = null;
		private Stream cachedStream = null;

		/// <summary>
		/// A collection of streams keyed by name.
		/// </summary>
		private Dictionary<string, Stream> streams = new Dictionary<string, Stream>();

		/// <summary>
		/// Creates a new stream package and binds it to the specified virtual machine.
		/// </summary>
		/// <param name="virtualMachine"><see cref="Scribe.VirtualMachine"/> The virtual machine to bind this package to.</param>
		protected StreamPackageBase(VirtualMachine virtualMachine)
			: base(virtualMachine) {
		}

		private void SetCache(string name, Stream stream) {
			lock(lockObject) {
				cachedStreamName = name;
				cachedStream = stream;
			}
		}
		/// <summary>
		/// Checks to see if the stream specified by the name exists.
		/// </summary>
		// The name of the stream to check for.
		protected bool StreamExists(string name) {
			return streams.ContainsKey(name);
		}
		/// <summary>
		/// Gets the stream with the specified name or null if it does not exist.
		/// </summary>
		/// <param name="name">The name of the stream to retrieve.</param>
		/// <param name="mustExist">True if an exception must be thrown if the stream does not exist.</param>
		// The name of the stream to retrieve.
		protected Stream GetStream(string name, bool mustExist) {
			Stream result;

			lock(lockObject) {
				// A hit on the last name returns the cached stream without consulting the
				// dictionary.
				if(cachedStreamName == name)
					return cachedStream;

				if(!streams.TryGetValue(name, out result))
					if(mustExist)
						throw new ArgumentException(string.Format("A stream with the key {0} does not exist.", name));
					else
						result = null;
			}

			// Cache the stream both in case it was null from the initial request and to cache it so subsequent requests
			// are faster.
			SetCache(name, result);

			return result;
		}
		/// <summary>
		/// Adds the specified stream, keyed by the supplied name, to the manager.
		/// </summary>
		/// <param name="name">The name to key the stream by.</param>
		/// <param name="stream">The stream to start managing.</param>
		protected void AddStream(string name, Stream stream) {
			// Add throws on a duplicate name. Re-caching afterwards replaces any null cached
			// earlier for this name by GetStream(name, false).
			streams.Add(name, stream);
			SetCache(name, stream);
		}
		/// <summary>
		/// Removes a stream managed by this class.
		/// </summary>
		/// <param name="name">The name of the stream to remove.</param>
		/// <returns>True if the stream was removed, otherwise false.</returns>
		protected bool RemoveStream(string name) {
			// The cache is cleared first so a later lookup cannot return the removed stream.
			// Returns false if the name was not managed.
			if(cachedStreamName == name)
				SetCache(null, null);

			return streams.Remove(name);
		}
	}
}
