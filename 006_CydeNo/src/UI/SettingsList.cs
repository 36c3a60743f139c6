using System;
using System.Collections.Generic;
using Lust;
using Microsoft.Xna.Framework;
using CydeNo.Core;
using Yggdrasil.UI;

namespace CydeNo.UI
{
  public sealed class SettingsList : Control
  {
    #region Private Fields

    private GameTypeSetting[] settings;
    private GameTypeSetting[] extraSettings;

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets or sets a value indicating whether this client is the host.
    /// </summary>
    public bool IsHost { get; set; }

    /// <summary>
    /// Gets or sets the map setting.
    /// </summary>
    public GameTypeSetting MapSetting { get; set; }

    /// <summary>
    /// Gets or sets the game type setting.
    /// </summary>
    public GameTypeSetting GameTypeSetting { get; set; }

    /// <summary>
    /// Gets or sets the settings.
    /// </summary>
    public GameTypeSetting[] Settings
    {
      get
      {
        return this.settings;
      }
      set
      {
        this.settings = value;
        this.UpdateControls();
      }
    }

    /// <summary>
    /// Gets or sets the extra settings.
    /// </summary>
    public GameTypeSetting[] ExtraSettings
    {
      get
      {
        return this.extraSettings;
      }
      set
      {
        this.extraSettings = value;
        this.UpdateControls();
      }
    }

    /// <summary>
    /// Gets or sets the action to invoke when map changes.
    /// </summary>
    public Action<SettingValue> MapChanged { get; set; }

    /// <summary>
    /// Gets or sets the action to invoke when game type changes.
    /// </summary>
    public Action<SettingValue> GameTypeChanged { get; set; }

    /// <summary>
    /// Gets or sets the action to invoke when a setting changes.
    /// </summary>
    public Action<SettingValue> SettingChanged { get; set; }

