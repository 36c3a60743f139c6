/*
 * Defines a win condition that ends the match on team kills. Index 0 means Unlimited, and any
 * other index stands for index times five kills, so index 3 is 15 kills. IsPassing adds up the
 * kills of every member on the player's team and compares the total with the chosen threshold.
 */
using System.Linq;

namespace CydeNo.Core
{
	public sealed class TeamKillCountSetting : ISetting
	{
		#region Properties
		public string Key { get { return "tkills"; } }

		public string DisplayName { get { return "Kill Count"; } }

		public string Description { get { return "The number of kills needed to end the match."; } }

		public int MaxIndex { get { return 40; } }

		public bool IsWinCondition { get { return true; } }
		#endregion

		#region Methods

		public SettingValue GetValue(int index)
		{
			if (index == 0)
				return new SettingValue(0, "Unlimited");

			return new SettingValue(index * 5, (index * 5).ToString());
		}

		/// <summary>
		/// Reverses GetValue by integer division: 15 gives index 3, and 0 gives index 0
		/// (Unlimited). A value that is not a multiple of five, such as 17, rounds down to 3.
		/// </summary>
		public int GetValueIndex(object value)
		{
			return (int)value / 5;
		}

		public bool IsPassing(GameEngine gameEngine, string playerId, GameTypeSetting container)
		{
			// Index 0 is Unlimited, so this condition never passes while it is selected.
			if (container.CurrentIndex == 0)
				return false;

			LobbyClient client = gameEngine.CurrentLobby.GetClientById(playerId);
			LobbyClient[] team = gameEngine.CurrentLobby.GetTeamPlayers(client.Team);

			// The team is looked up from the player's own client, so every member's kills count
			// toward the total, not just this player's.
			int kills = gameEngine.CurrentLobby.Stats.GetTeamKillCount((from teamMember in team
																		select teamMember.Id).ToArray(), true);

			return (kills >= (int)container.CurrentValue);
		}
		#endregion
	}
}
