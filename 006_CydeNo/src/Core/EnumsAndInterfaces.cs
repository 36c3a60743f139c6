/*
 * Shared enumerations and the contracts for a lobby and a configurable game setting, used across
 * the game core. They cover lobby and player actions, teams, item and equipment kinds, and stat
 * identifiers. The enums marked Flags use single-bit values, so several can be combined in one
 * value.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace CydeNo.Core
{
    #region Enums
    public enum LobbyAction
    {
        IsReadyChanged,
        TeamChanged,
        StartedGame,
        LeftLobby,        
    }

    public enum Team
    {
        /// <summary>
        /// None is 0, and the numbered teams follow as 1 through 8.
        /// </summary>
        None, One, Two, Three, Four, Five, Six, Seven, Eight,
    }

    public enum PlayerAction
    {
        MoveUp, MoveDown, MoveLeft, MoveRight, Attack, Tool, Accept, Cancel, Menu, Stats, PreviousScreen, NextScreen, Console
    }

    public enum ActivationType
    {
        KeyPress,
        HeroTouch,
        ContinuousProcessing,
    }

    public enum GameEvent
    {
        PlayerJoined,
        PlayerDied,
        GameEnded,
    }

    public enum CharacterActionType
    {
        MeleeAttack,
        RangedAttack,
        Recovering
    }

    /// <summary>
    /// CannotBeCured is bit 0. A value of None means no flag is set.
    /// </summary>
    [Flags]
    public enum StatusEffectFlags
    {
        None = 0,
        CannotBeCured = 1 << 0,
    }

    public enum StatModifierType
    {
        Numeric,
        Percentage,
    }

    public enum EquipmentSlot
    {
        None, Head, Body, Accessory1, Accessory2, Weapon, Tool
    }

    /// <summary>
    /// Each flag has its own bit, so an item can be both undroppable and unsellable (value 3).
    /// </summary>
    [Flags]
    public enum ItemFlags
    {
        None = 0,
        CannotBeDropped = 1 << 0,
        CannotBeSold = 1 << 1,
    }

    [Flags]
    public enum Passability
    {
        None = 0,
        Projectiles = 1 << 0,
        Walking = 1 << 1,

        /// <summary>
        /// All equals 3, the union of both bits, so a cell that allows everything passes both
        /// checks.
        /// </summary>
        All = Projectiles | Walking,
    }

    public enum ItemType
    {
        Junk,
        Component,
        Consumable,
        Collectible,
        Equipment,
    }

    public enum CharacterStat
    {        
        /// <summary>
        /// Unknown is -1, so the real stats fill 0 through 5, starting with Strength at 0.
        /// </summary>
        Unknown = -1,
        Strength, Intelligence, Dexterity, Endurance, Attack, Defense,
    }

    #endregion

    #region Interfaces
    /// <summary>
    /// Represents a lobby in which a Local player or server may participate.
    /// </summary>
    public interface ILobby
    {
        GameEngine Engine { get; }
        string MapId { get; set; }
        GameMap Map { get; set; }
        GameType GameType { get; set; }
        GameStats Stats { get; }
        GameStats PreviousGameStats { get; }
        float SecondsInGame { get; }
        bool GameHasStarted { get; set; }
        Yggdrasil.Mechanics.Chrono.DayNightCycle DayNightCycle { get; set; }

        LobbyClient Host { get; set; }
        LobbyClientList Clients { get; }
        LobbyClient LocalClient { get; }
        string LocalClientId { get; }
        bool IsHost { get; }

        void SetIsReady(bool isReady);

        void StartGame();
        void LeaveLobby();
        void Update(float delta);
        void OnGameEnd();

        LobbyClient GetClientById(string id);
        void SendGameState(bool forceState);
        void SendMessage(string message);
        void ChangePlayerTeam(Team newTeam);
        void SelectPreviousTeam();
        void SelectNextTeam();
        LobbyClient[] GetTeamPlayers(Team team);
        /// <summary>
        /// ChatPacket uses this when hosting a team game, sending a relayed message to the ids of
        /// the clients returned here.
        /// </summary>
        LobbyClient[] GetEnemyPlayers(Team team);
        /// <summary>
        /// ChatPacket calls this with the local client's id and the sender's id to decide whether a
        /// host displays a chat message.
        /// </summary>
        bool AreTeamMembers(string playerOneId, string playerTwoId);
        void DealDamage(string attackerId, string targetId, int amount);
        void OnPlayerDeath(string deceasedId, string killerId);
        void AddPlayer(LobbyClient client, bool isLocal);
    }

    /// <summary>
    /// Represents a configurable game setting.
    /// </summary>
    public interface ISetting
    {
        string Key { get; }
        string DisplayName { get; }
        string Description { get; }
        /// <summary>
        /// SettingSelectorControl reports this as its MaximumIndex, with a MinimumIndex of 0, and
        /// calls GetValue with its current index.
        /// </summary>
        int MaxIndex { get; }
        bool IsWinCondition { get; }

        /// <summary>
        /// Gets the SettingValue at the specified index.
        /// </summary>
        SettingValue GetValue(int index);

        /// <summary>
        /// Gets the index of the SettingValue with the given internal value.
        /// </summary>
        int GetValueIndex(object value);

        bool IsPassing(GameEngine gameEngine, string playerId, GameTypeSetting container);
    }
    #endregion
}
