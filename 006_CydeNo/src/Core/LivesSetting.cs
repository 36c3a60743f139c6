namespace CydeNo.Core
{
  /// <summary>
  /// Represents a lives setting.
  /// </summary>
  public sealed class LivesSetting : ISetting
  {
    /// <summary>
    /// Gets the key used to identify this setting.
    /// </summary>
    public string Key
    {
      get { return "lives"; }
    }

    /// <summary>
    /// Gets the name used to display this setting.
    /// </summary>
    public string DisplayName
    {
      get { return "Lives"; }
    }

    /// <summary>
    /// Gets the description of this setting.
    /// </summary>
    public string Description
    {
      get { return "The number of lives each player has."; }
    }

    /// <summary>
    /// Gets the maximum allowed index.
    /// </summary>
    public int MaxIndex
    {
      get { return 1000; }
    }

    /// <summary>
    /// Gets a value indicating whether this setting is a win condition.
    /// </summary>
    public bool IsWinCondition
    {
      get { return true; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this is team based or not.
    /// </summary>
    public bool IsTeamBased { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="LivesSetting" /> class.
    /// </summary>
    /// <param name="isTeamBased">
    /// <c>true</c> if the setting is team based; otherwise <c>false</c>.
    /// </param>
    public LivesSetting(bool isTeamBased = false)
    {
      this.IsTeamBased = isTeamBased;
    }

    /// <summary>
    /// Gets the human-readable value.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <returns>The value in human-readable form.</returns>
    public SettingValue GetValue(int index)
    {
      // Index 0 means unlimited lives and is shown as "Unlimited". Any other index is shown as its
      // own number.
      if (index == 0)
        return new SettingValue(index, "Unlimited");

      return new SettingValue(index, index.ToString());
    }

    /// <summary>
    /// Gets the value index of the specified value.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns>The value's index.</returns>
    public int GetValueIndex(object value)
    {
      // The value must be a boxed int, because the index is the lives count itself. Any other type
      // throws InvalidCastException.
      return (int)value;
    }

    /// <summary>
    /// Gets a value indicating whether the specified player is passing.
    /// </summary>
    /// <param name="gameEngine">The game engine.</param>
    /// <param name="playerId">The player's ID.</param>
    /// <param name="container">The container.</param>
    /// <returns>
    /// <c>true</c> if the player is passing; otherwise <c>false</c>.
    /// </returns>
    public bool IsPassing(GameEngine gameEngine, string playerId, GameTypeSetting container)
    {
      // With unlimited lives (index 0), no player can ever pass on this setting.
      if (container.CurrentIndex == 0)
        return false;

      var mustKillTeam = gameEngine.CurrentLobby.GameType.GetSettingByKey("must-kill-team");
      var requireKillTeam = false;

      // If the game type has no "must-kill-team" setting, teammates still count as excluded. When
      // the setting is present, its value must be a bool.
      if (mustKillTeam != null)
        requireKillTeam = (bool)mustKillTeam.CurrentValue;

      // The host is added first so that it is checked along with the lobby clients.
      var clients = new System.Collections.Generic.List<LobbyClient>();
      clients.Add(gameEngine.CurrentLobby.Host);
      clients.AddRange(gameEngine.CurrentLobby.Clients);

      foreach (var client in clients)
      {
        if (client.Id == playerId)
          continue;

        // Teammates are skipped only when the setting is team based and killing the team is not
        // required.
        if (this.IsTeamBased && !requireKillTeam && gameEngine.CurrentLobby.AreTeamMembers(playerId, client.Id))
          continue;

        // The player passes only if every other counted player has died at least CurrentIndex
        // times. For example, with 3 lives, one opponent on 2 deaths makes this false. With no
        // other counted players, the result is true.
        if (gameEngine.CurrentLobby.Stats.GetDeathCount(client.Id) < container.CurrentIndex)
          return false;
      }

      return true;
    }
  }
}
