/*
 * Shows a full-screen popup with the match scoreboard and the local character's stats. LoadContent
 * lays out the panel from top to bottom: a red title, a scores container taking all height but
 * three text lines, and a stats container with the character's base stats and equipment. It then
 * calls PrepareForDeathmatch to fill the scoreboard and, when the game is over, adds a
 * return-to-lobby hint. HandleInput closes the screen on the Cancel action after a game and on the
 * Stats action otherwise. Draw blacks out the screen before drawing the controls.
 */
using System;
using SolnoLix.Core.Extensions;
using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeNo.Core;
using CydeNo.UI;
using CydeNo.Utilities;
using Wrath;
using Yggdrasil.UI;
using Yggdrasil.Utilities;

namespace CydeNo.Screens
{
    public sealed class GameStatsScreen : PanelScreen<GameEngine>
    {
        /// <summary>
        /// Score source shared by every PlayerScoreLabel in the table.
        /// </summary>
        private GameStats stats;
        private ContainerControl scoresContainer;
        private ContainerControl statsContainer;
        /// <summary>
        /// Selects which action closes the screen and whether the return hint is shown.
        /// </summary>
        private bool isGameOver;

        public override bool IsPopup
        {
            get { return true; }
        }

        /// <summary>
        /// Opens as a mid-game view, which the Stats action closes again.
        /// </summary>
        public GameStatsScreen(GameStats stats)
            : this(stats, false)
        { }

        public GameStatsScreen(GameStats stats, bool isGameOver)
        {
            this.stats = stats;
            this.isGameOver = isGameOver;
        }

