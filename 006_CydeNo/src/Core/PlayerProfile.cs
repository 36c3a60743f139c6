/*
 * Stores a player's name, default skin and characters, and saves or loads them as a binary file.
 * WriteToFile writes the name, the skin, the character count and then each character through
 * ProfileCharacter's writer. ReadFromFile reads the same fields back in that order, so the two
 * must change together. Default builds a fresh profile with one starter character each time it is
 * read.
 */
using System.IO;

namespace CydeNo.Core
{
    public sealed class PlayerProfile
    {
        public string Name { get; set; }
        public string DefaultSkin { get; set; }
        public ProfileCharacter[] Characters { get; set; }

        /// <summary>
        /// Each read returns a new object, so changing it does not alter later defaults.
        /// </summary>
        public static PlayerProfile Default
        {
            get
            {
                return new PlayerProfile()
                {
                    Name = "Player",
                    DefaultSkin = "default-skin",
                    Characters = new ProfileCharacter[]
                    {
                        new ProfileCharacter()
                        {
                            Name = "Character",
                            Gold = 0,
                            BaseStats = new StatSet()
                            {
                                Strength = 17,
                                Intelligence = 10,
                                Dexterity = 17,
                                Endurance = 10
                            },
                            ExperienceLevel = 1,
                            ExperiencePoints = 0
                        }
                    }
                };
            }
        }

        /// <summary>
        /// A profile built here has no characters while Default has one, so code that indexes
        /// Characters[0] needs at least one.
        /// </summary>
        public PlayerProfile()
        {
            Name = string.Empty;
            DefaultSkin = "default-skin";
            Characters = new ProfileCharacter[] { };
        }

        public void WriteToFile(string filePath)
        {
            // FileMode.Create replaces any existing file, and BinaryWriter writes strings with a
            // length prefix.
            using (FileStream stream = new FileStream(filePath, FileMode.Create))
            {
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write(Name);
                writer.Write(DefaultSkin);
                writer.Write(Characters.Length);
                for (int i = 0; i < Characters.Length; i++)
                    Characters[i].WriteToFile(writer);
                // Flushes the writer before the using block disposes the stream.
                writer.Flush();
            }
        }

        public static PlayerProfile ReadFromFile(string filePath)
        {
            try
            {
                PlayerProfile profile = new PlayerProfile();
                using (FileStream stream = new FileStream(filePath, FileMode.Open))
                {
                    BinaryReader reader = new BinaryReader(stream);
                    profile.Name = reader.ReadString();
                    profile.DefaultSkin = reader.ReadString();
                    // The stored count sizes the array, so reading a file whose count exceeds its
                    // data runs past the end and throws.
                    profile.Characters = new ProfileCharacter[reader.ReadInt32()];
                    for (int i = 0; i < profile.Characters.Length; i++)
                    {
                        profile.Characters[i] = ProfileCharacter.ReadFromFile(reader);
                    }
                }
                return profile;
            }
            catch (FileNotFoundException)
            {
                // A missing file yields null; other I/O errors, including a missing directory,
                // reach the caller.
                return null;
            }
        }
    }
}
