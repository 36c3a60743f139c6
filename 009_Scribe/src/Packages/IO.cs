using System;
using System.IO;
using System.Linq;

namespace Scribe.Packages {
	/// <summary>
	/// Provides common methods for reading/writing from/to files.
	/// </summary>
	public sealed class IO : StreamPackageBase {
		/// <summary>
		/// The directory this IO package is rooted in.
		/// </summary>
		private string directory;

		/// <summary>
		/// The constructor is private, so instances come only from Register and always carry a
		/// directory.
		/// </summary>
		private IO(string directory, VirtualMachine virtualMachine)
			: base(virtualMachine) {
			this.directory = directory;
		}

		#region Commands
		/// <summary>
		/// Checks for a file with the specified name and tells if it was found.
		/// Script definition: IO.CheckForFile 'destinationLiteralName' fileName
		/// </summary>
		/// <param name="destinationLiteralName">The name of the literal to store the result in.</param>
		/// <param name="fileName">The name of the file to look for.</param>
		[ScriptCommand("IO.CheckForFile")]
		public void CheckForFile(string destinationLiteralName, string fileName) {
			// Any directory part is stripped, so "sub/a.txt" is checked as "a.txt" inside the
			// package's directory.
			fileName = Path.GetFileName(fileName);
			fileName = Path.Combine(directory, fileName);
			this.VirtualMachine.SetLiteral(destinationLiteralName, File.Exists(fileName));
		}
		/// <summary>
		/// Opens a file for writing, either appending to it or creating it anew.
		/// Script definition: IO.OpenFile 'name' [append]
		/// </summary>
		/// <param name="fileName">The name of the file to open. This name is used as a identifier in subsequent stream commands.</param>
		/// <param name="append">True to append to the file, otherwise the file is created or overwritten.</param>
		[ScriptCommand("IO.OpenFile")]
		public void OpenFile(string fileName, bool append = false) {
			// The stripped name is also the stream key, so later commands must use the name
			// without its directory part.
			fileName = Path.GetFileName(fileName);

			// Duplicates are rejected before the FileStream is opened, so FileMode.Create cannot
			// truncate a file that is already open.
			if(GetStream(fileName, false) != null)
				throw new ArgumentException(string.Format("The file {0} is already open.", fileName), "fileName");

			string filePath = Path.Combine(directory, fileName);
			// Append creates a missing file and writes at its end. Create truncates an existing
			// file.
			AddStream(fileName, new FileStream(filePath, append ? FileMode.Append : FileMode.Create));
		}
		/// <summary>
		/// Writes the supplied data to the file specified.
		/// Script definition: IO.WriteToFile 'name' 'value'
		/// </summary>
		/// <param name="name">The name of the file to write to. This file must have been opened earlier.</param>
		/// <param name="value">The value to write to the file.</param>
		[ScriptCommand("IO.WriteToFile")]
		public void WriteToFile(string name, object value) {
			Stream stream = GetStream(name, true);
			// The writer is flushed but not disposed, because disposing it would close the shared
			// stream that later commands reuse.
			StreamWriter writer = new StreamWriter(stream);
			writer.Write(value);
			writer.Flush();
		}
		/// <summary>
		/// Writes a line of data to the file specified.
		/// Script definition: IO.WriteLineToFile 'name' 'value'
		/// </summary>
		/// <param name="name">The name of the file to write to. This file must have been opened earlier.</param>
		/// <param name="value">The value to write to the file.</param>
		[ScriptCommand("IO.WriteLineToFile")]
		public void WriteLineToFile(string name, object value) {
			Stream stream = GetStream(name, true);
			StreamWriter writer = new StreamWriter(stream);
			writer.WriteLine(value);
			writer.Flush();
		}
		/// <summary>
		/// Closes the file specified, allowing access by other processes such as NotePad.
		/// Script definition: IO.CloseFile 'name'
		/// </summary>
		/// <param name="name">The name of the file to close, as previously opened with OpenFile.</param>
		[ScriptCommand("IO.CloseFile")]
		public void CloseFile(string name) {
			// An unknown name throws. RemoveStream runs last so the cache entry for this name is
			// cleared too.
			Stream stream = GetStream(name, true);
			stream.Close();
			stream.Dispose();
			RemoveStream(name);
		}
		#endregion

		/// <summary>
		/// Initializes the package and registers all custom commands on the supplied virtual machine.
		/// </summary>
		/// <param name="directory">The directory the package reads and writes files in.</param>
		/// <param name="virtualMachine"><see cref="Scribe.VirtualMachine"/> The virtual machine to register the commands on.</param>
		public static void Register(string directory, VirtualMachine virtualMachine) {
			IO package = new IO(directory, virtualMachine);
			Helper.RegisterTaggedMethods(package, virtualMachine);
		}
	}
}
