/*
 * Gives scripts run by the VirtualMachine binary file I/O inside one directory. Register builds a
 * single instance bound to that directory and exposes its tagged methods as script commands. A
 * script opens a file under a name with OpenFile, then WriteToFile and ReadFromFile use the stream
 * the base class keeps under that name, and CloseFile ends it. Each value is stored as an int
 * DataType tag followed by its payload, so reads must come in the same order as the writes.
 */
using System;
using System.IO;

namespace Scribe.Packages
{
    public sealed class BIO : StreamPackageBase
    {
        string directory;

        private BIO(string directory, VirtualMachine virtualMachine)
            : base(virtualMachine)
        {
            this.directory = directory;
        }

        [ScriptCommand("BIO.CheckForFile")]
        public void CheckForFile(string destinationLiteralName, string fileName)
        {
            // Path.GetFileName keeps only the last segment, so "logs/a.bin" becomes "a.bin" and
            // the check always looks directly inside the directory.
            fileName = Path.GetFileName(fileName);
            fileName = Path.Combine(directory, fileName);

            VirtualMachine.SetLiteral(destinationLiteralName, File.Exists(fileName));
        }

        [ScriptCommand("BIO.OpenFile")]
        public void OpenFile(string fileName, string fileMode)
        {
            fileName = Path.GetFileName(fileName);

            // Streams are keyed by the stripped file name, so opening the same name a second time
            // throws until CloseFile removes it.
            if (GetStream(fileName, false) != null)
                throw new ArgumentException(string.Format("The file {0} is already open.", fileName), "fileName");

            FileMode mode = FileMode.Append;
            // The Append start value never takes effect, because TryParse overwrites it on success
            // and the method throws on failure.
            if (!Enum.TryParse(fileMode, out mode))
                throw new ArgumentException(string.Format("{0} is not a valid file mode; must be CreateNew, Create, Open, OpenOrCreate, Truncate, or Append.", fileMode), "fileMode");

            string path = Path.Combine(directory, fileName);
            AddStream(fileName, new FileStream(path, mode));
        }

        [ScriptCommand("BIO.WriteToFile")]
        public void WriteToFile(string name, object value)
        {
            Stream stream = GetStream(name, true);
            // The writer is left undisposed, since disposing it would also close the shared
            // stream, and Flush below pushes the bytes out.
            BinaryWriter writer = new BinaryWriter(stream);

            if (value == null)
            {
                writer.Write((int)DataType.Null);
            }
            else if (value is bool)
            {
                writer.Write((int)DataType.Boolean);
                writer.Write((bool)value);
            }
            else if (value is float)
            {
                writer.Write((int)DataType.Number);
                writer.Write((float)value);
            }
            else if (value is string)
            {
                writer.Write((int)DataType.String);
                // BinaryWriter prefixes the string with its length, which ReadString uses to know
                // how many bytes to read back.
                writer.Write((string)value);
            }
            else
            {
                // Only float counts as a number here, so an int or double value throws instead of
                // being written.
                throw new ArgumentException(string.Format("{0} is not currently a supported binary type.", value.GetType().Name));
            }

            writer.Flush();
        }

        [ScriptCommand("BIO.ReadFromFile")]
        public void ReadFromFile(string name, string destinationLiteralName)
        {
            Stream stream = GetStream(name, true);
            BinaryReader reader = new BinaryReader(stream);

            // get the data type from the file
            DataType type = (DataType)reader.ReadInt32();

            // check what type we have to read
            switch (type)
            {
                case DataType.Null:
                    // With a null destination, the value is still read and thrown away, which
                    // moves the stream past it.
                    if (destinationLiteralName != null)
                        VirtualMachine.SetLiteral(destinationLiteralName, null);
                    break;
                case DataType.Boolean:
                    bool boolValue = reader.ReadBoolean();
                    if (destinationLiteralName != null)
                        VirtualMachine.SetLiteral(destinationLiteralName, boolValue);
                    break;
                case DataType.Number:
                    float floatValue = reader.ReadSingle();
                    if (destinationLiteralName != null)
                        VirtualMachine.SetLiteral(destinationLiteralName, floatValue);
                    break;
                case DataType.String:
                    string stringValue = reader.ReadString();
                    if (destinationLiteralName != null)
                        VirtualMachine.SetLiteral(destinationLiteralName, stringValue);
                    break;
                default:
                    // Tags such as Operator or Literal, or a read that lands mid-value, throw here
                    // after the four tag bytes are already consumed.
                    throw new FormatException(string.Format("{0} is not currently a supported binary type.", type));
            }
        }

        [ScriptCommand("BIO.CloseFile")]
        public void CloseFile(string name)
        {
            Stream stream = GetStream(name, true);
            stream.Close();
            stream.Dispose();
            // Removing the entry frees the name so OpenFile can use it again.
            RemoveStream(name);
        }

        public static void Register(string directory, VirtualMachine virtualMachine)
        {
            var Instance = new BIO(directory, virtualMachine);
            Helper.RegisterTaggedMethods(Instance, virtualMachine);
        }
    }
}
