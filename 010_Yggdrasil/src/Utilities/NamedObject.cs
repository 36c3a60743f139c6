namespace Yggdrasil.Utilities
{
  using System.IO;
  using System.Linq;
  using SolnoLix.Core.Extensions;

  /// <summary>
  /// Represents an object with an unshared name.
  /// This object is not thread-safe and should either be cloned for each thread in which it is used, or
  /// external SYnchronization methods should be used to ensure no process 'stomps' on another process.
  /// </summary>
  public sealed class NamedObject
  {
    /// <summary>
    /// Gets or sets the name of the object as it should be referred to by client objects.
    /// </summary>
    public string Name
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the value of the object.
    /// </summary>
    public object Value
    {
      get;
      set;
    }

    /// <summary>
    /// Initializes a new instance of the NamedObject class.
    /// </summary>
    /// <param name="name">The name of the object.</param>
    public NamedObject(string name)
      : this(name, null) { }

    /// <summary>
    /// Initializes a new instance of the NamedObject class.
    /// </summary>
    /// <param name="name">The name of the object.</param>
    /// <param name="value">The value to be associated with object.</param>
    public NamedObject(string name, object value)
    {
      this.Name = name;
      this.Value = value;
    }

    /// <summary>
    /// Overrides the ToString method to display the name and the value.
    /// </summary>
    /// <returns>A string containing the value of the name and value properties.</returns>
    public override string ToString()
    {
      // A null Value prints as "<null>", for example "Speed = <null>".
      return string.Format("{0} = {1}", Name, Value == null ? "<null>" : Value.ToString());
    }

    /// <summary>
    /// Serializes the supplied named object to the specified writer.
    /// </summary>
    /// <param name="writer">The writer with which the name and value will be written to the stream.</param>
    /// <param name="value">The object to write.</param>
    public static void Serialize(BinaryWriter writer, NamedObject value)
    {
      // Name is written before the value, and Deserialize reads them in the same order.
      // BinaryWriter.Write(string) throws on a null Name.
      writer.Write(value.Name);
      writer.WriteObject(value.Value);
    }

    /// <summary>
    /// Deserializes a named object from the specified reader.
    /// </summary>
    /// <param name="reader">The reader from which the state of the named object is to be loaded.</param>
    /// <returns>A new instance of the NamedObject class containing the read name and value.</returns>
    public static NamedObject Deserialize(BinaryReader reader)
    {
      // C# evaluates arguments left to right, so the name is read before the value, matching
      // Serialize.
      return new NamedObject(reader.ReadString(), reader.ReadObject());
    }
  }
}
