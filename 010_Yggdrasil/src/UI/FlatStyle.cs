/*
 * Describes a flat control look as border size, border color, background color and text color, and
 * draws a control with it by passing the control's global bounds to FlatStyleRenderer. Two
 * ready-made themes map each control state to a FlatStyle, and ApplyStyles replaces a control's
 * whole state-to-style table with either such a map or one style for every state. The theme
 * properties build new FlatStyle objects on every read, so controls given separate reads never
 * share style instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lust;
using Color = Microsoft.Xna.Framework.Color;

namespace Yggdrasil.UI
{
	public sealed class FlatStyle : IStyle
	{
		public int BorderSize { get; set; }
		public Color BorderColor { get; set; }
		public Color BackgroundColor { get; set; }
		public Color TextColor { get; set; }

		/// <summary>
		/// Every state has border size 1; the normal, hover, active and selected backgrounds have
		/// alpha 128, so what lies beneath shows through, and active and selected hold identical
		/// values.
		/// </summary>
		public static KeyValuePair<ControlState, IStyle>[] DebugTheme
		{
			get
			{
				var disabled = new FlatStyle() { BorderSize = 1, BorderColor = Color.FromNonPremultiplied(0, 0, 0, 255), BackgroundColor = Color.FromNonPremultiplied(128, 128, 128, 255), TextColor = Color.FromNonPremultiplied(96, 96, 96, 255) };
				var normal = new FlatStyle() { BorderSize = 1, BorderColor = Color.FromNonPremultiplied(255, 69, 0, 255), BackgroundColor = Color.FromNonPremultiplied(32, 32, 32, 128), TextColor = Color.FromNonPremultiplied(192, 192, 192, 255) };
				var hover = new FlatStyle() { BorderSize = 1, BorderColor = Color.FromNonPremultiplied(255, 132, 85, 255), BackgroundColor = Color.FromNonPremultiplied(64, 64, 64, 128), TextColor = Color.FromNonPremultiplied(255, 255, 255, 255) };
				var active = new FlatStyle() { BorderSize = 1, BorderColor = Color.FromNonPremultiplied(170, 47, 0, 255), BackgroundColor = Color.FromNonPremultiplied(21, 21, 21, 128), TextColor = Color.FromNonPremultiplied(148, 148, 148, 148) };
				var selected = new FlatStyle() { BorderSize = 1, BorderColor = Color.FromNonPremultiplied(170, 47, 0, 255), BackgroundColor = Color.FromNonPremultiplied(21, 21, 21, 128), TextColor = Color.FromNonPremultiplied(148, 148, 148, 148) };

				return new KeyValuePair<ControlState, IStyle>[]
				{
					new KeyValuePair<ControlState, IStyle>(ControlState.Disabled, disabled),
					new KeyValuePair<ControlState, IStyle>(ControlState.Normal, normal),
					new KeyValuePair<ControlState, IStyle>(ControlState.Hover, hover),
					new KeyValuePair<ControlState, IStyle>(ControlState.Active, active),
					new KeyValuePair<ControlState, IStyle>(ControlState.Selected, selected)
				};
			}
		}

		/// <summary>
		/// Every state is identical: no border, fully transparent border and background colors, and
		/// opaque white text, so only the text shows.
		/// </summary>
		public static KeyValuePair<ControlState, IStyle>[] ClearTheme
		{
			get
			{
				var disabled = new FlatStyle() { BorderSize = 0, BorderColor = Color.FromNonPremultiplied(0, 0, 0, 0), BackgroundColor = Color.FromNonPremultiplied(0, 0, 0, 0), TextColor = Color.FromNonPremultiplied(255, 255, 255, 255) };
				var normal = new FlatStyle() { BorderSize = 0, BorderColor = Color.FromNonPremultiplied(0, 0, 0, 0), BackgroundColor = Color.FromNonPremultiplied(0, 0, 0, 0), TextColor = Color.FromNonPremultiplied(255, 255, 255, 255) };
				var hover = new FlatStyle() { BorderSize = 0, BorderColor = Color.FromNonPremultiplied(0, 0, 0, 0), BackgroundColor = Color.FromNonPremultiplied(0, 0, 0, 0), TextColor = Color.FromNonPremultiplied(255, 255, 255, 255) };
				var active = new FlatStyle() { BorderSize = 0, BorderColor = Color.FromNonPremultiplied(0, 0, 0, 0), BackgroundColor = Color.FromNonPremultiplied(0, 0, 0, 0), TextColor = Color.FromNonPremultiplied(255, 255, 255, 255) };
				var selected = new FlatStyle() { BorderSize = 0, BorderColor = Color.FromNonPremultiplied(0, 0, 0, 0), BackgroundColor = Color.FromNonPremultiplied(0, 0, 0, 0), TextColor = Color.FromNonPremultiplied(255, 255, 255, 255) };

				return new KeyValuePair<ControlState, IStyle>[]
				{
					new KeyValuePair<ControlState, IStyle>(ControlState.Disabled, disabled),
					new KeyValuePair<ControlState, IStyle>(ControlState.Normal, normal),
					new KeyValuePair<ControlState, IStyle>(ControlState.Hover, hover),
					new KeyValuePair<ControlState, IStyle>(ControlState.Active, active),
					new KeyValuePair<ControlState, IStyle>(ControlState.Selected, selected)
				};
			}
		}

		public void DrawBackground(Renderer renderer, Control target)
		{
			var bounds = target.GlobalBounds;

			FlatStyleRenderer.DrawBackground(renderer, bounds, this);
		}

		public void DrawBorder(Renderer renderer, Control target)
		{
			var bounds = target.GlobalBounds;

			FlatStyleRenderer.DrawBorder(renderer, bounds, this);
		}

		/// <summary>
		/// The text area is the global bounds moved by LeftPadding and TopPadding and shrunk by
		/// TextPadding's totals; e.g. bounds (10,20,100,30), LeftPadding 2, TopPadding 3,
		/// TextPadding horizontal 4 and vertical 6 give (12,23,96,24).
		/// </summary>
		public StringBatch DrawText(Renderer renderer, Control target, string overrideText = null)
		{
			var bounds = target.GlobalBounds;
			bounds = new Rectangle(bounds.X + target.LeftPadding, bounds.Y + target.TopPadding, bounds.Width - target.TextPadding.Horizontal, bounds.Height - target.TextPadding.Vertical);

			// The font falls back to the parent's font when the control has none, and to null when
			// there is no parent; overrideText, when given, replaces the control's Text.
			return FlatStyleRenderer.DrawText(renderer, target.Font ?? (target.Parent == null ? null : target.Parent.Font), overrideText ?? target.Text, bounds, this, target.TextFormatFlags, null, target.TextEffects.ToArray());
		}

		public static void ApplyStyles(Control target, params KeyValuePair<ControlState, IStyle>[] styles)
		{
			// Existing entries are dropped first, so states absent from styles end up with no
			// style at all.
			target.Styles.Clear();
			foreach (var style in styles)
				target.Styles.Add(style.Key, style.Value);
		}

		public static void ApplyStyles(Control target, IStyle style)
		{
			target.Styles.Clear();
			// Enum.GetValues yields every declared ControlState, so the same instance serves all
			// states and later changes to its properties show in every state.
			foreach (var value in System.Enum.GetValues(typeof(ControlState)))
			{
				target.Styles.Add((ControlState)value, style);
			}
		}
	}
}
