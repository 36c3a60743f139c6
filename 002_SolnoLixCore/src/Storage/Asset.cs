/*
 * Two persistence contracts: one reads and writes through binary streams, the other imports from
 * and exports to XML elements.
 */
using System.IO;
using System.Xml.Linq;

namespace SolnoLix.Core.Storage
{
    public interface IBinaryAsset
    {
        void Read(BinaryReader reader);
        void Write(BinaryWriter writer);
    }

    public interface IXmlAsset
    {
        void Import(XElement element);
        XElement Export(XElement baseElement);
    }
}
