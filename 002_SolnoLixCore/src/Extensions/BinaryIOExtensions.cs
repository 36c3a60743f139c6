using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using SolnoLix.Core.Storage;
using System.Drawing;

namespace SolnoLix.Core.Extensions
{
    /// <summary>
    /// Extensions for the <see cref="BinaryWriter"/> and <see cref="BinaryReader"/> classes.
    /// </summary>
    public static class BinaryIOExtensions
    {
        /// <summary>
        /// The format to use when saving arbitrary objects to the stream.
        /// </summary>
        private static readonly BinaryFormatter formatter = new BinaryFormatter { Binder = new KnownTypeBinder() };

        /// <summary>
        /// Lets the formatter build only plain values, generic collections of them and the types of the program's own
        /// assemblies, none of the runtime's other types.
        /// </summary>
        private sealed class KnownTypeBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, true);
                if (!IsKnown(type))
                    throw new SerializationException("The type " + type.FullName + " may not be read from a stream.");
                return type;
            }

            private static bool IsKnown(Type type)
            {
                if (type.IsArray)
                    return IsKnown(type.GetElementType());
                if (type.IsGenericType && type.Namespace == "System.Collections.Generic")
                    return type.GetGenericArguments().All(IsKnown);
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                    || type == typeof(TimeSpan) || type == typeof(Guid)
                    || Path.GetDirectoryName(type.Assembly.Location) != Path.GetDirectoryName(typeof(object).Assembly.Location);
            }
        }

        /// <summary>
        /// Writes the specified <see cref="System.Drawing.Point"/>.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="value">The value.</param>
        public static void Write(this BinaryWriter writer, Point value)
        {
            writer.Write(value.X);
            writer.Write(value.Y);
        }

        /// <summary>
        /// Reads an instance of <see cref="System.Drawing.Point"/>.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns>The point.</returns>
        public static Point ReadPoint(this BinaryReader reader)
        {
            return new Point(reader.ReadInt32(), reader.ReadInt32());
        }

        /// <summary>
        /// Writes the specified <see cref="System.Drawing.Rectangle"/>.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="value">The value.</param>
        public static void Write(this BinaryWriter writer, Rectangle value)
        {
            writer.Write(value.X);
            writer.Write(value.Y);
            writer.Write(value.Width);
            writer.Write(value.Height);
        }

        /// <summary>
        /// Reads an instance of <see cref="System.Drawing.Rectangle"/>.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns>The rectangle.</returns>
        public static Rectangle ReadRectangle(this BinaryReader reader)
        {
            return new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
        }

        /// <summary>
        /// Writes the specified <see cref="System.Drawing.Color"/>.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="value">The value.</param>
        public static void Write(this BinaryWriter writer, Color value)
        {
            writer.Write(value.R);
            writer.Write(value.G);
            writer.Write(value.B);
            writer.Write(value.A);
        }

        /// <summary>
        /// Reads an instance of <see cref="System.Drawing.Color"/>.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns>The color.</returns>
        public static Color ReadColor(this BinaryReader reader)
        {
            byte R = reader.ReadByte();
            byte G = reader.ReadByte();
            byte B = reader.ReadByte();
            byte A = reader.ReadByte();

            return Color.FromArgb(A, R, G, B);
        }

        /// <summary>
        /// Writes the specified asset.
        /// </summary>
        /// <typeparam name="TAsset">The type of the t asset.</typeparam>
        /// <param name="writer">The writer.</param>
        /// <param name="asset">The asset.</param>
        public static void Write<TAsset>(this BinaryWriter writer, TAsset asset)
            where TAsset : IBinaryAsset
        {
            asset.Write(writer);
        }

        /// <summary>
        /// Writes the specified collection of assets.
        /// </summary>
        /// <typeparam name="TAsset">The type of the t asset.</typeparam>
        /// <param name="writer">The writer.</param>
        /// <param name="assets">The assets.</param>
        public static void Write<TAsset>(this BinaryWriter writer, IEnumerable<TAsset> assets)
            where TAsset : IBinaryAsset
        {
            writer.Write(assets.Count());
            
            foreach(TAsset asset in assets)
                asset.Write(writer);
        }

        /// <summary>
        /// Reads an asset.
        /// </summary>
        /// <typeparam name="TAsset">The type of the t asset.</typeparam>
        /// <param name="reader">The reader.</param>
        /// <returns>The asset</returns>
        public static TAsset ReadAsset<TAsset>(this BinaryReader reader)
            where TAsset : IBinaryAsset, new()
        {
            TAsset asset = new TAsset();
            asset.Read(reader);

            return asset;
        }

        /// <summary>
        /// Reads a collection of assets.
        /// </summary>
        /// <typeparam name="TAsset">The type of the t asset.</typeparam>
        /// <param name="reader">The reader.</param>
        /// <returns>The collection of assets.</returns>
        public static TAsset[] ReadAssetCollection<TAsset>(this BinaryReader reader)
            where TAsset : IBinaryAsset, new()
        {
            int count = reader.ReadInt32();
            TAsset[] assets = new TAsset[count];

            for (int i = 0; i < count; i++)
                assets[i] = reader.ReadAsset<TAsset>();

            return assets;
        }

        /// <summary>
        /// Writes the specified object using binary serialization.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="value">The value.</param>
        public static void WriteObject(this BinaryWriter writer, object value)
        {
            formatter.Serialize(writer.BaseStream, value);
        }

        /// <summary>
        /// Writes a collection of objects using binary serialization.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="objects">The objects.</param>
        public static void WriteObjectCollection(this BinaryWriter writer, IEnumerable<object> objects)
        {
            writer.Write(objects.Count());

            foreach(object obj in objects)
                WriteObject(writer, obj);
        }

        /// <summary>
        /// Reads the next object from the underlying stream.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns>The object that was read.</returns>
        public static object ReadObject(this BinaryReader reader)
        {
            return formatter.Deserialize(reader.BaseStream);
        }

        /// <summary>
        /// Reads a collection of objects from the underlying stream.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns>The collection of objects that were read.</returns>
        public static object[] ReadObjects(this BinaryReader reader)
        {
            int count = reader.ReadInt32();
            object[] objects = new object[count];

            for (int i = 0; i < count; i++)
                objects[i] = reader.ReadObject();

            return objects;
        }
    }
}