    #endregion

    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SettingsList" /> class.
    /// </summary>
    public SettingsList()
    {
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Adds a label and selector pair in two columns at about 33% and 67% of Width. For example, a
    /// width of 300 gives 99 and 201. Returns the selector height so the caller can advance y.
    /// </summary>
    private int AddControls(GameTypeSetting setting, int y, Action<SettingValue> callback, bool isExtra = false)
    {
      var leftColumnWidth = (int)(this.Width * 0.33f);
      var rightColumnWidth = (int)(this.Width * 0.67f);

      // Tag holds isExtra so UpdateControls can tell which controls to keep when it rebuilds.
      this.InternalControls.Add(new Label { Position = new Point(0, y), Size = new Point(leftColumnWidth, this.Font.CharacterSet.LineHeight), Text = setting.Data.DisplayName, Parent = this, Font = this.Font, Tag = isExtra, TextFormatFlags = TextFormatFlags.VerticalCenter });

      SettingSelectorControl scroller = null;
      // Name is set to the setting key, which is how SetMap, SetGameType and UpdateValues find the
      // selector. Extra settings can always be edited; the others only by the host.
      this.InternalControls.Add(scroller = new SettingSelectorControl { Position = new Point(leftColumnWidth, y), Size = new Point(rightColumnWidth, this.Font.CharacterSet.LineHeight), Setting = setting, Name = setting.Data.Key, IndexChanged = callback, Parent = this, Font = this.Font, IsHost = isExtra || this.IsHost, Tag = isExtra });

      scroller.Refresh();

      return scroller.Height;
    }

    private void UpdateControls()
    {
      var y = 0;
      var extraControls = new List<Control>();

      foreach (var control in this.InternalControls)
      {
        // Extra controls are set aside and reused, so their selectors keep their state across
        // rebuilds. All other controls are recreated.
        if (control.Tag != null && (bool)control.Tag)
          extraControls.Add(control);
      }

      this.InternalControls.Clear();

      // Map and game type are always the first two pairs. MapSetting and GameTypeSetting must be
      // set before any rebuild, because AddControls reads them.
      y += this.AddControls(this.MapSetting, y, this.MapChanged);
      y += this.AddControls(this.GameTypeSetting, y, this.GameTypeChanged);

      if (this.Settings != null)
      {
        foreach (var setting in this.Settings)
        {
          y += this.AddControls(setting, y, this.SettingChanged);
        }
      }

      // Once extra controls exist, they are re-added unchanged. ExtraSettings is only turned into
      // controls when none exist yet.
      if (extraControls.Count > 0)
      {
        this.InternalControls.AddRange(extraControls);
      }
      else if (this.ExtraSettings != null)
      {
        foreach (var setting in this.ExtraSettings)
        {
          y += this.AddControls(setting, y, this.SettingChanged, true);
        }
      }

      // This relies on controls alternating label then selector. Each pair is placed below the one
      // before it, which also moves reused extra controls that were added without a y.
      for (var i = 2; i < this.InternalControls.Count; i += 2)
      {
        var firstLabel = this.InternalControls[i - 2];
        var firstScroller = this.InternalControls[i - 1];
        var secondLabel = this.InternalControls[i];
        var secondScroller = this.InternalControls[i + 1];

        secondLabel.PlaceBelow(firstLabel);
        secondScroller.PlaceBelow(firstScroller);
      }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Refreshes the control.
    /// </summary>
    public override void Refresh()
    {
      this.UpdateControls();

      base.Refresh();
    }

    /// <summary>
    /// Sets the displayed map.
    /// </summary>
    /// <param name="index">The map settings index.</param>
    /// <param name="force">if set to <c>true</c> force.</param>
    public void SetMap(int index, bool force = false)
    {
      // If the controls have not been built yet, there is no selector and the call does nothing.
      var cont = this.InternalControls.Find(internalControl => internalControl.Name == this.MapSetting.Data.Key);

      if (cont == null)
        return;

      var selector = cont as SettingSelectorControl;

      // The index is only set when it changes, unless force is true.
      if (force || selector.Index != index)
        selector.Index = index;
    }

    /// <summary>
    /// Sets the display map.
    /// </summary>
    /// <param name="mapId">The map ID.</param>
    /// <param name="force">if set to <c>true</c> [force].</param>
    public void SetMap(string mapId, bool force = false)
    {
      this.SetMap(this.MapSetting.Data.GetValueIndex(mapId), force);
    }

    /// <summary>
    /// Sets the displayed game type.
    /// </summary>
    /// <param name="index">The game types setting index.</param>
    /// <param name="force">if set to <c>true</c> force.</param>
    public void SetGameType(int index, bool force = false)
    {
      var cont = this.InternalControls.Find(internalControl => internalControl.Name == this.GameTypeSetting.Data.Key);

      if (cont == null)
        return;

      var selector = cont as SettingSelectorControl;

      if (force || selector.Index != index)
      {
        selector.Index = index;

        // The selected value must be a GameType. Assigning its settings through the Settings
        // setter rebuilds every control, including this selector.
        var gameType = selector.Setting.CurrentValue as GameType;

        this.Settings = gameType.Settings;
      }
    }

    /// <summary>
    /// Sets the display game type.
    /// </summary>
    /// <param name="gameType">The game type.</param>
    /// <param name="force">if set to <c>true</c> [force].</param>
    public void SetGameType(GameType gameType, bool force = false)
    {
      this.SetGameType(this.GameTypeSetting.Data.GetValueIndex(gameType), force);
    }

    /// <summary>
    /// Updates the values.
    /// </summary>
    /// <param name="settings">The settings.</param>
    public void UpdateValues(GameTypeSetting[] settings)
    {
      foreach (var setting in settings)
      {
        // Settings with no matching control are skipped. The index is written to the selector's
        // setting, not to the selector's Index.
        var cont = this.InternalControls.Find(internalControl => internalControl.Name == setting.Data.Key);

        if (cont == null)
          continue;

        var selector = cont as SettingSelectorControl;

        selector.Setting.CurrentIndex = setting.CurrentIndex;
      }
    }

    #endregion
  }
}
