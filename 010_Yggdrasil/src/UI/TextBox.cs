using System;
using SolnoLix.Core.Utilities;
using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Wrath;

namespace Yggdrasil.UI {
  /// <summary>
  /// A text box control.
  /// </summary>
  public sealed class TextBox : Control {
    /// <summary>
    /// The caret timer.
    /// </summary>
    private readonly DelayTimer caretTimer = null;

    /// <summary>
    /// The text input.
    /// </summary>
    private readonly TextInput textInput = null;

    /// <summary>
    /// The hint text.
    /// </summary>
    private string hint;

    /// <summary>
    /// The caret blink state.
    /// </summary>
    private bool showCaret = true;

    /// <summary>
    /// The show caret indicator.
    /// </summary>
    private bool caretEnabled;

    /// <summary>
    /// The caret width.
    /// </summary>
    private static int caretWidth = 2;

    /// <summary>
    /// The password character.
    /// </summary>
    private char passwordCharacter;

    /// <summary>
    /// The password string.
    /// </summary>
    private string passwordString = string.Empty;

    /// <summary>
    /// The active indicator.
    /// </summary>
    private bool isActive;

    /// <summary>
    /// The caret timer handler.
    /// </summary>
    private Action<TextBox, bool> onCaretTimer;

    /// <summary>
    /// Initializes a new instance of the <see cref="Yggdrasil.UI.TextBox" /> class.
    /// </summary>
    public TextBox() {
      // The caret toggles each time this 0.25 timer fires.
      this.caretTimer = new DelayTimer(0.25f);
      this.textInput = new TextInput();
    }

    /// <summary>
    /// Gets or sets the text.
    /// </summary>
    /// <value>The text.</value>
    public override string Text {
      get {
        return this.textInput.Text;
      }
      set {
        this.textInput.Text = value;
        // The cached TextBatch is cleared on every text change, here and in OnCharacter.
        this.TextBatch = null;
      }
    }

    /// <summary>
    /// Gets or sets the hint.
    /// </summary>
    /// <value>The hint.</value>
    public string Hint {
      get {
        return this.hint;
      }
      set {
        this.hint = value;
      }
    }

    /// <summary>
    /// Gets or sets the text input mode.
    /// </summary>
    /// <value>The text input mode.</value>
    public TextInputModes TextInputMode {
      get {
        return this.textInput.Mode;
      }
      set {
        this.textInput.Mode = value;
      }
    }

		/// <summary>
		/// Gets or sets the selection start.
		/// </summary>
		/// <value>The selection start.</value>
		public int SelectionStart {
		  get {
		    return this.textInput.SelectionStart;
		  }
		  set {
		    this.textInput.SelectionStart = value;
		  }
		}

		/// <summary>
		/// Gets or sets the selection length.
		/// </summary>
		/// <value>The selection length.</value>
		public int SelectionLength {
		  get {
		    return this.textInput.SelectionLength;
		  }
		  set {
		    this.textInput.SelectionLength = value;
		  }
		}

