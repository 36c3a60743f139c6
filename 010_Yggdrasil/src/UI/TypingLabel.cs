namespace Yggdrasil.UI
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using SolnoLix.Core.Utilities;
  using Lust;
  using Microsoft.Xna.Framework;

  /// <summary>
  /// Represents a label that uses a typewriter effect to type the specified text.
  /// </summary>
  public sealed class TypingLabel : Label
  {
    /// <summary>
    /// The index of the currently visible character in the Text string.
    /// </summary>
    private int currentIndex = 0;

    /// <summary>
    /// The timer that keeps track of when a character in Text should be displayed.
    /// </summary>
    private DelayTimer typingTimer = new DelayTimer(1f / 16f /* 16 chars per second, default */);

    /// <summary>
    /// The timer that keeps track of how long a pause in the typing should be.
    /// </summary>
    private DelayTimer pauseTimer = null;

    /// <summary>
    /// A value indicating whether the typing process is complete and the Text is fully visible.
    /// </summary>
    private bool hasFinished = false;

    /// <summary>
    /// Initializes a new instance of the TypingLabel class.
    /// </summary>
    public TypingLabel()
      : base()
    {
      // Keys are character indices into Text. Values are the pause length passed to DelayTimer.
      Pauses = new Dictionary<int, float>();
    }

    /// <summary>
    /// Gets or sets the amoutn of time to wait between typing characters.
    /// </summary>
    public float DelayBetweenCharacters
    {
      get
      {
        return typingTimer.Delay;
      }
      set
      {
        typingTimer.Delay = value;
      }
    }

    /// <summary>
    /// Gets a dictionary of character indices and pauses to take while typing (currently in seconds).
    /// </summary>
    public Dictionary<int, float> Pauses { get; private set; }

    /// <summary>
    /// Gets or sets the callback that will be fired when the label finishes typing.
    /// </summary>
    public Action<Control> TypingFinished { get; set; }

    /// <summary>
    /// Gets or sets the callback that will be fired every time the label types a character.
    /// </summary>
    public Action<Control, int> CharacterTyped { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the label has finished typing.
    /// </summary>
    public bool HasFinished
    {
      get
      {
        return hasFinished;
      }
      set
      {
        // Setting true reveals the whole text and fires TypingFinished. Setting false restarts
        // typing from index 0. Assigning the current value does nothing, so the callback never
        // fires twice in a row.
        if (hasFinished != value)
        {
          hasFinished         = value;
          currentIndex        = value ? Text.Length : 0;
          // Cleared because the visible part of the text has just changed.
          TextBatch           = null;
          if (value && TypingFinished != null)
            TypingFinished(this);
        }
      }
    }

    /// <summary>
    /// Updates the timer and character index.
    /// </summary>
    /// <param name="delta">The amount of time that has passed since the last update call.</param>
    public override void Update(float delta)
    {
      if (HasFinished)
        return;

      // A pause at the current index is checked before normal typing. The frame that starts a
      // pause types nothing.
      if (Pauses.ContainsKey(currentIndex) && pauseTimer == null)
        pauseTimer = new DelayTimer(Pauses[currentIndex]);
      else if (pauseTimer != null)
      {
        if (pauseTimer.Update(delta))
        {
          pauseTimer   = null;
          // Ending a pause advances one character itself. It does not call CharacterTyped and does
          // not check for completion.
          currentIndex = Math.Min(currentIndex + 1, Text.Length);
        }

        // The typing timer is held at zero during a pause, so the next character waits a full
        // delay after the pause ends.
        typingTimer.TimeElapsed = 0;
      }
      else if (typingTimer.Update(delta))
      {
        // Clamped so an empty Text ends at index 0: Min(0 + 1, 0) = 0. That empty Text then
        // finishes on the first tick.
        currentIndex = Math.Min(currentIndex + 1, Text.Length);

        if (CharacterTyped != null)
          CharacterTyped(this, currentIndex);

        if (!(currentIndex < Text.Length))
          HasFinished = true;
      }

      base.Update(delta);
    }

    /// <summary>
    /// Overrides the OnDrawText method to only draw the first currentIndex characters.
    /// </summary>
    /// <param name="renderer">The renderer with which any drawing operations will be performed.</param>
    /// <param name="overrideText">The text to actually draw, if any.</param>
    protected override void OnDrawText(Renderer renderer, string overrideText = null)
    {
      // overrideText must be at least currentIndex characters long, otherwise Substring throws.
      // Once finished, the text is passed through uncut.
      if (currentIndex <= Text.Length && !HasFinished)
      {
        if (overrideText != null)
          overrideText = overrideText.Substring(0, currentIndex);
        else
          overrideText = Text.Substring(0, currentIndex);
      }

      base.OnDrawText(renderer, overrideText);
    }
  }
}
