using System.Collections.Generic;
using System.IO;

namespace ContentBuilder
{
	/// <summary>
	/// Writes an Entity .xnb in the layout of Yggdrasil.Content.EntityReader.
	/// Source: "id", "position x y z", "scaling x y z", "rotation x y z", then per component a line
	/// "component Type.Name, Assembly" followed by its "property Name value" lines.
	/// </summary>
	public static class EntityWriter
	{
		public static void Write(SourceText source, string path)
		{
			var components = new List<(string type, List<(string, string)> properties)>();
			foreach (var line in source.Lines)
			{
				var (key, value) = SourceText.Split(line);
				if (key == "component")
					components.Add((value, new List<(string, string)>()));
				else if (key == "property")
					components[components.Count - 1].properties.Add(SourceText.Split(value));
			}

			Xnb.Write(path, new[] { Xnb.EntityReader }, writer =>
			{
				writer.Write(source.Get("id"));
				foreach (var key in new[] { "position", "scaling", "rotation" })
					foreach (var number in SourceText.Words(source.Get(key)))
						writer.Write(SourceText.Float(number));
				writer.Write(components.Count);
				foreach (var (type, properties) in components)
				{
					writer.Write(type);
					writer.Write(properties.Count);
					foreach (var (name, value) in properties)
					{
						writer.Write(name);
						writer.Write(value);
					}
				}
			});
		}
	}
}
