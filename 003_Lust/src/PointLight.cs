using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Lust
{
	/// <summary>
	/// Represents a point light, a light source that projects light of a given amount in all directions equally.
	/// </summary>
	public sealed class PointLight
	{
		/// <summary>
		/// Vector3 is a struct, so a component assigned through the Position property would only
		/// change a copy. X, Y and Z therefore write to this field directly.
		/// </summary>
		private Vector3 position;
		/// <summary>
		/// Gets or sets the position of this instance.
		/// </summary>
		public Vector3 Position { get { return position; } set { position = value; } }
		/// <summary>
		/// Gets or sets the position of this instance on the X-axis.
		/// </summary>
		public Single X { get { return position.X; } set { position.X = value; } }
		/// <summary>
		/// Gets or sets the position of this instance on the Y-axis.
		/// </summary>
		public Single Y { get { return position.Y; } set { position.Y = value; } }
		/// <summary>
		/// Gets or sets the position of this instance on the Z-axis.
		/// </summary>
		public Single Z { get { return position.Z; } set { position.Z = value; } }

		/// <summary>
		/// Gets or sets the light power of the light produced by this instance, where 1.0f represents normal color intensity.<br />
		/// This value is multiplied by the source color of objects in the scene, so the more power the light effect receives, the more pronounced the color adjustment will be.
		/// </summary>
		public Single Power { get; set; }

		/// <summary>
		/// Color is a struct as well, so Alpha, Red, Green and Blue modify this field rather than a
		/// copy returned by Color.
		/// </summary>
		private Color color;
		/// <summary>
		/// Gets or sets the color of the light produced by this instance.
		/// </summary>
		public Color Color { get { return color; } set { color = value; } }
		/// <summary>
		/// Gets or sets the value of the alpha (transparency) component of the light produced by this instance.
		/// </summary>
		public Byte Alpha { get { return color.A; } set { color.A = value; } }
		/// <summary>
		/// Gets or sets the value of the red color component of the light produced by this instance.
		/// </summary>
		public Byte Red { get { return color.R; } set { color.R = value; } }
		/// <summary>
		/// Gets or sets the value of the green color component of the light produced by this instance.
		/// </summary>
		public Byte Green { get { return color.G; } set { color.G = value; } }
		/// <summary>
		/// Gets or sets the value of the blue color component of the light produced by this instance.
		/// </summary>
		public Byte Blue { get { return color.B; } set { color.B = value; } }

		/// <summary>
		/// Constructs a new PointLight instance, using the default property values.
		/// </summary>
		public PointLight() { }

		/// <summary>
		/// Constructs a new PointLight instance, using the specified position, power, and color.
		/// </summary>
		/// <param name="position">Position (in world coordinates) of the light instance.</param>
		/// <param name="power">Power of the light instance.</param>
		/// <param name="color">Color of the light instance.</param>
		public PointLight(Vector3 position, Single power, Color color)
		{
			// The component constructor passes a color that FromNonPremultiplied has already
			// scaled by alpha. For example, red 200 with alpha 128 is stored as R 100, which is
			// 200 * 128 / 255. The Red, Green and Blue setters store bytes exactly as given. With
			// the parameterless constructor, position, power and every color component stay zero.
			Position = position;
			Power = power;
			Color = color;
		}
		/// <summary>
		/// Constructs a new PointLight instance, using the specified position, power, and color.
		/// </summary>
		/// <param name="x">X-axis position (in world coordinates) of the light instance.</param>
		/// <param name="y">Y-axis position (in world coordinates) of the light instance.</param>
		/// <param name="z">Z-axis position (in world coordinates) of the light instance.</param>
		/// <param name="power">Power of the light instance.</param>
		/// <param name="alpha">Alpha color component of the light instance.</param>
		/// <param name="red">Red color component of the light instance.</param>
		/// <param name="green">Green color component of the light instance.</param>
		/// <param name="blue">Blue color component of the light instance.</param>
		public PointLight(Single x, Single y, Single z, Single power, Int32 alpha, Int32 red, Int32 green, Int32 blue)
			: this(new Vector3(x, y, z), power, Color.FromNonPremultiplied(red, green, blue, alpha))
		{ }
	}
}
