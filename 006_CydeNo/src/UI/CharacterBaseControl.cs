/*
 * Shows a selected character base as a panel: the name, a centered avatar, the description and a
 * row of four stat labels. All layout is recomputed in UpdateControls, which runs both when
 * SelectedCharacterBase is assigned and on every Update, so the panel follows changes in size and
 * font. The avatar texture is loaded from the engine's content manager and cropped to the
 * south-facing cell by Helper.GetAvatarRectangle.
 */
using System;
using SolnoLix.Core.Extensions;
using SolnoLix.Core.Math;
using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CydeNo.Core;
using CydeNo.Utilities;
using Yggdrasil.UI;

namespace CydeNo.UI
{
	public sealed class CharacterBaseControl : Control
	{
		#region Fields

		private Label nameLabel;
		private TextureBox avatarTextureBox;
		private Label descriptionLabel;
		private Label strengthLabel;
		private Label intelligenceLabel;
		private Label dexterityLabel;
		private Label enduranceLabel;
		/// <summary>
		/// Supplies the content manager that avatar textures are loaded through.
		/// </summary>
		private GameEngine engine;
		private CharacterBase characterBase;

		#endregion Fields

		#region Properties

		public CharacterBase SelectedCharacterBase
		{
			get
			{
				return characterBase;
			}
			set
			{
				characterBase = value;
				OnSelectedCharacterBaseChanged();
			}
		}

		#endregion Properties

		#region Constructors

		/// <summary>
		/// Creates the child controls and registers them as internal controls. The labels start at
		/// (3,3), and UpdateControls sets their real positions later.
		/// </summary>
		public CharacterBaseControl(GameEngine engine)
		{
			this.engine = engine;

			InternalControls.Add(nameLabel = new Label()
				{
					Name = "nameLabel",
					AutoSize = false,
					Position = new Microsoft.Xna.Framework.Point(3, 3),
					Parent = this
				});
			InternalControls.Add(avatarTextureBox = new TextureBox()
				{
					Name = "avatarTextureBox",
					DrawMode = TextureBoxDrawMode.Center,
					Parent = this,
				});
			InternalControls.Add(descriptionLabel = new Label()
				{
					Name = "descriptionLabel",
					AutoSize = false,
					Position = new Microsoft.Xna.Framework.Point(3, 3),
					Parent = this,
				});
			InternalControls.Add(strengthLabel = new Label()
				{
					Name = "strengthLabel",
					AutoSize = false,
					Position = new Microsoft.Xna.Framework.Point(3, 3),
					Parent = this,
				});
			InternalControls.Add(intelligenceLabel = new Label()
				{
					Name = "intelligenceLabel",
					AutoSize = false,
					Position = new Microsoft.Xna.Framework.Point(3, 3),
					Parent = this,
				});
			InternalControls.Add(dexterityLabel = new Label()
				{
					Name = "dexterityLabel",
					AutoSize = false,
					Position = new Microsoft.Xna.Framework.Point(3, 3),
					Parent = this,
				});
			InternalControls.Add(enduranceLabel = new Label()
				{
					Name = "enduranceLabel",
					AutoSize = false,
					Position = new Microsoft.Xna.Framework.Point(3, 3),
					Parent = this,
				});
		}

		#endregion Constructors

		#region Private Methods

