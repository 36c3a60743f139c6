/*
 * Scroller control that steps through the values of one GameTypeSetting and stores its index in
 * that setting. When a setting is attached, reads of Index come from it, and writes go to both the
 * setting and the base scroller. The index range is fixed from 0 to the setting's MaxIndex. Text
 * is reset from the setting's display string on every Update and Refresh. Setting must be assigned
 * before Update, Refresh, Value or MaximumIndex are used, since those read it without a null
 * check.
 */
using System;
using Microsoft.Xna.Framework;
using CydeNo.Core;
using Wrath;

namespace CydeNo.UI
{
    public sealed class SettingSelectorControl : ScrollerBase<SettingValue>
    {
        private bool isHost = false;

        public GameTypeSetting Setting { get; set; }

        public override int Index
        {
            get
            {
                if (Setting != null)
                    return Setting.CurrentIndex;
                else
                    return base.Index;
            }
            // Without a setting the control works as a plain scroller on the base index.
            set
            {
                if (Setting == null)
                    base.Index = value;
                else
                {                    
                    Setting.CurrentIndex = value;
                    base.Index = value;
                }
            }
        }

        public override int MinimumIndex
        {
            get { return 0; }
            // The bounds come from the setting, so assigning either bound throws.
            set { throw new NotSupportedException("You cannot change the value of MinIndex on a SettingSelector."); }
        }

        public override int MaximumIndex
        {
            get { return Setting.Data.MaxIndex; }
            set { throw new NotSupportedException("You cannot change the value of MaxIndex on a SettingSelector."); }
        }

        public override SettingValue Value
        {
            get { return Setting.Data.GetValue(Index); }
        }

        /// <summary>
        /// Only a host gets enabled, visible previous/next buttons, so other players can see the
        /// value but not change it.
        /// </summary>
        public bool IsHost
        {
            get { return isHost; }
            set
            {
                isHost = value;
                PreviousButtonIsEnabled = NextButtonIsEnabled = isHost;
                PreviousButtonIsVisible = NextButtonIsVisible = isHost;
            }
        }

        public SettingSelectorControl()
        {
            Name = "settingSelector";
        }

        protected override void OnClick(MouseButton mouseButton, Point position)
        {
            base.OnClick(mouseButton, position);
        }

        /// <summary>
        /// Copies the base scroller's new index back into the setting before the base change
        /// handling runs.
        /// </summary>
        protected override void OnIndexChanged()
        {
            Setting.CurrentIndex = Index;
            base.OnIndexChanged();
        }

        public override void Refresh()
        {
            base.Refresh();
            Text = Setting.CurrentValueDisplayString;
        }

        public override void Update(float delta)
        {
            Text = Setting.CurrentValueDisplayString;
            base.Update(delta);
        }
    }
}
