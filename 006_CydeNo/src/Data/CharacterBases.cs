/*
 * Defines the three starting character classes as stat presets. Each getter builds a new
 * CharacterBase and StatSet on every access, so changing a returned object does not affect later
 * reads. All three share one avatar texture and differ only in name, description and base stats.
 */
using CydeNo.Core;

namespace CydeNo.Data
{
    public static class CharacterBases
    {
        public static CharacterBase Fighter
        {
            get
            {
                // The four stats set here sum to 15 (7+0+3+5), leaning on Strength.
                return new CharacterBase()
                {
                    Name = "Fighter",
                    AvatarAssetName = "Textures/HeroAvatar1",
                    Description = "High melee damage, low ranged, low magic",
                    BaseStats = new StatSet()
                    {
                        Strength = 7,
                        Intelligence = 0,
                        Dexterity = 3,
                        Endurance = 5,
                    },
                };
            }
        }

        public static CharacterBase Ranger
        {
            get
            {
                // The four stats set here sum to 13 (1+1+7+4), leaning on Dexterity.
                return new CharacterBase()
                {
                    Name = "Ranger",
                    AvatarAssetName = "Textures/HeroAvatar1",
                    Description = "High ranged damage, low melee, low magic",
                    BaseStats = new StatSet()
                    {
                        Strength = 1,
                        Intelligence = 1,
                        Dexterity = 7,
                        Endurance = 4,
                    },
                };
            }
        }

        public static CharacterBase Mage
        {
            get
            {
                // The four stats set here sum to 10 (0+8+0+2), with nearly all points in
                // Intelligence.
                return new CharacterBase()
                {
                    Name = "Mage",
                    AvatarAssetName = "Textures/HeroAvatar1",
                    Description = "High magic, low ranged, low melee",
                    BaseStats = new StatSet()
                    {
                        Strength = 0,
                        Intelligence = 8,
                        Dexterity = 0,
                        Endurance = 2,
                    },
                };
            }
        }
    }
}
