/*
 * Lays out text using per-glyph metrics from a CharacterSet: it wraps strings to a width, measures
 * them, and builds a StringBatch of positioned glyph nodes. CreateBatch runs FormatString, then
 * MeasureHeight for the whole text and MeasureWidth for each line to align it. All of these share
 * the same rules: the first glyph's left offset is removed, kerning comes from the current glyph's
 * pairs for the next character, and characters without a descriptor are skipped. CharacterSet must
 * be set before any of these calls.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;


namespace Lust {
	/// <summary>
	/// Describes a sprite font in terms of its characters and fonts.
	/// </summary>
	public sealed class BitmapFont {
		CharacterSet m_characterSet;
		string m_assetName, m_name;
		int m_size, m_outlineThickness;
		bool m_isBold, m_isItalic;

		/// <summary>
		/// Negative values count back from the end: on a 10-character string, index -3 starts at 7
		/// and length -1 means 9. A zero length gives an empty string.
		/// </summary>
		string GetSubstring(string text, int index, int length) {
			if(length == 0) {
				return string.Empty;
			}

			if(index < 0) {
				index = text.Length - Math.Abs(index);
			}

			if(length < 0) {
				length = text.Length - Math.Abs(length);
			}

			if(index == 0 && length == text.Length) {
				return text;
			}

			return text.Substring(index, length);
		}

		/// <summary>
		/// Gets or sets the asset name.
		/// </summary>
		public string AssetName {
			get { return m_assetName; }
			set { m_assetName = value; }
		}

		/// <summary>
		/// Gets or sets the font name.
		/// </summary>
		public string Name {
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// Gets or sets the font size.
		/// </summary>
		public int Size {
			get { return m_size; }
			set { m_size = value; }
		}

		/// <summary>
		/// Gets or sets whether or not font is rendered bold.
		/// </summary>
		public bool IsBold {
			get { return m_isBold; }
			set { m_isBold = value; }
		}

		/// <summary>
		/// Gets or sets whether or not font is rendered italic.
		/// </summary>
		public bool IsItalic {
			get { return m_isItalic; }
			set { m_isItalic = value; }
		}

		/// <summary>
		/// Gets or sets the font outline thickness.
		/// </summary>
		public int OutlineThickness {
			get { return m_outlineThickness; }
			set { m_outlineThickness = value; }
		}

		/// <summary>
		/// Gets or sets the character set.
		/// </summary>
		public CharacterSet CharacterSet {
			get { return m_characterSet; }
			set { m_characterSet = value; }
		}

		/// <summary>
		/// Returns the text unchanged when wordWrapBounds is not positive; otherwise it tracks the
		/// line width, the last whitespace position and the width since that whitespace.
		/// </summary>
		public string FormatString(string text, int wordWrapBounds, TextFormatFlags flags) {
			if(wordWrapBounds <= 0) { return text; }
			string formatted = text.Replace("\t", "    ");

			int width = 0, index = -1, wordWidth = 0;
			for(int i = 0; i < formatted.Length; i++) {
				char c = formatted[i];
				char c2 = (i < formatted.Length - 1) ? formatted[i + 1] : '\0';

				CharacterDescriptor descriptor = CharacterSet[c];

				if(i == 0 && descriptor != null) width -= descriptor.Offset.X;
				if(char.IsWhiteSpace(c)) {
					index = i;
					wordWidth = 0;
				}

				if(c == '\n') {
					width = 0;
					index = -1;
					continue;
				}
				else if(descriptor == null) {
					continue;
				}

				if(c2 != '\0') {
					foreach(var kp in descriptor.KerningPairs) {
						if(kp.Item1 == c2) {
							width += kp.Item2;
							break;
						}
					}
				}

				// The last glyph, or one before a newline, counts its drawn extent rather than its
				// advance, so trailing spacing cannot force a wrap.
				int characterWidth = i >= formatted.Length - 1 || c2 == '\n' ? descriptor.Offset.X + descriptor.TextureRegion.Width : descriptor.Advance;
				int calculatedWidth = characterWidth + width;

				// A first glyph that already reaches the bounds cannot be wrapped, so the input is
				// returned as given.
				if(i == 0 && calculatedWidth >= wordWrapBounds) { return text; }

				if(wordWrapBounds != -1 && calculatedWidth > wordWrapBounds) {
					// Break at the last whitespace on this line: with 10-unit glyphs, no offsets
					// and bounds 50, 'abc defg' overflows at 'e' (60), the space becomes a
					// newline, and width restarts at the 20 measured since that space.
					if(wordWidth <= wordWrapBounds && index != -1) {
						if(flags.HasFlag(TextFormatFlags.SingleLine)) return formatted.Substring(0, i);
						// Ellipsis drops the three characters before the overflow point and
						// appends three dots.
						if(flags.HasFlag(TextFormatFlags.Ellipsis)) return formatted.Substring(0, Math.Max(0, i - 3)) + "...";

						formatted = formatted.Remove(index, 1);
						formatted = formatted.Insert(index, "\n");
						width = wordWidth;
						index = -1;
					}
					else {
						if(flags.HasFlag(TextFormatFlags.SingleLine)) return formatted.Substring(0, i);
						if(flags.HasFlag(TextFormatFlags.Ellipsis)) return formatted.Substring(0, Math.Max(0, i - 3)) + "...";

						// With no break point, a hyphen and newline go before the overflowing
						// character; the loop then reaches that newline, which resets the line
						// state.
						formatted = formatted.Insert(i, "-\n");
						width = wordWidth = 0;
						index = i;
					}

					// After a whitespace break, the current character is measured again on the new
					// line.
					if(index != i) { i--; }
				}
				else {
					width += characterWidth;
					wordWidth += characterWidth;
				}
			}

			return formatted;
		}

		/// <summary>
		/// Returns the width of the widest line in the selected substring; empty or whitespace-only
		/// text measures 0.
		/// </summary>
		public int MeasureWidth(string text, int index, int length) {
			if(string.IsNullOrWhiteSpace(text = GetSubstring(text, index, length))) { return 0; }
			int width = 0;
			int widthMax = int.MinValue;

			for(int i = 0; i < text.Length; i++) {
				char c = text[i];
				char c2 = i < text.Length - 1 ? text[i + 1] : '\0';

				CharacterDescriptor descriptor = CharacterSet[c];

				if(i == 0 && descriptor != null) width -= descriptor.Offset.X;
				if(c == '\n') {
					widthMax = Math.Max(width, widthMax);
					width = 0;
					continue;
				}
				else if(c == '\t') {
					// A tab counts as four space-glyph region widths, so the space character needs
					// a descriptor.
					width += CharacterSet[' '].TextureRegion.Width * 4;
					continue;
				}
				else if(descriptor == null) {
					continue;
				}

				// Interior glyphs add their advance plus any kerning with the next character; the
				// last glyph of a line adds its offset plus region width and updates the maximum.
				if(i < text.Length - 1 && c2 != '\n') {
					width += descriptor.Advance;

					if(c2 != '\0') {
						foreach(var kp in descriptor.KerningPairs) {
							if(kp.Item1 == c2) {
								width += kp.Item2;
								break;
							}
						}
					}
				}
				else {
					width += descriptor.Offset.X + descriptor.TextureRegion.Width;
					widthMax = Math.Max(width, widthMax);
				}
			}

			return Math.Max(width, widthMax);
		}

		public int MeasureWidth(string text) {
			if(string.IsNullOrEmpty(text)) { return 0; }
			return MeasureWidth(text, 0, text.Length);
		}

		/// <summary>
		/// Every line, blank or not, adds one LineHeight: with LineHeight 20, 'a\nb' measures 40.
		/// </summary>
		public int MeasureHeight(string text, int index, int length) {
			if(string.IsNullOrWhiteSpace(text = GetSubstring(text, index, length))) { return 0; }

			int height = 0;
			int lineHeight = CharacterSet.LineHeight;

			foreach(var c in text) {
				if(c == '\n') {
					height += lineHeight;
					lineHeight = CharacterSet.LineHeight;
					continue;
				}

				CharacterDescriptor descriptor = CharacterSet[c];

				if(descriptor == null) { continue; }

				lineHeight = CharacterSet.LineHeight;
			}

			height += lineHeight;
			return height = Math.Max(lineHeight, height);
		}

		public int MeasureHeight(string text) {
			if(string.IsNullOrEmpty(text)) { return 0; }
			return MeasureHeight(text, 0, text.Length);
		}

		public Vector2 MeasureString(string text, int index, int length) {
			if(string.IsNullOrWhiteSpace(text = GetSubstring(text, index, length))) return Vector2.Zero;
			return new Vector2 {
				X = MeasureWidth(text),
				Y = MeasureHeight(text)
			};
		}

		public Vector2 MeasureString(string text) {
			if(string.IsNullOrEmpty(text)) { return Vector2.Zero; }
			return MeasureString(text, 0, text.Length);
		}

		/// <summary>
		/// The formatter, if any, runs before the effects, which apply in array order, and drawing
		/// comes last.
		/// </summary>
		public void DrawString(Renderer renderer, string text, Rectangle bounds, Color color, TextFormatFlags flags, BitmapFontFormatter formatter = null, params IStringEffect[] effects) {
			var stringBatch = CreateBatch(text, bounds, color, flags, false);

			if(formatter != null) formatter.Apply(stringBatch);
			foreach(var effect in effects) {
				effect.Apply(stringBatch);
			}

			stringBatch.Draw(renderer);
		}

		public StringBatch CreateBatch(string text, Rectangle bounds, Color color, TextFormatFlags flags, bool preBuild = false) {
			// Wrapping uses bounds.Width only when the bounds have non-zero area; -1 otherwise
			// makes FormatString skip wrapping.
			text = FormatString(text, bounds.Width * bounds.Height != 0 ? bounds.Width : -1, flags);
			var batch = new StringBatch(text);
			batch.Bounds = bounds;

			int y = bounds.Y;
			int ySize = MeasureHeight(text);
			// VerticalCenter wins over Bottom: for bounds at Y 0 with height 100 and text 40 high,
			// the first line starts at 30 when centred or 60 at the bottom.
			if(flags.HasFlag(TextFormatFlags.VerticalCenter)) y = bounds.Y + (bounds.Height - ySize) / 2;
			else if(flags.HasFlag(TextFormatFlags.Bottom)) y = bounds.Y + (bounds.Height - ySize);

			var lines = text.Split('\n');
			for(int li = 0; li < lines.Length; li++) {
				var line = lines[li].Replace("\r", "");
				if(!string.IsNullOrWhiteSpace(line)) {
					int x = bounds.X;
					int lineWidth = MeasureWidth(line);
					// HorizontalCenter wins over Right, and each line aligns by its own measured
					// width.
					if(flags.HasFlag(TextFormatFlags.HorizontalCenter)) x = bounds.X + (bounds.Width - lineWidth) / 2;
					else if(flags.HasFlag(TextFormatFlags.Right)) x = bounds.X + (bounds.Width - lineWidth);

					for(int i = 0; i < line.Length; i++) {
						char c = line[i];

						CharacterDescriptor descriptor = CharacterSet[c];
						if(descriptor == null) { continue; }
						// This cancels the offset added to the destination rectangle, matching the
						// first-glyph adjustment in MeasureWidth.
						if(i == 0) x += -descriptor.Offset.X;
						char c2 = i < line.Length - 1 ? line[i + 1] : '\0';
						if(c2 != '\0') {
							foreach(var kp in descriptor.KerningPairs) {
								if(kp.Item1 == c2) {
									x += kp.Item2;
									break;
								}
							}
						}

						batch.Nodes.Add(new StringBatchNode(c) {
							Texture = preBuild ? null : CharacterSet.Pages[descriptor.Page],
							DestinationRectangle = new Rectangle(x + descriptor.Offset.X, y + descriptor.Offset.Y, descriptor.TextureRegion.Width, descriptor.TextureRegion.Height),
							SourceRectangle = descriptor.TextureRegion,
							Color = color,
							IsVisible = true
						});
						x += descriptor.Advance;
					}
				}

				// Newline nodes go between lines, never after the last one; blank lines add no
				// glyphs but still advance y.
				if(li < lines.Length - 1) batch.Nodes.Add(new StringBatchNode('\n'));
				y += CharacterSet.LineHeight;
			}

			return batch;
		}
	}
}
