using System.IO;

namespace CydeNo.Core
{
  /// <summary>
  /// Holds character data.
  /// </summary>
  public sealed class ProfileCharacter
  {
    /// <summary>
    /// Gets or sets the character's name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the character's base stat set.
    /// </summary>
    public StatSet BaseStats { get; set; }

    /// <summary>
    /// Gets or sets the character's experience level.
    /// </summary>
    public int ExperienceLevel { get; set; }

    /// <summary>
    /// Gets or sets the character's experience points.
    /// </summary>
    public int ExperiencePoints { get; set; }

    /// <summary>
    /// Gets or sets the character's gold.
    /// </summary>
    public int Gold { get; set; }

    /// <summary>
    /// Gets or sets the character's equipment.
    /// </summary>
    public EquipmentSet Equipment { get; set; }

    /// <summary>
    /// Gets or sets the character's known recipes.
    /// </summary>
    public RecipeCollection Recipes { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProfileCharacter" />
    /// class.
    /// </summary>
    public ProfileCharacter()
    {
      // Each part starts as an empty set, so a new character can be written without null checks.
      this.BaseStats = new StatSet();
      this.Equipment = new EquipmentSet();
      this.Recipes = new RecipeCollection();
    }

    /// <summary>
    /// Writes the character to the specified file.
    /// </summary>
    /// <param name="writer">The writer.</param>
    public void WriteToFile(BinaryWriter writer)
    {
      // A null name is written as an empty string, so after a round trip it reads back as "" and
      // not null.
      writer.Write(this.Name ?? string.Empty);
      this.BaseStats.Serialize(writer);
      writer.Write(this.ExperienceLevel);
      writer.Write(this.ExperiencePoints);
      writer.Write(this.Gold);
      this.Equipment.WriteToFile(writer);
      this.Recipes.WriteToFile(writer);
    }

    /// <summary>
    /// Reads the character from the specified file.
    /// </summary>
    /// <param name="reader">The reader.</param>
    /// <returns>The character loaded.</returns>
    public static ProfileCharacter ReadFromFile(BinaryReader reader)
    {
      // Fields must be read in exactly the order WriteToFile writes them: name, stats, level,
      // points, gold, equipment, recipes. Any change to that order must be made in both methods,
      // or later fields read the wrong bytes.
      return new ProfileCharacter
      {
        Name = reader.ReadString(),
        BaseStats = StatSet.Deserialize(reader),
        ExperienceLevel = reader.ReadInt32(),
        ExperiencePoints = reader.ReadInt32(),
        Gold = reader.ReadInt32(),
        Equipment = EquipmentSet.ReadFromFile(reader),
        Recipes = RecipeCollection.ReadFromFile(reader)
      };
    }
  }
}