		/// <summary>
		/// Reads SelectedCharacterBase throughout, so it must be set before the first Update. Each
		/// stat label shows its name and, on a second line, the base stat with a leading plus, for
		/// example "STR\n+4".
		/// </summary>
		private void UpdateControls()
		{
			nameLabel.Text = SelectedCharacterBase.Name;
			descriptionLabel.Text = SelectedCharacterBase.Description;
			strengthLabel.Text = "STR\n+" + SelectedCharacterBase.BaseStats.Strength;
			intelligenceLabel.Text = "INT\n+" + SelectedCharacterBase.BaseStats.Intelligence;
			dexterityLabel.Text = "DEX\n+" + SelectedCharacterBase.BaseStats.Dexterity;
			enduranceLabel.Text = "END\n+" + SelectedCharacterBase.BaseStats.Endurance;
			// A texture is loaded only when the texture box's Text is non-null and does not end
			// with the avatar asset name. Otherwise the texture and region already set are kept.
			if (avatarTextureBox.Text != null && !avatarTextureBox.Text.EndsWith(SelectedCharacterBase.AvatarAssetName))
			{
				avatarTextureBox.SelectedTexture = engine.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(SelectedCharacterBase.AvatarAssetName.EnsurePrefixed("Textures/", false));

				var textureRegion = Helper.GetAvatarRectangle(avatarTextureBox.SelectedTexture, Direction.South);
				avatarTextureBox.TextureRegion = textureRegion;
			}

			var gridSpacing = 3;
			// The 3-pixel spacing applies on both sides, so each full-width child is 6 pixels
			// narrower than the control.
			var sides = gridSpacing * 2;

			// Update layout
			nameLabel.Width = this.Width - (sides);
			nameLabel.Height = this.Font.CharacterSet.LineHeight;

			avatarTextureBox.Width = this.Width - (sides);
			avatarTextureBox.Y = nameLabel.Y + nameLabel.Height + gridSpacing;
			// Size is replaced by the crop region plus 6 in each dimension, which overrides the
			// width set two lines above. For example, a 32 by 48 region gives a 38 by 54 box,
			// which CenterHorizontally then centers.
			avatarTextureBox.Size = new Point(avatarTextureBox.TextureRegion.Width + sides, avatarTextureBox.TextureRegion.Height + sides);
			avatarTextureBox.CenterHorizontally();

			descriptionLabel.Y = avatarTextureBox.Y + avatarTextureBox.Height + gridSpacing;
			descriptionLabel.Width = this.Width - (sides);
			// Gives the description the height left after the avatar, minus two line heights
			// reserved for the stat row and minus spacing. For example, Height 300, avatar Y 20,
			// avatar height 54 and line height 16 leave 300-20-54-32-3-6 = 185.
			descriptionLabel.Height = this.Height - avatarTextureBox.Y - avatarTextureBox.Height - (2 * Font.CharacterSet.LineHeight) - (gridSpacing) - (sides);
			descriptionLabel.Text = SelectedCharacterBase.Description;

			// Splits the inner width into four equal columns using integer division. For example,
			// Width 200 gives (200-6)/4 = 48, placing the labels at X 3, 51, 99 and 147.
			int statWidth = (this.Width - (sides)) / 4;
			strengthLabel.Y =
				dexterityLabel.Y =
				enduranceLabel.Y =
				intelligenceLabel.Y =
				dexterityLabel.Y =
				descriptionLabel.Y + descriptionLabel.Height + gridSpacing;
			strengthLabel.Width =
				dexterityLabel.Width =
				enduranceLabel.Width =
				intelligenceLabel.Width =
				dexterityLabel.Width =
				statWidth;

			strengthLabel.Height =
				dexterityLabel.Height =
				enduranceLabel.Height =
				intelligenceLabel.Height =
				dexterityLabel.Height =
				Font.CharacterSet.LineHeight;

			strengthLabel.TextFormatFlags =
				intelligenceLabel.TextFormatFlags =
				dexterityLabel.TextFormatFlags =
				enduranceLabel.TextFormatFlags =
				TextFormatFlags.HorizontalCenter;

			strengthLabel.X = gridSpacing;
			intelligenceLabel.X = strengthLabel.X + statWidth;
			dexterityLabel.X = intelligenceLabel.X + statWidth;
			enduranceLabel.X = dexterityLabel.X + statWidth;
		}

		private void OnSelectedCharacterBaseChanged()
		{
			UpdateControls();
		}

		#endregion Private Methods

		#region Public Methods

		/// <summary>
		/// Layout is recomputed every frame after the base update, not only when the selection
		/// changes.
		/// </summary>
		public override void Update(float delta)
		{
			base.Update(delta);

			UpdateControls();
		}

		#endregion
	}
}
