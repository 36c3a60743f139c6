/*
 * A heads-up row for one lobby client that shows a weapon icon, a tool icon and a health bar. The
 * constructor creates and styles the three inner controls. Attaching to a parent lays them out and
 * fits this control around them. Each Update copies health and equipped icons from the client's
 * controlled entity.
 */
using Microsoft.Xna.Framework;

using Yggdrasil.UI;
using Yggdrasil.Content;
using Yggdrasil.Components;

using Lust;

using CydeNo.Components;
using CydeNo.Core;
using CydeNo.Utilities;

namespace CydeNo.UI
{
	public sealed class PlayerHudControl : Control
	{
		private ProgressBar healthBar;
		private TextureBox weaponBox;
		private TextureBox toolBox;

		/// <summary>
		/// It can be replaced at any time, because Update reads it again on every call.
		/// </summary>
		public LobbyClient SelectedPlayer { get; set; }

		public PlayerHudControl(LobbyClient selectedPlayer)
		{
			SelectedPlayer = selectedPlayer;

			InternalControls.Add(healthBar = new ProgressBar());
			healthBar.Parent = this;

			InternalControls.Add(weaponBox = new TextureBox());
			weaponBox.Parent = this;

			InternalControls.Add(toolBox = new TextureBox());
			toolBox.Parent = this;

			FlatStyle boxStyle = new FlatStyle()
			{
				BorderSize = 1,
				BorderColor = Color.FromNonPremultiplied(32, 32, 32, 255),
				BackgroundColor = Color.FromNonPremultiplied(64, 64, 64, 255),
				TextColor = Color.White
			};

			FlatStyle.ApplyStyles(healthBar, boxStyle);
			FlatStyle.ApplyStyles(weaponBox, boxStyle);
			FlatStyle.ApplyStyles(toolBox, boxStyle);
		}

		protected override void OnParentChanged()
		{
			// The layout is reapplied whenever the parent changes; the player two to four layouts
			// all call the player one layout.
			ApplyPlayerOneLayout();
		}

		private void ApplyPlayerOneLayout()
		{
			this.weaponBox.Position = new Point(0, 0);
			this.weaponBox.Size = new Point(36, 36);
			this.weaponBox.DrawMode = TextureBoxDrawMode.Normal;

			this.toolBox.Size = new Point(36, 36);
			this.toolBox.DrawMode = TextureBoxDrawMode.Normal;
			this.toolBox.PlaceRightOf(weaponBox, 3);

			// The bar is 26 tall at Y 5, so it is centred in the 36-pixel boxes (5 + 26 + 5). The
			// row runs weapon at x 0, tool at x 39 and bar at x 78.
			this.healthBar.Y = 5;
			this.healthBar.Size = new Point(100, 26);
			this.healthBar.Value = 0;
			this.healthBar.MaximumValue = 100;
			this.healthBar.BarColor = Color.Crimson;

			this.healthBar.TextFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.Top;
			this.healthBar.Text = null;
			this.healthBar.PlaceRightOf(toolBox, 3);

			FitToControls(this, InternalControls);
		}

		private void ApplyPlayerTwoLayout()
		{
			this.ApplyPlayerOneLayout();
		}

		private void ApplyPlayerThreeLayout()
		{
			this.ApplyPlayerOneLayout();
		}

		private void ApplyPlayerFourLayout()
		{
			this.ApplyPlayerOneLayout();
		}

		public override void Update(float delta)
		{
			// Nothing updates without a player, a selected character and a controlled entity, so
			// the HUD keeps its last values.
			if (this.SelectedPlayer == null || this.SelectedPlayer.SelectedCharacter == null)
				return;

			Entity entity = this.SelectedPlayer.ControlledEntity;

			if (entity == null)
				return;

			StatsComponent stats = entity.Components.GetComponent<StatsComponent>();
			this.healthBar.MaximumValue = stats.MaxHealth;
			this.healthBar.Value = stats.Health;

			EquipmentComponent equipmentComponent = entity.Components.GetComponent<EquipmentComponent>();
			// An empty slot leaves that box's previous texture in place, and a missing icon region
			// becomes Rectangle.Empty.
			if (equipmentComponent[EquipmentSlot.Weapon] != null)
			{
				this.weaponBox.SelectedTexture = equipmentComponent[EquipmentSlot.Weapon].Data.InventoryIcon;
				this.weaponBox.TextureRegion = equipmentComponent[EquipmentSlot.Weapon].Data.InventoryIconRegion ?? Microsoft.Xna.Framework.Rectangle.Empty;
			}
			if (equipmentComponent[EquipmentSlot.Tool] != null)
			{
				this.toolBox.SelectedTexture = equipmentComponent[EquipmentSlot.Tool].Data.InventoryIcon;
				this.toolBox.TextureRegion = equipmentComponent[EquipmentSlot.Tool].Data.InventoryIconRegion ?? Microsoft.Xna.Framework.Rectangle.Empty;
			}

			base.Update(delta);
		}
	}
}
