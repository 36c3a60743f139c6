/*
 * Holds one character of a StringBatch: its texture, the destination and source rectangles, color,
 * offset, sprite effects and visibility. Draw sends the node to the Renderer with no rotation or
 * origin at depth 0. Nodes start invisible, because a bool field defaults to false, so IsVisible
 * must be set before anything is drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lust
{
	public sealed class StringBatchNode
	{
		#region Private Data
		private char _Character;
		private Texture2D _texture;
		private Rectangle _destination;
		private Rectangle? _source;
		private Color _color;
		private Vector2 _offset;
		private SpriteEffects _effects;
		private bool _visible;
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets the character.
		/// </summary>
		/// <value>The character.</value>
		public char Character
		{
			get { return _Character; }
			// The character is fixed by the constructor; other classes cannot change it.
			private set { _Character = value; }
		}
		/// <summary>
		/// Gets or sets the texture.
		/// </summary>
		/// <value>The texture.</value>
		public Texture2D Texture
		{
			get { return _texture; }
			set { _texture = value; }
		}
		public Rectangle DestinationRectangle
		{
			get { return _destination; }
			set { _destination = value; }
		}
		public Rectangle? SourceRectangle
		{
			get { return _source; }
			set { _source = value; }
		}
		/// <summary>
		/// Gets or sets the color.
		/// </summary>
		/// <value>The color.</value>
		public Color Color
		{
			get { return _color; }
			set { _color = value; }
		}
		public Vector2 Offset
		{
			get { return _offset; }
			set { _offset = value; }
		}
		public SpriteEffects SpriteEffects
		{
			get { return _effects; }
			set { _effects = value; }
		}
		public bool IsVisible
		{
			get { return _visible; }
			set { _visible = value; }
		}
		#endregion

		#region Public Constructor(s)
		public StringBatchNode(char character)
		{
			this.Character = character;
		}
		#endregion

		public void Draw(Renderer renderer)
		{
			// Invisible nodes are skipped entirely rather than drawn transparent.
			if (IsVisible)
				renderer.DrawTexture(this.Texture, new Rectangle(DestinationRectangle.X + (int)Offset.X, DestinationRectangle.Y + (int)Offset.Y, DestinationRectangle.Width, DestinationRectangle.Height), this.SourceRectangle, this.Color, 0.0f, Vector2.Zero, this.SpriteEffects, 0.0f);
		}
		public override string ToString()
		{
			return this.Character.ToString();
		}
	}
}
