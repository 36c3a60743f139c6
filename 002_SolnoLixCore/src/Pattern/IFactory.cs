using System.IO;
using System.Xml.Linq;

namespace SolnoLix.Core.Pattern
{
    /// <summary>
    /// Provides an interface for creating new instances of <typeparamref name="T"/>.
    /// </summary>
    public interface IFactory<T>
    {
        /// <summary>
        /// Construct takes no input; the other members build T from a stream, XML or an existing
        /// instance.
        /// </summary>
        T Construct();
        T ConstructFromTextStream(Stream stream);
        T ConstructFromBinaryStream(Stream stream);
        T ConstructFromXml(XElement root);
        T Clone(T input);
    }
}
