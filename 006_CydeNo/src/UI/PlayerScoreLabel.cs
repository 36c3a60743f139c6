using Microsoft.Xna.Framework;
using CydeNo.Core;
using Yggdrasil.UI;

namespace CydeNo.UI
{
	/// <summary>
	/// A label that shows the player scores.
	/// </summary>
	public sealed class PlayerScoreLabel : Control
	{
		#region Properties

		/// <summary>
		/// Gets or sets the game stats for the game.
		/// </summary>
		public GameStats Stats { get; set; }

		/// <summary>
		/// Gets or sets the ID of the player to get stats for.
		/// </summary>
		public string PlayerId { get; set; }

		/// <summary>
		/// Gets or sets the score label type.
		/// </summary>
		public ScoreLabelType ScoreLabelType { get; set; }

		/// <summary>
		/// Gets or sets the score key to display.
		/// </summary>
		public string ScoreKey { get; set; }

		/// <summary>
		/// Gets or sets the formatted text.
		/// </summary>
		public override string Text
		{
			// The stored text is a format template, and the getter fills {0} with a value queried
			// from Stats on every read. A ScoreLabelType not handled below returns the template
			// unformatted.
			get
			{
				// Switch the type.
				switch (this.ScoreLabelType)
				{
					// Get the total kills.
					case ScoreLabelType.TotalKills:
						return string.Format(base.Text, Stats.GetTotalKillCount(PlayerId, true));

					// Get the player kills.
					case ScoreLabelType.PlayerKills:
						return string.Format(base.Text, Stats.GetKillCount(PlayerId, ScoreKey));

					// Get the total deaths.
					case ScoreLabelType.TotalDeaths:
						return string.Format(base.Text, Stats.GetDeathCount(PlayerId));

					// Get the kill/death ratio.
					case ScoreLabelType.KillDeathRatio:
						// Get the kills and deaths.
						var kills = Stats.GetTotalKillCount(PlayerId, true);
						// With zero deaths the kill count is shown as is, so 5 kills and 0 deaths
						// shows 5. If both counts are integers, the division truncates: 7 kills
						// and 2 deaths shows 3.
						var deaths = Stats.GetDeathCount(PlayerId);

						// If it would divide by 0, then the kills are the answer.
						if (deaths == 0)
							return string.Format(base.Text, kills);

						// Otherwise, return the number of kills divided by deaths.
						return string.Format(base.Text, kills / deaths);

					// Get the suicides.
					case ScoreLabelType.Suicides:
						return string.Format(base.Text, Stats.GetSuicideCount(PlayerId));

					// Get the score.
					case ScoreLabelType.Score:
						// Get the score.
						return string.Format(base.Text, Stats.GetScore(PlayerId, this.ScoreKey));
				}

				// Return the text.
				return base.Text;
			}
			// The setter stores the template, so reading Text back returns the formatted value,
			// not what was set.
			set
			{
				// Set.
				base.Text = value;
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new PlayerScoreLabel instance.
		/// </summary>
		/// <param name="stats">The game stats.</param>
		/// <param name="playerId">The ID of the player to display the stats for.</param>
		public PlayerScoreLabel(GameStats stats, string playerId)
		{
			// Set the stats.
			this.Stats = stats;
			// The template "{0}" shows the value alone. A replacement template needs a {0}
			// placeholder for the value to appear. A higher placeholder such as {1} makes
			// string.Format throw a FormatException whenever the getter runs for a handled
			// ScoreLabelType.
			this.PlayerId = playerId;

			// Set the template text.
			this.Text = "{0}";
		}

		#endregion
	}
}
