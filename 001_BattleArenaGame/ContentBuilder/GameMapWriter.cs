using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ContentBuilder
{
	/// <summary>
	/// Writes a GameMap .xnb in the layout of CydeNo.Content.GameMapReader ("SIM", version "1.0").
	/// The source draws the map as a grid of characters between "grid" and "end"; each character is described by a
	/// "legend" line: "legend C tile N pass P [marker Type Key=Value...] [entity ContentFile|- Key=Value...]".
	/// Every cell gets a tile (layer 0); cells whose passability is not All also get a collision node (cells without
	/// one are free for every entity: the CollisionManager skips them, and collides entities that have no
	/// FourWayInputComponent, such as dummies, with every node they overlap). Markers sit at the centre of their cell; entities at
	/// the cell's corner (the reader adds half a tile).
	/// </summary>
	public static class GameMapWriter
	{
		sealed class Legend
		{
			public int Tile;
			public string Passability;
			public string MarkerType;
			public string EntityFile;
			public List<KeyValuePair<string, string>> Properties = new List<KeyValuePair<string, string>>();
		}

		public static void Write(SourceText source, string path)
		{
			var legends = new Dictionary<char, Legend>();
			foreach (var value in source.All("legend"))
			{
				var words = SourceText.Words(value);
				var legend = new Legend { Tile = SourceText.Int(words[2]), Passability = words[4] };
				for (int i = 5; i < words.Length; i++)
				{
					if (words[i] == "marker")
						legend.MarkerType = words[++i];
					else if (words[i] == "entity")
						legend.EntityFile = words[++i] == "-" ? string.Empty : words[i];
					else
					{
						var pair = words[i].Split('=');
						legend.Properties.Add(new KeyValuePair<string, string>(pair[0], pair[1]));
					}
				}
				legends[words[0][0]] = legend;
			}

			int start = source.Lines.IndexOf("grid") + 1;
			int end = source.Lines.IndexOf("end", start);
			var grid = source.Lines.GetRange(start, end - start);
			int columns = grid[0].Length, rows = grid.Count;
			if (grid.Any(r => r.Length != columns))
				throw new FormatException($"{source.Path}: grid rows differ in length");

			var size = SourceText.Words(source.Get("tile-size"));
			int tileWidth = SourceText.Int(size[0]), tileHeight = SourceText.Int(size[1]);

			var cells = new List<(int x, int y, Legend legend)>();
			for (int y = 0; y < rows; y++)
				for (int x = 0; x < columns; x++)
					cells.Add((x, y, legends[grid[y][x]]));

			Xnb.Write(path, new[] { Xnb.GameMapReader }, writer =>
			{
				writer.Write("SIM");
				writer.Write("1.0");
				writer.Write(source.Get("id"));
				writer.Write(source.Get("name"));
				writer.Write(tileWidth);
				writer.Write(tileHeight);
				writer.Write(source.Get("tile-set"));
				writer.Write(columns);
				writer.Write(rows);
				writer.Write(source.GetInt("layers", 1));
				writer.Write(string.Join(";", source.All("bgm")));

				var blocking = cells.Where(c => c.legend.Passability != "All").ToList();
				writer.Write(blocking.Count);
				foreach (var (x, y, legend) in blocking)
				{
					writer.Write(x);
					writer.Write(y);
					writer.Write(legend.Passability);
				}

				writer.Write(cells.Count);
				foreach (var (x, y, legend) in cells)
				{
					writer.Write(x);
					writer.Write(y);
					writer.Write(0);
					writer.Write(legend.Tile);
				}

				var entities = cells.Where(c => c.legend.EntityFile != null).ToList();
				writer.Write(entities.Count);
				foreach (var (x, y, legend) in entities)
				{
					writer.Write($"{source.Get("id")}_{x}_{y}");
					writer.Write(legend.EntityFile);
					WriteVector3(writer, x * tileWidth, y * tileHeight, 0); // position
					WriteVector3(writer, 0, 0, 0);                         // rotation
					WriteVector3(writer, 1, 1, 1);                         // scaling
					WriteProperties(writer, legend.Properties);
				}

				var markers = cells.Where(c => c.legend.MarkerType != null).ToList();
				writer.Write(markers.Count);
				foreach (var (x, y, legend) in markers)
				{
					writer.Write(legend.MarkerType);
					WriteVector3(writer, x * tileWidth + tileWidth / 2, y * tileHeight + tileHeight / 2, 0);
					WriteProperties(writer, legend.Properties);
				}
			});
		}

		static void WriteVector3(BinaryWriter writer, float x, float y, float z)
		{
			writer.Write(x);
			writer.Write(y);
			writer.Write(z);
		}

		static void WriteProperties(BinaryWriter writer, List<KeyValuePair<string, string>> properties)
		{
			writer.Write(properties.Count);
			foreach (var property in properties)
			{
				writer.Write(property.Key);
				writer.Write(property.Value);
			}
		}
	}
}
