/*
 * Keeps per-match counters keyed by player id: kills for each killer and victim pair, running kill
 * totals, deaths, suicides and named per-player scores. Each Get method stores a zero entry when
 * the id is missing, so reading a counter also grows the dictionaries. Those zero entries are
 * later written by Serialize and copied by Clone. AddKill updates both the pair count and the
 * killer's total, and it sends a self-kill to AddSuicide; deaths are counted only through
 * AddDeath. Serialize and Deserialize share one fixed section order, and Clone copies every
 * dictionary, including the nested score maps.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CydeNo.Core {
  public sealed class GameStats : ICloneable {
    /// <summary>
    /// Keyed by (killer, victim). Tuple compares by its items, so a newly created key still finds
    /// the existing entry.
    /// </summary>
    private Dictionary<Tuple<string, string>, int> kills = new Dictionary<Tuple<string, string>, int>();
    private Dictionary<string, int> totalKills = new Dictionary<string, int>();
    private Dictionary<string, int> deaths = new Dictionary<string, int>();

    // tracks suicides
    private Dictionary<string, int> suicides = new Dictionary<string, int>();

    // used for game-specific scores
    private Dictionary<string, Dictionary<string, int>> scores = new Dictionary<string, Dictionary<string, int>>();

    public GameStats() {}

    object ICloneable.Clone() { return this.Clone(); }

    /// <summary>
    /// Adds amount to the raw total, with no suicides subtracted, and stores it. For example, a
    /// stored total of 4 with amount 1 stores and returns 5.
    /// </summary>
    private int ModifyTotalKills(string playerId, int amount) {
      int current = this.GetTotalKillCount(playerId, false) + amount;
      this.totalKills[playerId] = current;
      return current;
    }

    /// <summary>
    /// With suicidesAreNegative, the suicide count is subtracted from the result without changing
    /// the stored total. For example, 5 kills and 2 suicides give 3, and the result can go below
    /// zero.
    /// </summary>
    public int GetTotalKillCount(string playerId, bool suicidesAreNegative) {
      int total;
      if (!this.totalKills.TryGetValue(playerId, out total)) {
        this.totalKills.Add(playerId, 0);
        total = 0;
      }
      if (suicidesAreNegative) {
        int suicideCount;
        if (!this.suicides.TryGetValue(playerId, out suicideCount)) {
          this.suicides.Add(playerId, 0);
          suicideCount = 0;
        }
        total -= suicideCount;
      }
      return total;
    }

    /// <summary>
    /// Returns (kills of this victim by this killer, the killer's new raw total). The victim's
    /// death is not recorded here.
    /// </summary>
    public Tuple<int, int> AddKill(string killerId, string deceasedId) {
      if (killerId == deceasedId) {
        // A self-kill never touches the pair or total maps. The returned tuple then holds the
        // suicide count and the suicide-adjusted total instead.
        return this.AddSuicide(killerId);
      }

      Tuple<string, string> key = Tuple.Create(killerId, deceasedId);
      int current = this.GetKillCount(killerId, deceasedId) + 1;
      this.kills[key] = current;

      return Tuple.Create(
        current, this.ModifyTotalKills(killerId, 1)
      );
    }

    /// <summary>
    /// A query where both ids are the same is answered from the suicide map, which matches how
    /// AddKill stores self-kills.
    /// </summary>
    public int GetKillCount(string killerId, string targetId) {
      if (killerId == targetId) {
        return this.GetSuicideCount(killerId);
      }
      Tuple<string, string> key = Tuple.Create(killerId, targetId);
      int count;
      if (!this.kills.TryGetValue(key, out count)) {
        this.kills.Add(key, 0);
        return 0;
      }
      return count;
    }

    public int AddDeath(string deceasedId) {
      int current = this.GetDeathCount(deceasedId) + 1;
      this.deaths[deceasedId] = current;
      return current;
    }

    public int GetDeathCount(string deceasedId) {
      int count;
      if (!this.deaths.TryGetValue(deceasedId, out count)) {
        this.deaths.Add(deceasedId, 0);
        return 0;
      }
      return count;
    }

    /// <summary>
    /// Returns (new suicide count, total minus suicides). For example, 3 kills and one earlier
    /// suicide return (2, 1).
    /// </summary>
    public Tuple<int, int> AddSuicide(string idiotId) {
      int current = this.GetSuicideCount(idiotId) + 1;
      this.suicides[idiotId] = current;
      return Tuple.Create(
        current, this.GetTotalKillCount(idiotId, true)
      );
    }

    public int GetSuicideCount(string idiotId) {
      int count;
      if (!this.suicides.TryGetValue(idiotId, out count)) {
        this.suicides.Add(idiotId, 0);
        return 0;
      }
      return count;
    }

    /// <summary>
    /// A missing player or key starts from zero, so the first call returns amount itself; a
    /// negative amount subtracts.
    /// </summary>
    public int ModifyScore(string playerId, string scoreKey, int amount) {
      Dictionary<string, int> scores;
      if (!this.scores.TryGetValue(playerId, out scores)) {
        scores = new Dictionary<string, int>();
        this.scores.Add(playerId, scores);
      }
      int score;
      if (!scores.TryGetValue(scoreKey, out score)) {
        score = 0;
      }
      // Assigns the sum to both score and the map in one expression, so the returned value is the
      // one stored.
      scores[scoreKey] = score += amount;
      return score;
    }

    /// <summary>
    /// Unlike ModifyScore, reading an unknown key stores a zero entry for both the player and the
    /// key.
    /// </summary>
    public int GetScore(string playerId, string scoreKey) {
      Dictionary<string, int> scores;
      if (!this.scores.TryGetValue(playerId, out scores)) {
        scores = new Dictionary<string, int>();
        this.scores.Add(playerId, scores);
      }
      int score;
      if (!scores.TryGetValue(scoreKey, out score)) {
        scores.Add(scoreKey, 0);
        return 0;
      }
      return score;
    }

    /// <summary>
    /// Overwrites any existing value. Deserialize uses this to rebuild the nested maps.
    /// </summary>
    public void SetScore(string playerId, string scoreKey, int value) {
      Dictionary<string, int> scores;
      if (!this.scores.TryGetValue(playerId, out scores)) {
        scores = new Dictionary<string, int>();
        this.scores.Add(playerId, scores);
      }
      scores[scoreKey] = value;
    }

    /// <summary>
    /// Sums each member's total using the same suicide rule. An empty array gives 0.
    /// </summary>
    public int GetTeamKillCount(string[] teamMembers, bool suicidesAreNegative) {
      int count = 0;
      foreach (string member in teamMembers) {
        count += this.GetTotalKillCount(member, suicidesAreNegative);
      }
      return count;
    }

    /// <summary>
    /// Each section is a count followed by its entries, in the order kills, totals, deaths,
    /// suicides, scores. Deserialize reads the same order, so the two methods must change together.
    /// </summary>
    public void Serialize(BinaryWriter writer) {
      writer.Write(this.kills.Count);
      foreach (KeyValuePair<Tuple<string, string>, int> kvp in this.kills) {
        writer.Write(kvp.Key.Item1);
        writer.Write(kvp.Key.Item2);
        writer.Write(kvp.Value);
      }

      writer.Write(this.totalKills.Count);
      foreach (KeyValuePair<string, int> kvp in this.totalKills) {
        writer.Write(kvp.Key);
        writer.Write(kvp.Value);
      }

      writer.Write(this.deaths.Count);
      foreach (KeyValuePair<string, int> kvp in this.deaths) {
        writer.Write(kvp.Key);
        writer.Write(kvp.Value);
      }

      writer.Write(this.suicides.Count);
      foreach (KeyValuePair<string, int> kvp in this.suicides) {
        writer.Write(kvp.Key);
        writer.Write(kvp.Value);
      }

      writer.Write(this.scores.Count);
      // Scores are nested: player id, number of keys, then the key and value pairs.
      foreach (KeyValuePair<string, Dictionary<string, int>> kvp in this.scores) {
        writer.Write(kvp.Key);
        writer.Write(kvp.Value.Count);
        foreach (KeyValuePair<string, int> kvp1 in kvp.Value) {
          writer.Write(kvp1.Key);
          writer.Write(kvp1.Value);
        }
      }
    }

    /// <summary>
    /// Entries are merged into the existing maps. Matching keys are overwritten, and keys absent
    /// from the stream keep their current values.
    /// </summary>
    public void Deserialize(BinaryReader reader) {
      int count = reader.ReadInt32();
      for (int i = 0; i < count; i++) {
        string killerId = reader.ReadString();
        string deceasedId = reader.ReadString();
        int value = reader.ReadInt32();
        this.kills[Tuple.Create(killerId, deceasedId)] = value;
      }

      count = reader.ReadInt32();
      for (int i = 0; i < count; i++) {
        string key = reader.ReadString();
        int value = reader.ReadInt32();
        this.totalKills[key] = value;
      }

      count = reader.ReadInt32();
      for (int i = 0; i < count; i++) {
        string key = reader.ReadString();
        int value = reader.ReadInt32();
        this.deaths[key] = value;
      }

      count = reader.ReadInt32();
      for (int i = 0; i < count; i++) {
        string key = reader.ReadString();
        int value = reader.ReadInt32();
        this.suicides[key] = value;
      }

      count = reader.ReadInt32();
      for (int i = 0; i < count; i++) {
        string playerKey = reader.ReadString();
        int scoreCount = reader.ReadInt32();
        for (int j = 0; j < scoreCount; j++) {
          string key = reader.ReadString();
          int value = reader.ReadInt32();
          this.SetScore(playerKey, key, value);
        }
      }
    }

    /// <summary>
    /// The nested score dictionaries are rebuilt rather than shared, so changing scores on the copy
    /// leaves this instance unchanged. Tuple keys are immutable and can be reused.
    /// </summary>
    public GameStats Clone() {
      var result = new GameStats();

      foreach (var kvp in this.kills) {
        result.kills[kvp.Key] = kvp.Value;
      }

      foreach (var kvp in this.totalKills) {
        result.totalKills[kvp.Key] = kvp.Value;
      }

      foreach (var kvp in this.deaths) {
        result.deaths[kvp.Key] = kvp.Value;
      }

      foreach (var kvp in this.suicides) {
        result.suicides[kvp.Key] = kvp.Value;
      }

      foreach (var kvp in this.scores) {
        var score = new Dictionary<string, int>();
        foreach (var kvp1 in kvp.Value) {
          score[kvp1.Key] = kvp1.Value;
        }
        result.scores[kvp.Key] = score;
      }

      return result;
    }
  }
}
