/*
 * Describes a game type as an id, name, description, team support flag and a list of settings that
 * can be looked up by key. Equality and hashing use only Id, so two instances with the same Id
 * count as the same game type.
 */
namespace CydeNo.Core
{
    using System;

    public sealed class GameType
    {
        public string Id { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }
        public GameTypeSetting[] Settings { get; set; }

        public bool SupportsTeams { get; set; }

        public GameTypeSetting GetSettingByKey(string key)
        {
            // Scans the settings in order and returns the first whose Data.Key matches, or null if
            // none does; Settings must not be null.
            foreach (GameTypeSetting setting in this.Settings)
            {
                if (setting.Data.Key == key)
                    return setting;
            }
            return null;
        }

        public override bool Equals(object obj)
        {
            return (obj is GameType) && this.Equals(obj as GameType);
        }

        public bool Equals(GameType other)
        {
            return this.Id == other.Id;
        }

        #region Overrides of Object

        public override int GetHashCode()
        {
            // Hashes only Id, which keeps hash codes consistent with Equals.
            return this.Id.GetHashCode();
        }

        #endregion
    }
}
