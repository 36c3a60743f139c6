/*
 * Rebuilds an Entity from compiled content by reading its fields in a fixed sequence: a name,
 * three Vector3 values, then a counted list of components. Each component is created by reflection
 * from a stored type name. It is then filled from counted name/data string pairs, parsed according
 * to each property's declared type. Any other property type is loaded as an asset through the same
 * ContentManager that reads the entity. The writer must emit exactly this sequence, since nothing
 * in the stream marks where a field begins.
 */
using System;
using System.Globalization;
using System.Reflection;
using Microsoft.Xna.Framework.Content;
using Yggdrasil.Components;

namespace Yggdrasil.Content
{
    /// <summary>
    /// Class used to load Entity objects from content.
    /// </summary>
    public sealed class EntityReader : ContentTypeReader<Entity>
    {
        /// <summary>
        /// <see cref="ContentTypeReader{T}.Read(Microsoft.Xna.Framework.Content.ContentReader, T)"/>
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="existingInstance"></param>
        /// <returns></returns>
        protected override Entity Read(ContentReader reader, Entity existingInstance)
        {
            // Load entity information.
            existingInstance = new Entity(reader.ReadString());
            // Each vector is three singles in X, Y, Z order, and Position, Scaling and Rotation
            // follow one another in that order. C# evaluates constructor arguments left to right,
            // so the reads consume the stream in exactly that order.
            existingInstance.Position = new Microsoft.Xna.Framework.Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            existingInstance.Scaling = new Microsoft.Xna.Framework.Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            existingInstance.Rotation = new Microsoft.Xna.Framework.Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());

            // Get amount of components to load.
            var componentCount = reader.ReadInt32();

            // A count of zero leaves the entity with no components; otherwise each pass consumes
            // one type name, one property count and that many string pairs.
            for (var i = 0; i < componentCount; i++)
            {
                var componentTypeName = reader.ReadString();
                // Type.GetType resolves a bare type name only within the calling assembly and
                // mscorlib, so types elsewhere need their assembly-qualified name in the stream.
                var componentType = Type.GetType(componentTypeName);

                // CreateInstance needs a public parameterless constructor, and the cast throws
                // InvalidCastException if the type does not derive from ComponentBase.
                Yggdrasil.Components.ComponentBase component = (ComponentBase)Activator.CreateInstance(componentType);

                var componentPropertyCount = reader.ReadInt32();

                for (var j = 0; j < componentPropertyCount; j++)
                {
                    string name = reader.ReadString();
                    string data = reader.ReadString();
                    // The name is matched case-sensitively against the type's public properties.
                    var propertyInfo = componentType.GetProperty(name);

                    // Pairs naming a property the type lacks are skipped; both strings were
                    // already read, so the stream stays aligned for the next pair.
                    if (propertyInfo != null)
                    {
                        // We can directly apply property.
                        if (propertyInfo.PropertyType == typeof(string))    propertyInfo.SetValue(component, data, null);
                        else if (propertyInfo.PropertyType == typeof(int))  propertyInfo.SetValue(component, int.Parse(data), null);
                        else if (propertyInfo.PropertyType == typeof(float))propertyInfo.SetValue(component, float.Parse(data, CultureInfo.InvariantCulture), null);
                        else if (propertyInfo.PropertyType == typeof(bool)) propertyInfo.SetValue(component, bool.Parse(data), null);
                        else if (propertyInfo.PropertyType.IsEnum)          propertyInfo.SetValue(component, Enum.Parse(propertyInfo.PropertyType, data), null);

                        // We must manually apply a property from the loaded data.
                        else if (propertyInfo.PropertyType == typeof(Microsoft.Xna.Framework.Point))
                        {
                            // Composite values are comma-separated; for example "3,4" becomes
                            // Point(3, 4), and only the first two fields are parsed.
                            var values = data.Split(',');
                            var point = new Microsoft.Xna.Framework.Point(int.Parse(values[0]), int.Parse(values[1]));
                            propertyInfo.SetValue(component, point, null);
                        }
                        else if (propertyInfo.PropertyType == typeof(Microsoft.Xna.Framework.Vector2))
                        {
                            // Floats are parsed with the invariant culture, so "1.5,2" gives
                            // Vector2(1.5, 2) whatever the machine's locale.
                            var values = data.Split(',');
                            var vector = new Microsoft.Xna.Framework.Vector2(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture));
                            propertyInfo.SetValue(component, vector, null);
                        }
                        else if (propertyInfo.PropertyType == typeof(Microsoft.Xna.Framework.Vector3))
                        {
                            var values = data.Split(',');
                            var vector = new Microsoft.Xna.Framework.Vector3(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
                            propertyInfo.SetValue(component, vector, null);
                        }
                        else if (propertyInfo.PropertyType == typeof(Microsoft.Xna.Framework.Vector4))
                        {
                            var values = data.Split(',');
                            var vector = new Microsoft.Xna.Framework.Vector4(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture), float.Parse(values[3], CultureInfo.InvariantCulture));
                            propertyInfo.SetValue(component, vector, null);
                        }
                        else if (propertyInfo.PropertyType == typeof(Microsoft.Xna.Framework.Rectangle))
                        {
                            // Fields follow Rectangle constructor order X, Y, Width, Height, so
                            // "0,0,32,16" is a 32 by 16 rectangle at the origin.
                            var values = data.Split(',');
                            var rectangle = new Microsoft.Xna.Framework.Rectangle(int.Parse(values[0]), int.Parse(values[1]), int.Parse(values[2]), int.Parse(values[3]));
                            propertyInfo.SetValue(component, rectangle, null);
                        }
                        else
                        {
                            // Load object from content using reflection.
                            var loadMethod = typeof(Microsoft.Xna.Framework.Content.ContentManager).GetMethod("Load");
                            // Load is closed over the property's type, so the data string is
                            // passed as the asset name to ContentManager.Load<T> on the reader's
                            // own manager.
                            var loadContentMethod = loadMethod.MakeGenericMethod(propertyInfo.PropertyType);
                            var asset = loadContentMethod.Invoke(reader.ContentManager, new object[] { data });
                            propertyInfo.SetValue(component, asset, null);
                        }
                    }
                }

                // Components are added in the order they appear in the stream.
                existingInstance.Components.Add(component);
            }

            return existingInstance;
        }
    }
}
