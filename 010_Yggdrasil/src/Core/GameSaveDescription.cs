using System;
using SolnoLix.Core.Storage;

namespace Yggdrasil.Core {
  /// <summary>
  /// Contains abstract information about our game save state.
  /// </summary>
  public sealed class GameSaveDescription {
    /// <summary>
    /// Gets or sets the version.
    /// </summary>
    /// <value>The version.</value>
    public FileVersion Version {
      // Every property here is a plain get/set with no checks. String members stay null until they
      // are assigned.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the name of the save.
    /// </summary>
    /// <value>The name of the save.</value>
    public string SaveName {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the location.
    /// </summary>
    /// <value>The location.</value>
    public string Location {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the track time played.
    /// </summary>
    /// <value>The track time played.</value>
    public TimeSpan TimePlayed {
      // This is TimeSpan.Zero until set.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the date and time of save.
    /// </summary>
    /// <value>The date and time of save.</value>
    public DateTime DateTimeSaved {
      // This is DateTime.MinValue until set. No time-zone conversion is applied here.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the file path.
    /// </summary>
    /// <value>The file path.</value>
    public string FilePath {
      // FilePath is stored separately from Location and SaveName. Nothing here keeps them
      // consistent.
      get;
      set;
    }
  }
}