        /// <summary>
        /// Builds a header row of four labels: 514 px for the name and 170 px each for kills,
        /// deaths and K/D, 1024 px in total. It then adds one row per player, grouped by team. It
        /// must run after scoresContainer exists, which LoadContent arranges.
        /// </summary>
        private void PrepareForDeathmatch()
        {
            // Add headings for the rows.
            BitmapFont font = Content.Load<BitmapFont>("Fonts/PortLligatSlab_Large");
            Label name = new Label()
            {
                Font = font,
                Text = "Player",
                Size = new Point(514, font.CharacterSet.LineHeight)
            };
            scoresContainer.Controls.Add(name);
            Label kills = new Label()
            {
                Font = font,
                Text = "Kills",
                Size = new Point(170, font.CharacterSet.LineHeight),
                TextFormatFlags = TextFormatFlags.HorizontalCenter
            };
            // Each heading is chained to the right of the previous one and top-aligned to it, so
            // the player rows below reuse these X positions as columns.
            kills.PlaceRightOf(name).AlignTopSide(name);
            scoresContainer.Controls.Add(kills);
            Label deaths = new Label()
            {
                Font = font,
                Text = "Deaths",
                Size = new Point(170, font.CharacterSet.LineHeight),
                TextFormatFlags = TextFormatFlags.HorizontalCenter
            };
            deaths.PlaceRightOf(kills).AlignTopSide(kills);
            scoresContainer.Controls.Add(deaths);
            Label kdr = new Label()
            {
                Font = font,
                Text = "K/D",
                Size = new Point(170, font.CharacterSet.LineHeight),
                TextFormatFlags = TextFormatFlags.HorizontalCenter
            };
            kdr.PlaceRightOf(deaths).AlignTopSide(deaths);
            scoresContainer.Controls.Add(kdr);

            // Add labels for each player.
            int rowBuffer = 3;
            // Rows use the panel's regular font height, not the large heading font.
            int rowHeight = this.Panel.Font.CharacterSet.LineHeight;
            // The first player row starts 5 px below the header.
            int rowY = name.Y + name.Height + 5;
            // Teams are visited in enum order, skipping None, so players on None are never listed.
            foreach (Team team in Enum.GetValues(typeof(Team)))
            {
                if (team == Team.None)
                    continue;
                LobbyClient[] players = Engine.CurrentLobby.GetTeamPlayers(team);
                // A transparent style whose only visible effect is the team-coloured text.
                FlatStyle teamStyle = new FlatStyle()
                {
                    BorderSize = 0,
                    BorderColor = Color.Transparent,
                    BackgroundColor = Color.Transparent,
                    TextColor = team.GetTeamColor()
                };
                foreach (LobbyClient client in players)
                {
                    Label playerName = null;
                    scoresContainer.Controls.Add(playerName = new Label()
                        {
                            Position = new Point(name.X, rowY),
                            Size = new Point(name.Width, rowHeight),
                            Text = client.Name,
                            TextFormatFlags = TextFormatFlags.Default
                        });
                    FlatStyle.ApplyStyles(playerName, teamStyle);
                    // Each score cell is a PlayerScoreLabel bound to stats and the player's id,
                    // with ScoreLabelType choosing kills, deaths or the ratio.
                    scoresContainer.Controls.Add(new PlayerScoreLabel(stats, client.Id)
                        {
                            Position = new Point(kills.X, rowY),
                            Size = new Point(kills.Width, rowHeight),
                            ScoreLabelType = ScoreLabelType.TotalKills,
                            TextFormatFlags = TextFormatFlags.HorizontalCenter
                        });
                    scoresContainer.Controls.Add(new PlayerScoreLabel(stats, client.Id)
                    {
                        Position = new Point(deaths.X, rowY),
                        Size = new Point(deaths.Width, rowHeight),
                        ScoreLabelType = ScoreLabelType.TotalDeaths,
                        TextFormatFlags = TextFormatFlags.HorizontalCenter
                    });
                    scoresContainer.Controls.Add(new PlayerScoreLabel(stats, client.Id)
                    {
                        Position = new Point(kdr.X, rowY),
                        Size = new Point(kills.Width, rowHeight),
                        ScoreLabelType = ScoreLabelType.KillDeathRatio,
                        TextFormatFlags = TextFormatFlags.HorizontalCenter
                    });

                    // With rowHeight 20 and rowBuffer 3, rows land at rowY, rowY+23, rowY+46, and
                    // so on.
                    rowY += rowHeight + rowBuffer;
                }
                // An extra row step after each team leaves a blank gap; for example, a two-player
                // team makes the next team start 69 px below its own first row.
                rowY += rowHeight + rowBuffer;
            }
        }
        public override void LoadContent()
        {
            // The panel fills the engine's inner safe area, and its regular font sets every row
            // height used below.
            Panel.Bounds = Engine.InnerSafeArea;
            Panel.Font = Content.Load<BitmapFont>("Fonts/PortLligatSlab");

            // Game Stats
            Label gameStatsLabel = new Label()
            {
                Font = Content.Load<BitmapFont>("Fonts/PortLligatSlab_Large"),
                Text = "Game Stats",
                AutoSize = true,
                TextFormatFlags = TextFormatFlags.HorizontalCenter
            };
            // The title is centred across the full panel width.
            gameStatsLabel.CenterHorizontally(new Rectangle(0, 0, Panel.Width, Panel.Height));
            FlatStyle.ApplyStyles(gameStatsLabel, new FlatStyle()
            {
                BorderSize = 0,
                BorderColor = Color.Transparent,
                BackgroundColor = Color.Transparent,
                TextColor = Color.Red
            });
            Panel.Controls.Add(gameStatsLabel);

            // Scores
            scoresContainer = new ContainerControl();
            scoresContainer.PlaceBelow(gameStatsLabel);
            // Leaves exactly three lines of the regular font below for the stats container; for
            // example, a 600 px panel with Y at 50 and 20 px lines gives 490 px.
            scoresContainer.Size = new Point(Panel.Width, Panel.Height - scoresContainer.Y - 3 * Panel.Font.CharacterSet.LineHeight); // 3 = rows for stats
            Panel.Controls.Add(scoresContainer);

            // Player Stats
            statsContainer = new ContainerControl();
            statsContainer.PlaceBelow(scoresContainer);
            statsContainer.Size = new Point(Panel.Width, 3 * Panel.Font.CharacterSet.LineHeight);
            Panel.Controls.Add(statsContainer);

            // Reads the local client's selected character, which must be set when this screen
            // loads.
            ProfileCharacter character = Engine.CurrentLobby.LocalClient.SelectedCharacter;
            Label statsLabel = new Label()
            {
                AutoSize = false,
                Size = new Point(Panel.Width, Panel.Font.CharacterSet.LineHeight),
                Text = string.Format(
                    "Strength: {0}\tIntelligence: {1}\tDexterity: {2}\tEndurance: {3}",
                    character.BaseStats.Strength,
                    character.BaseStats.Intelligence,
                    character.BaseStats.Dexterity,
                    character.BaseStats.Endurance)
            };
            statsContainer.Controls.Add(statsLabel);
            Label equipLabel = new Label()
            {
                Size = new Point(Panel.Width, Panel.Font.CharacterSet.LineHeight)
            };
            // These defaults stay when a slot is empty; an equipped item shows as its name and
            // damage, such as "Axe - 12 damage".
            string weapon = "No Weapon";
            string tool = "No Tool";
            if (character.Equipment.Weapon != null)
            {
                weapon = string.Format("{0} - {1} damage", character.Equipment.Weapon.Data.Name, character.Equipment.Weapon.Data.WeaponDamage);
            }
            if (character.Equipment.Tool != null)
            {
                tool = string.Format("{0} - {1} damage", character.Equipment.Tool.Data.Name, character.Equipment.Tool.Data.WeaponDamage);
            }
            equipLabel.Text = string.Format("{0}\t\t{1}", weapon, tool);
            equipLabel.PlaceBelow(equipLabel);
            statsContainer.Controls.Add(equipLabel);

            // Called only after the containers exist, since it adds its labels into
            // scoresContainer.
            PrepareForDeathmatch();

            if (isGameOver)
            {
                // Icon atlases for keyboard and gamepad, passed to the helper that binds Right
                // Shift and B to the hint.
                TextureAtlas keyboardIcons = Content.Load<TextureAtlas>("Data/pc_keys");
                TextureAtlas gamePadIcons = Content.Load<TextureAtlas>("Data/xbox_buttons");
                MappedActionLabel<InputDeviceGroup> returnToLobby = new MappedActionLabel<InputDeviceGroup>()
                {
                    Text = "Return To Lobby",
                    TextIsOnRight = true,
                    IconSize = 32
                };
                CydeNo.Utilities.Helper.SetActionMaps(Engine, returnToLobby, "Right Shift", keyboardIcons, "B", gamePadIcons);
                // The hint starts with keyboard icons, and Refresh then applies the text and
                // mapping.
                returnToLobby.CurrentMapping = InputDeviceGroup.KeyboardAndMouse;
                returnToLobby.Refresh();
                Panel.Controls.Add(returnToLobby);
                // Pinned to the panel's bottom-right corner.
                returnToLobby.RightAlign().BottomAlign();
            }


            base.LoadContent();
        }

        public override void HandleInput(float delta)
        {
            // Because && binds tighter than ||, this reads as Cancel after a game over, or Stats
            // during play.
            if (isGameOver && Engine.Keybindings.IsActionReleased(PlayerAction.Cancel) 
                || !isGameOver && Engine.Keybindings.IsActionReleased(PlayerAction.Stats))
            {
                ScreenManager.RemoveScreen(this);
            }

            base.HandleInput(delta);
        }
        public override void Draw()
        {
            Renderer.Begin(0, 0);
            // An opaque black fill over the whole screen covers whatever lies behind this popup
            // before the panel draws.
            Renderer.DrawFilledRectangle(0, 0, Engine.ScreenWidth, Engine.ScreenHeight, Color.Black);
            Renderer.End();
            base.Draw();
        }

    }
}
