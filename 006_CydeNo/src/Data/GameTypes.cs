/*
 * Builds the fixed set of game modes, each with an id, display text, a team-support flag and a
 * list of adjustable settings with a starting CurrentIndex. Each property constructs a fresh
 * GameType on every read, so a caller can change one mode's settings without affecting later
 * reads. GetById maps a case-insensitive id string onto these same properties and rejects any
 * other id.
 */
using CydeNo.Core;
using System;

namespace CydeNo.Data
{
    /// <summary>
    /// Holds no state; every member is static and returns new objects.
    /// </summary>
    public static class GameTypes
    {
        /// <summary>
        /// No teams. Its settings are a kill count, a time limit and the respawn delay.
        /// </summary>
        public static GameType Deathmatch
        {
            get
            {
                // A new object is built per get, so two reads of the same mode are different
                // instances.
                return new GameType()
                {
                    Id = "dm",
                    Name = "Deathmatch",
                    Description = "Kill everything that moves.",
                    SupportsTeams = false,
                    Settings = new GameTypeSetting[]
                    {
                        new GameTypeSetting()
                        {
                            // The kill count and time limit definitions come from their own
                            // classes; only the starting index is chosen here.
                            Data = new KillCountSetting(),
                            CurrentIndex = 5,
                        },
                        new GameTypeSetting()
                        {
                            Data = new TimeLimitSetting(),
                            CurrentIndex = 5,
                        },
                        new GameTypeSetting()
                        {
                            Data = new ExponentialSetting("respawn",
                                "Respawn Rate",
                                "The number of seconds before you respawn.",
                                1, 180, false),
                            CurrentIndex = 9,
                        },
                    }
                };
            }
        }

        /// <summary>
        /// Same layout as Deathmatch, except that the kill count is the team variant and a
        /// friendly-fire toggle is added.
        /// </summary>
        public static GameType TeamDeathmatch
        {
            get
            {
                return new GameType()
                {
                    Id = "tdm",
                    Name = "Team Deathmatch",
                    Description = "Kill everything that moves...that's not on your team.",
                    SupportsTeams = true,
                    Settings = new GameTypeSetting[]
                    {
                        new GameTypeSetting()
                        {
                            // TeamKillCountSetting takes the place of the per-player
                            // KillCountSetting used by Deathmatch.
                            Data = new TeamKillCountSetting(),
                            CurrentIndex = 5,
                        },
                        new GameTypeSetting()
                        {
                            Data = new TimeLimitSetting(),
                            CurrentIndex = 5,
                        },
                        new GameTypeSetting()
                        {
                            Data = new BooleanSetting("friendlyfire",
                                "Friendly Fire",
                                "Can you deal damage to your team members.",
                                "Yes",
                                "No"),
                            CurrentIndex = 1,
                        },
                        new GameTypeSetting()
                        {
                            Data = new ExponentialSetting("respawn",
                                "Respawn Rate",
                                "The number of seconds before you respawn.",
                                1, 180, false),
                            CurrentIndex = 9,
                        },
                    }
                };
            }
        }

        /// <summary>
        /// A lives-based mode without teams. LivesSetting receives false here and true in the team
        /// version.
        /// </summary>
        public static GameType LastManStanding
        {
            get
            {
                return new GameType()
                {
                    Id = "lms",
                    Name = "Last Man Standing",
                    Description = "Kill everything that moves and try not to die.",
                    SupportsTeams = false,
                    Settings = new GameTypeSetting[]
                    {
                        new GameTypeSetting()
                        {
                            // The starting index here is 1, and it is the same in the team
                            // version.
                            Data = new LivesSetting(false),
                            CurrentIndex = 1,
                        },
                        new GameTypeSetting()
                        {
                            Data = new ExponentialSetting("respawn",
                                "Respawn Rate",
                                "The number of seconds before you respawn.",
                                1, 180, false),
                            CurrentIndex = 9,
                        },
                    }
                };
            }
        }

        /// <summary>
        /// The team version of LastManStanding. It adds a must-kill-team choice built as a plain
        /// Setting with explicit true and false values.
        /// </summary>
        public static GameType TeamLastManStanding
        {
            get
            {
                return new GameType()
                {
                    Id = "tlms",
                    Name = "Team Last Man Standing",
                    Description = "Kill everything that moves, except team mates and try not to die. Then, kill your team mates.",
                    SupportsTeams = true,
                    Settings = new GameTypeSetting[]
                    {
                        new GameTypeSetting()
                        {
                            // The lives definition differs from the solo mode only in the true
                            // passed to its constructor.
                            Data = new LivesSetting(true),
                            CurrentIndex = 1,
                        },
                        new GameTypeSetting()
                        {
                            Data = new ExponentialSetting("respawn",
                                "Respawn Rate",
                                "The number of seconds before you respawn.",
                                1, 180, false),
                            CurrentIndex = 9,
                        },
                        new GameTypeSetting()
                        {
                            Data = new Setting("must-kill-team",
                                "Must Kill Team",
                                "Whether or not you must kill your team to win.", new SettingValue[] {
                                new SettingValue(true, "Yes"),
                                new SettingValue(false, "No") }
                             ),
                            CurrentIndex = 0,
                        },
                    }
                };
            }
        }

        /// <summary>
        /// Supports teams but has no kill, time or lives setting. Respawn starts at index 5 rather
        /// than the 9 used by the other modes, and an invincibility toggle is added.
        /// </summary>
        public static GameType WarmUp
        {
            get
            {
                return new GameType()
                {
                    Id = "warmup",
                    Name = "Warm Up",
                    Description = "Warm up while you wait or look around a new map.",
                    SupportsTeams = true,
                    Settings = new GameTypeSetting[]
                    {
                        new GameTypeSetting()
                        {
                            // Every mode repeats this respawn definition with the same id and
                            // bounds, so changing its range means editing each copy.
                            Data = new ExponentialSetting("respawn",
                                "Respawn Rate",
                                "The number of seconds before you respawn.",
                                1, 180, false),
                            CurrentIndex = 5,
                        },
                        new GameTypeSetting()
                        {
                            Data = new Setting("invincible",
                                "Invincibility",
                                "Whether or not players can take damage.",
                                new SettingValue[] {
                                new SettingValue(true, "Yes"),
                                new SettingValue(false, "No") }
                            ),
                            CurrentIndex = 1,
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Lowercases the id before matching, so "TDM" and "tdm" both resolve. A null id throws on
        /// ToLower before the switch is reached.
        /// </summary>
        public static GameType GetById(string id)
        {
            switch (id.ToLower())
            {
                // Each case string must equal the Id set in the matching property, or a mode's own
                // id would not resolve back to it.
                case "dm": return Deathmatch;
                case "tdm": return TeamDeathmatch;
                case "lms": return LastManStanding;
                case "tlms": return TeamLastManStanding;
                case "warmup": return WarmUp;
                // Any other id, including an empty string, raises ArgumentException with the id in
                // the message.
                default: throw new ArgumentException(String.Format("The supplied id ({0}) is not a valid game type id.",
                    id
                    ));
            }
        }
    }
}
