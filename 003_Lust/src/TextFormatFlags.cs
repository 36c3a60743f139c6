using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lust
{
	/// <summary>
	/// Specifies flags used to format text.
	/// </summary>
	[Flags]
	public enum TextFormatFlags
	{
		/// <summary>
		/// Specifies default formatting
		/// </summary>
		Default = 0x00,
		/// <summary>
		/// Specifies left-aligned text.
		/// </summary>
		Left = 0x00,
		/// <summary>
		/// Specifies top-aligned text.
		/// </summary>
		Top = 0x00,
		/// <summary>
		/// Specifies horizontally centered text.
		/// </summary>
		HorizontalCenter = 0x01,
		/// <summary>
		/// Specifies vertically centered text.
		/// </summary>
		VerticalCenter = 0x02,
		/// <summary>
		/// Specifies right-aligned text.
		/// </summary>
		Right = 0x04,
		/// <summary>
		/// Specifies bottom-aligned text.
		/// </summary>
		Bottom = 0x08,
		/// <summary>
		/// Top and Left are both zero, so TopLeft equals Default. Alignments are combinations of
		/// the remaining bits: BottomRight is 0x0C and Center is 0x03.
		/// </summary>
		TopLeft = Top | Left,
		TopCenter = Top | HorizontalCenter,
		TopRight = Top | Right,
		MiddleLeft = VerticalCenter | Left,
		Center = VerticalCenter | HorizontalCenter,
		MiddleRight = VerticalCenter | Right,
		BottomLeft = Bottom | Left,
		BottomCenter = Bottom | HorizontalCenter,
		BottomRight = Bottom | Right,
		/// <summary>
		/// Specifies single-line text.
		/// </summary>
		SingleLine = 0x10,
		/// <summary>
		/// Specifies trimmed text.
		/// </summary>
		Ellipsis = 0x20
	}
}
