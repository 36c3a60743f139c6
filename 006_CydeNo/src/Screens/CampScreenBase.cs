/*
 * Shows a set of titled panels as tabs: a row of buttons along the top, and below it a container
 * that holds the selected panel sized to fill it. Subclasses set Pages, which resets the selection
 * to the first page. LoadContent then builds both containers and fills them, so Pages must hold at
 * least one page by that point. Tab clicks and the previous and next screen actions blur the old
 * page, change the index, focus the new page and rebuild the panel area, wrapping at either end.
 * The cancel action removes the screen when CanBeClosed is true.
 */
using Microsoft.Xna.Framework;
using CydeNo.Core;
using System;
using System.Linq;
using Yggdrasil.UI;
using Yggdrasil.Utilities;

namespace CydeNo.Screens
{
    public class CampScreenBase : PanelScreen<Core.GameEngine>
    {
        private Tuple<string, Panel>[] pages;
        private int selectedPageIndex;
        private ContainerControl tabsContainer;
        private ContainerControl panelContainer;

        /// <summary>
        /// Setting pages rebuilds the tab buttons only once LoadContent has created the tab
        /// container. It does not refresh the panel area.
        /// </summary>
        protected Tuple<string, Panel>[] Pages
        {
            get { return this.pages; }
            set
            {
                this.pages = value;
                this.selectedPageIndex = 0;
                this.ResetTabs();
            }
        }

        /// <summary>
        /// Valid values are 0 to PageCount - 1; anything else throws ArgumentOutOfRangeException.
        /// The setter does not blur, focus or redraw anything.
        /// </summary>
        public int SelectedPageIndex
        {
            get { return this.selectedPageIndex; }
            set
            {
                this.selectedPageIndex = value;
                if (this.selectedPageIndex < 0 || this.selectedPageIndex >= this.PageCount)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
            }
        }

        public int PageCount
        {
            get { return this.Pages != null ? this.Pages.Length : 0; }
        }

        public Control SelectedPage
        {
            get { return this.Pages[this.SelectedPageIndex].Item2; }
        }

        public bool CanBeClosed { get; set; }

        public CampScreenBase()
            : base()
        {
            this.CanBeClosed = true;
        }

        private void ResetTabs()
        {
            if (this.tabsContainer == null) { return; }

            this.tabsContainer.Controls.Clear();

            if (this.Pages == null) { return; }

            int index = 0;
            // Tabs share the container width minus 64 pixels. For example, a width of 864 with 4
            // pages gives 200-pixel buttons at x 0, 200, 400 and 600.
            int width = (this.tabsContainer.Width - 64) / this.PageCount;
            int lastX = 0;
            foreach (var page in this.pages)
            {
                Button button = new Button();
                button.Position = new Point(lastX, 3);
                button.Size = new Point(width, this.tabsContainer.Height - 6);
                button.Text = page.Item1;
                button.TextFormatFlags = Lust.TextFormatFlags.HorizontalCenter | Lust.TextFormatFlags.VerticalCenter;
                // Copies the counter so each click handler keeps its own tab's index rather than
                // the last value of index.
                int tabIndex = index;
                button.Clicked = (clickedControl, clickedButton, clickedX, clickedY) => { this.SelectedPage.Blur(); this.SelectedPageIndex = tabIndex; this.SelectedPage.Focus(); this.ResetPanel(); };
                this.tabsContainer.Controls.Add(button);
                index++;
                lastX = button.Bounds.Right;
            }
        }

        /// <summary>
        /// Requires a selected page. The container is cleared first, so only the current page is
        /// ever its child.
        /// </summary>
        private void ResetPanel()
        {
            this.panelContainer.Controls.Clear();
            this.panelContainer.Controls.Add(this.SelectedPage);
            this.SelectedPage.Bounds = new Rectangle(0, 0, this.panelContainer.Width, this.panelContainer.Height);
        }

        public override void LoadContent()
        {
            Lust.BitmapFont font = this.Content.Load<Lust.BitmapFont>("Fonts/PortLligatSlab");
            this.Panel.Font = font;
            this.Panel.Bounds = this.Engine.InnerSafeArea;
            this.Content.Load<TextureAtlas>("Data/pc_keys");
            this.Content.Load<TextureAtlas>("Data/xbox_buttons");

            this.tabsContainer = new ContainerControl();
            // The tab bar height is the font line height plus 6, which leaves 3 pixels above and
            // below the buttons placed at y 3.
            this.tabsContainer.Bounds = new Rectangle(0, 0, this.Panel.Width, font.CharacterSet.LineHeight + 6);
            this.Panel.Controls.Add(this.tabsContainer);

            this.panelContainer = new ContainerControl();
            this.panelContainer.Bounds = new Rectangle(
                0,
                this.tabsContainer.Y + this.tabsContainer.Height,
                this.Panel.Width,
                this.Panel.Height - this.tabsContainer.Y - this.tabsContainer.Height
            );
            this.Panel.Controls.Add(this.panelContainer);

            // Tabs and the panel are built here because the containers do not exist before this
            // point.
            this.ResetTabs();
            this.ResetPanel();

            base.LoadContent();
        }

        public override void HandleInput(float delta)
        {
            if (this.Engine.Keybindings.IsActionReleased(PlayerAction.PreviousScreen, Microsoft.Xna.Framework.PlayerIndex.One))
            {
                this.SelectedPage.Blur();
                this.selectedPageIndex--;
                // Going back from the first page wraps to the last; for example, index 0 of 3
                // pages becomes 2. Math.Max keeps the index at 0 when there are no pages.
                if (this.selectedPageIndex < 0) { this.selectedPageIndex = Math.Max(0, this.PageCount - 1); }
                this.SelectedPage.Focus();
                this.ResetPanel();
            }
            if (this.Engine.Keybindings.IsActionReleased(PlayerAction.NextScreen, Microsoft.Xna.Framework.PlayerIndex.One))
            {
                this.SelectedPage.Blur();
                this.selectedPageIndex++;
                // Going forward past the last page wraps to the first.
                if (this.selectedPageIndex >= this.PageCount) { this.selectedPageIndex = 0; }
                this.SelectedPage.Focus();
                this.ResetPanel();
            }

            if (this.CanBeClosed && this.Engine.Keybindings.IsActionReleased(PlayerAction.Cancel, Microsoft.Xna.Framework.PlayerIndex.One))
            {
                this.Engine.ScreenManager.RemoveScreen(this);
            }

            base.HandleInput(delta);
        }
    }
}
