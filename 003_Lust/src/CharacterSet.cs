using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Lust
{
	public sealed class CharacterSet
	{
		#region Internal Data
		/// <summary>
		/// Keyed by int, while the char accessors widen the char to its code. Keys above the char
		/// range can only be reached through this field.
		/// </summary>
		internal readonly Dictionary<int, CharacterDescriptor> characterDescriptors = new Dictionary<int, CharacterDescriptor>();
		#endregion

		#region Public Properties
		public int LineHeight { get; set; }
		public int Base { get; set; }
		public int WidthScale { get; set; }
		public int HeightScale { get; set; }
		public string[] PageAssetNames { get; set; }
		/// <summary>
		/// Gets the number of elements in this collection.
		/// </summary>
		public int Count
		{
			get { return this.characterDescriptors.Count; }
		}
		/// <summary>
		/// Gets or sets the <see cref="CharacterDescriptor"/> with the given <var>Character</var>
		/// in this collection.
		/// </summary>
		public CharacterDescriptor this[char Character]
		{
			get { return this.GetDescriptor(Character); }
			set { this.characterDescriptors[Character] = value; }
		}
		public Texture2D[] Pages { get; set; }
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns null rather than throwing when the character has no descriptor.
		/// </summary>
		public CharacterDescriptor GetDescriptor(char character)
		{
			CharacterDescriptor descriptor = null;

			if (characterDescriptors.TryGetValue(character, out descriptor))
				return descriptor;

			return null;
		}
		#endregion
	}
}
