/*
 * Records color ranges over a StringBatch's character nodes and recolors those nodes when Apply
 * runs. Ranges are applied in the order they were added, so a later overlapping range wins.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Lust
{
	public sealed class BitmapFontFormatter
	{
		#region Private Data
		private readonly List<FormatInfo> formatInformation = new List<FormatInfo>();
		#endregion

		#region Public Methods
		public void SetColor(int startIndex, int length, Color color)
		{
			formatInformation.Add(new FormatInfo
			{
				StartIndex = startIndex,
				Length = length,
				Color = color
			});
		}
		public void Apply(StringBatch batch)
		{
			foreach (var info in formatInformation)
				ApplyInfoToBatch(info, batch);
		}
		#endregion

		#region Private Methods
		private void ApplyInfoToBatch(FormatInfo info, StringBatch batch)
		{
			// Length counts only non-whitespace nodes, which keep their own color. Example:
			// StartIndex 0, Length 3 over "a b c" colors the nodes at indices 0, 2 and 4. The loop
			// stops at the end of the batch.
			for (int i = 0, j = info.StartIndex; j < batch.Nodes.Count && i < info.Length; j++)
			{
				if (char.IsWhiteSpace(batch.Nodes[j].Character))
					continue;
				batch.Nodes[j].Color = info.Color;
				i++;
			}
		}
		#endregion

		#region Private Classes
		private sealed class FormatInfo
		{
			public int StartIndex;
			public int Length;
			public Color Color;
		}
		#endregion
	}
}