    /// <summary>
    /// Gets or sets the selected text.
    /// </summary>
    /// <value>The selected text.</value>
    public string SelectedText {
      get {
        return this.textInput.SelectedText;
      }
      set {
        this.textInput.SelectedText = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="Yggdrasil.UI.TextBox" /> show the caret (input indicator).
    /// </summary>
    /// <value><c>true</c> if show caret; otherwise, <c>false</c>.</value>
    public bool ShowCaret {
      get {
        return this.caretEnabled;
      }
      set {
        this.caretEnabled = value;
      }
    }

    /// <summary>
    /// Gets or sets the password character.
    /// </summary>
    /// <value>The password character.</value>
    public char PasswordCharacter {
      get {
        return this.passwordCharacter;
      }
      set {
        // Zero means plain text. Any other character masks each character when drawing only; Text
        // keeps the real value.
        this.passwordCharacter = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="Yggdrasil.UI.TextBox" /> is active.
    /// </summary>
    /// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
    public bool IsActive {
      get {
        return this.isActive;
      }
      set {
        this.isActive = value;
      }
    }

    /// <summary>
    /// Gets the state.
    /// </summary>
    /// <value>The state.</value>
    public override ControlState State {
      // Active takes precedence over Selected (focus), which takes precedence over the base state.
      get {
        if(this.IsActive)
          return ControlState.Active;
        else if(this.HasFocus)
          return ControlState.Selected;
        else
          return base.State;
      }
    }

    /// <summary>
    /// Gets or sets the on caret timer.
    /// </summary>
    /// <value>The on caret timer.</value>
    public Action<TextBox, bool> OnCaretTimer {
      get {
        return this.onCaretTimer;
      }
      set {
        this.onCaretTimer = value;
      }
    }

    /// <summary>
    /// Gets the character index of the text given the specified relative point.
    /// </summary>
    /// <returns>The character index.</returns>
    /// <param name="x">The x position.</param>
    /// <param name="y">The y position.</param>
    private int GetCharIndex(int x, int y) {
      // Hit-tests growing prefixes from the top-left of GlobalBounds. For "ab", a point over 'b'
      // misses "a" and hits "ab", returning 1. Points outside the measured text return
      // Text.Length.
      Rectangle region = this.GlobalBounds;
      Vector2 textSize = this.Font.MeasureString(this.Text);

      if(new Rectangle(region.X, region.Y, (int)textSize.X, (int)textSize.Y).Contains(x, y)) {
        var buff = new System.Text.StringBuilder(this.Text.Length);
        for(int i = 0; i < this.Text.Length; i++) {
          buff.Append(this.Text[i]);
          // Each step measures a longer prefix, so cost grows quadratically with text length.
          Vector2 partialSize = this.Font.MeasureString(buff.ToString());

          if(new Rectangle(region.X, region.Y, (int)partialSize.X, (int)partialSize.Y).Contains(x, y))
            return i;
        }
      }
      return Math.Max(0, this.Text.Length);
    }

    /// <summary>
    /// Gets the caret bounding rectangle.
    /// </summary>
    /// <returns>The caret bounds.</returns>
    /// <param name="textOverride">The text override.</param>
    private Rectangle GetCaretRectangle(string textOverride = null) {
      // Starts from GlobalBounds and insets it by the current style's border.
      Rectangle region = this.GlobalBounds;

      IStyle style;
      if(this.Styles != null && this.Styles.ContainsKey(this.State)) {
        style = this.Styles[this.State];
        if(style != null && style is TextureStyle) {
          var asTexture = style as TextureStyle;

          int edgeWidth = 0;
          int edgeHeight = 0;

          // Edge size is half the texture or region minus its middle pixel. For example, a
          // 9-pixel-wide texture gives 4-pixel edges.
          if(!asTexture.StyleTextureRegion.HasValue) {
            edgeWidth = (asTexture.StyleTexture.Width - 1) / 2;
            edgeHeight = (asTexture.StyleTexture.Height - 1) / 2;
          }
          else {
            edgeWidth = (asTexture.StyleTextureRegion.Value.Width - 1) / 2;
            edgeHeight = (asTexture.StyleTextureRegion.Value.Height - 1) / 2;
          }

          // Grid3 insets horizontally only, and Grid9 insets both axes. Both use one line height.
          // Stretch leaves the region unchanged.
          if(asTexture.StyleDrawingMode == TextureStyleDrawingMode.Grid3)
            region = new Rectangle(
              region.X + edgeWidth,
              region.Y,
              region.Width - (edgeWidth * 2),
              this.Font.CharacterSet.LineHeight);
          else if(asTexture.StyleDrawingMode == TextureStyleDrawingMode.Grid9)
            region = new Rectangle(
              region.X + edgeWidth,
              region.Y + edgeHeight,
              region.Width - (edgeWidth * 2),
              this.Font.CharacterSet.LineHeight);
        }
        else if(style != null && style is FlatStyle) {
          var asFlat = style as FlatStyle;
          // Example: BorderSize 2 on a 100x30 box gives 96x26 at +2,+2.
          region = new Rectangle(
            region.X + asFlat.BorderSize,
            region.Y + asFlat.BorderSize,
            region.Width - (asFlat.BorderSize * 2),
            region.Height - (asFlat.BorderSize * 2));
        }
      }

		  Vector2 textSize = this.Font.MeasureString(textOverride ?? this.Text);
      int caretX = 0;
      // This local shadows the static field, which is reached through TextBox.caretWidth.
      int caretWidth = 0;

	    // A caret at the start gets a width only with no selection. A selection starting at 0
	    // falls through to the measuring step below.
	    if(this.SelectionStart == 0) {
	      caretX = region.Left;
				
				// All text is deselected
	      if(this.SelectionLength == 0) {
	        caretWidth = TextBox.caretWidth;
				}
	    }
	    else if(this.SelectionStart == this.Text.Length) {
				// At the end, the caret is pulled left by its own width so it stays inside the
				// measured text.
				caretX = region.Left + (int)textSize.X - TextBox.caretWidth;
	      caretWidth = TextBox.caretWidth;
			}

	    // SelectionStart + SelectionLength must lie within the shown text, or Substring throws.
	    // Example: "hello" with start 2 and length 2 spans the width of "ll", starting after "he".
	    if(caretWidth == 0) {
		    string shownText = textOverride ?? this.Text;
		    string selectionToStart = shownText.Substring(0, this.SelectionStart);
		    textSize = this.Font.MeasureString(selectionToStart);
		    caretX = region.X + (int)textSize.X;

		    string selection = shownText.Substring(this.SelectionStart, this.SelectionLength);
		    textSize = this.Font.MeasureString(selection);
				caretWidth = Math.Max((int)textSize.X, TextBox.caretWidth);
	    }

	    // Height follows the region, which Grid3 and Grid9 reduce to one line height.
	    return new Rectangle(caretX, region.Y, caretWidth, region.Height);
    }

    /// <see cref="Yggdrasil.UI.Control.OnDrawText" />
    protected override void OnDrawText(Renderer renderer, string overrideText = null) {
      // A caller-supplied override wins. The mask has the same length as Text, so caret and
      // selection offsets still line up.
      overrideText = overrideText ??
      (this.PasswordCharacter != 0 ? new String(this.PasswordCharacter, this.Text.Length) : null);

      // Whitespace-only text counts as empty, so the hint replaces it while the box is unfocused.
      if(string.IsNullOrWhiteSpace(this.Text) && string.IsNullOrWhiteSpace(overrideText)) {
        if(!this.HasFocus) {
          IStyle baseStyle = null;
          // A style must exist for the current state, but only its presence matters; the hint uses
          // its own color.
          if(this.Styles.TryGetValue(this.State, out baseStyle)) {
            // This is half-intensity gray at half opacity.
            var hintColor = Color.FromNonPremultiplied(128, 128, 128, 128);

            FlatStyleRenderer.DrawText(
              renderer,
              this.Font,
              this.Hint,
              this.GlobalBounds,
              new FlatStyle {
                TextColor = hintColor
              },
              this.TextFormatFlags, null);
          }
        }
      }
      else
        base.OnDrawText(renderer, overrideText);

      // A selection stays visible during the blink-off phase of the caret.
      if(this.IsActive && this.ShowCaret && (this.showCaret || this.SelectionLength > 0)) {
        IStyle style = null;
        if(this.Styles.TryGetValue(this.State, out style)) {
          // Example: white text gives a black caret. Alpha 128 for a selection lets the text drawn
          // earlier show through.
          var textColor = Color.FromNonPremultiplied(
            255 - style.TextColor.R,
            255 - style.TextColor.G,
            255 - style.TextColor.B,
            this.SelectionLength > 0 ? 128 : 255);

          Rectangle caretRectangle = this.GetCaretRectangle(overrideText);

          renderer.DrawFilledRectangle(caretRectangle.X, caretRectangle.Y, caretRectangle.Width, caretRectangle.Height, textColor);
        }
      }
    }

    /// <see cref="Yggdrasil.UI.Control.OnMouseButtonDown" />
    protected override void OnMouseButtonDown(MouseEventArgs args) {
      // Pressing outside does not deactivate here; that happens on button up and in OnClick.
      if(this.Contains(args.Position.X, args.Position.Y))
        this.IsActive = this.HasFocus = true;

      base.OnMouseButtonDown(args);
    }

    /// <see cref="Yggdrasil.UI.Control.OnMouseButtonUp" />
    protected override void OnMouseButtonUp(MouseEventArgs args) {
      // The base runs before deactivation here, the reverse of OnMouseButtonDown.
      base.OnMouseButtonUp(args);

      if(!this.Contains(args.Position.X, args.Position.Y))
        this.IsActive = this.HasFocus = false;
    }

    /// <see cref="Yggdrasil.UI.Control.OnClick" />
    protected override void OnClick(MouseButton mouseButton, Point position) {
      // Only the left button changes state. A click outside clears both flags.
      if(mouseButton == MouseButton.Left)
        this.IsActive = this.HasFocus = this.Contains(position.X, position.Y);

      base.OnClick(mouseButton, position);
    }

    /// <see cref="Yggdrasil.UI.Control.OnCharacter" />
    protected override void OnCharacter(KeyboardEventArgs args) {
      // RepeatCount 0 ignores auto-repeat, so a held key inserts once. Input needs both IsActive
      // and HasFocus.
      if(this.IsActive && this.HasFocus && args.RepeatCount == 0) {
        this.textInput.HandleCharacter(args.Character);
        this.TextBatch = null;
      }

      base.OnCharacter(args);
    }

    /// <see cref="Yggdrasil.UI.Control.OnFocusGained" />
    protected override void OnFocusGained() {
      // Focus drives IsActive, so keyboard focus alone enables typing.
      this.IsActive = true;
      base.OnFocusGained();
    }

    /// <see cref="Yggdrasil.UI.Control.OnFocusLost" />
    protected override void OnFocusLost() {
      this.IsActive = false;
      base.OnFocusLost();
    }

    /// <see cref="Yggdrasil.UI.Control.Update" />
    public override void Update(float delta) {
      base.Update(delta);

      if(this.caretTimer.Update(delta)) {
        this.showCaret = !this.showCaret;
        // Resetting to 0 drops any overshoot past the interval. The blink runs even while
        // inactive.
        this.caretTimer.TimeElapsed = 0f;
        if(this.OnCaretTimer != null)
          this.OnCaretTimer(this, this.showCaret);
      }
    }

    /// <summary>
    /// Selects the text.
    /// </summary>
    public void SelectAll() {
      // Null or whitespace-only text selects nothing, so "   " gives a selection length of 0.
      this.SelectText(0, string.IsNullOrWhiteSpace(this.Text) ?
        0 :
        this.Text.Length);
    }

    /// <summary>
    /// Selects the text in the range [<paramref name="index" />, <paramref name="index" /> + <paramref name="length" />).
    /// </summary>
    /// <param name="index">The index to start.</param>
    /// <param name="length">The number of characters to select.</param>
    public void SelectText(int index, int length) {
      // Values are not clamped here. GetCaretRectangle needs them within the text length.
      this.SelectionStart = index;
			this.SelectionLength = length;
    }
  }
}
