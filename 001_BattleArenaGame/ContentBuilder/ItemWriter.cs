/*
 * Writes one item's "key value" source lines as an Item .xnb, field by field in a fixed order.
 * Only "id" and "name" are required, since SourceText.Get throws when a key has no fallback; every
 * other field falls back to an empty string or zero and is still written, so the field sequence
 * never shifts.
 */
using System.IO;

namespace ContentBuilder
{
	/// <summary>
	/// Writes an Item .xnb in the layout of CydeNo.Content.ItemReader.
	/// </summary>
	public static class ItemWriter
	{
		public static void Write(SourceText source, string path)
		{
			Xnb.Write(path, new[] { Xnb.ItemReader }, writer =>
			{
				writer.Write(source.Get("id"));
				writer.Write(source.Get("type", ""));
				writer.Write(source.Get("name"));
				writer.Write(source.Get("description", ""));
				writer.Write(source.GetInt("value", 0));
				// Stat modifiers: strength intelligence dexterity endurance.
				foreach (var number in SourceText.Words(source.Get("stats", "0 0 0 0")))
					writer.Write(SourceText.Int(number));
				writer.Write(source.GetInt("weapon-damage", 0));
				writer.Write(source.GetInt("armor-defense", 0));
				writer.Write(source.Get("slot", ""));
				writer.Write(source.Get("flags", ""));
				writer.Write(source.Get("icon", ""));
				var region = source.Get("icon-region", "");
				// A flag comes before the region, and the region's numbers are written only when
				// "icon-region" is present: "icon-region 0 0 32 32" writes true, then 0, 0, 32 and
				// 32.
				writer.Write(region.Length > 0);
				if (region.Length > 0)
					foreach (var number in SourceText.Words(region))
						writer.Write(SourceText.Int(number));
				writer.Write(source.Get("on-obtain-script", ""));
				writer.Write(source.Get("on-equip-script", ""));
				writer.Write(source.Get("on-use-script", ""));
				writer.Write(source.Get("on-unequip-script", ""));
			});
		}
	}
}
