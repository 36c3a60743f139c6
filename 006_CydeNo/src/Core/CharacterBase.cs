/*
 * Plain data holder for a character's name, avatar asset name, description text and base stat set.
 */
using Microsoft.Xna.Framework.Graphics;

namespace CydeNo.Core
{
	public sealed class CharacterBase
	{
		#region <Properties>

		public string Name { get; set; }
		public string AvatarAssetName { get; set; }
		public string Description { get; set; }
		public StatSet BaseStats { get; set; }
		#endregion

		#region <Constructors>

		public CharacterBase() {}
		#endregion
	}
}
