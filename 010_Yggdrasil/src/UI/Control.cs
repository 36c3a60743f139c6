using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Wrath;

using Lust;

using Yggdrasil.Utilities;

namespace Yggdrasil.UI
{
    /// <summary>
    /// Represents a UI component, usually drawed on the screen and accepting input
    /// from one or more input sources.
    /// </summary>
    public abstract class Control
        : AnimatedObjectBase<Control>,
          IInputListener,
          IKeyboardListener,
          IMouseListener,
          ITouchListener,
          IGamePadListener
    {
        #region Private Field Wrappers

        /// <summary>
        /// Position and size are relative to Parent; GlobalBounds converts them to screen space. z
        /// orders siblings only.
        /// </summary>
        private int x;
        private int y;
        private int z;

        private int width;
        private int height;
        private int leftPadding;
        private int topPadding;
        private int rightPadding;
        private int bottomPadding;

        private TextFormatFlags textFormatFlags;

        private BitmapFont font;

        private ControlState previousState;

        #endregion

        #region IInputListener Members

        /// <summary>
        /// All four listener interfaces share the single IsReceivingInput rule below.
        /// </summary>
        bool IKeyboardListener.IsReceivingInput
        {
            get { return IsReceivingInput; }
        }

        bool IMouseListener.IsReceivingInput
        {
            get { return IsReceivingInput; }
        }

        bool ITouchListener.IsReceivingInput
        {
            get { return IsReceivingInput; }
        }

        bool IGamePadListener.IsReceivingInput
        {
            get { return IsReceivingInput; }
        }

        #endregion

        #region Control Properties

        /// <summary>
        /// Gets or sets the internal container for controls added to this control.
        /// </summary>
        protected List<Control> InternalControls { get; private set; }

        /// <summary>
        /// Gets a value indicating whether or not this control is an input listener.
        /// </summary>
        protected bool IsReceivingInput
        {
            get
            {
                // Hidden, disabled or event-ignoring controls get no input, and neither do their
                // children.
                return IsVisible && IsEnabled && HandleEvents;
            }
        }

        /// <summary>
        /// Indicates whether or not this control has input focus.
        /// </summary>
        protected bool HasFocus
        {
            get
            {
                return hasFocus;
            }
            set
            {
                // Focus events fire only on a real change, so repeated assignments do nothing.
                if (hasFocus != value)
                {
                    hasFocus = value;

                    if (value)
                    {
                        OnFocusGained();
                    }
                    else
                    {
                        OnFocusLost();
                    }
                }
            }
        }
        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets the text batch associated with this control, useful for batching strings together
        /// and applying string effected, etc.
        /// </summary>
        protected StringBatch TextBatch
        {
            get
            {
                // When batching is off this returns null, so OnDrawText always redraws through the
                // style instead of reusing a batch.
                return CanBatchText ? textBatch : null;
            }
            set
            {
                textBatch = value;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of this control. This is useful for event logging, etc.
        /// </summary>
        public string Name { get; set; }

        #region Parenting

        /// <summary>
        /// Gets or sets the parent that hold this control.
        /// </summary>
        public Control Parent
        {
            get
            {
                return parent;
            }
            set
            {
                // Only records the parent and clears the text batch; it does not add this control
                // to the parent's child lists.
                if (parent != value)
                {
                    parent = value;

                    OnParentChanged();
                }
            }
        }

        #endregion

        #region Stylizing

        /// <summary>
        /// Gets the states that this control can be in, as well as the style associated with each state.
        /// </summary>
        public Dictionary<ControlState, IStyle> Styles { get; private set; }

        /// <summary>
        /// Gets or sets the font used by the given control.
        /// </summary>
        public virtual BitmapFont Font
        {
            get
            {
                // A null font is inherited up the parent chain. The getter returns null only when
                // no ancestor sets one.
                if(font == null && Parent != null)
                {
                    return Parent.Font;
                }
                else
                {
                    return font;
                }
            }
            set
            {
                font = value;
            }
        }

        /// <summary>
        /// Gets or sets the text format flags applied to the control's text.
        /// </summary>
        public virtual TextFormatFlags TextFormatFlags
        {
            get
            {
                return textFormatFlags;
            }
            set
            {
                // Equal values are ignored, so the cached text batch survives.
                if (textFormatFlags != value)
                {
                    textFormatFlags = value;
                    OnTextFormatFlagsChanged();
                }
            }
        }

        #endregion

        #region Text

        /// <summary>
        /// Gets or sets the text rendered by the given control.
        /// </summary>
        public virtual string Text
        {
            get
            {
                return text;
            }
            set
            {
                // Unlike the format flags, assigning the same text still raises OnTextChanged.
                text = value;
                OnTextChanged();
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether or not this control can batch text.
        /// </summary>
        public bool CanBatchText
        {
            get
            {
                return canBatchText;
            }
            set
            {
                canBatchText = value;
                // Dropping the batch here stops a stale one being reused if batching is turned
                // back on.
                if (!value)
                {
                    TextBatch = null;
                }
            }
        }

        #endregion

        #region Transformations

        /// <summary>
        /// Gets or sets the location of the given UI component.
        /// </summary>
        public virtual Point Position
        {
            get
            {
                return new Point(X, Y);
            }
            set
            {
                // Both fields are written before a single OnMove, whereas X and Y each raise their
                // own.
                x = value.X;
                y = value.Y;
                OnMove();
            }
        }

        /// <summary>
        /// Gets or sets the x-position of the given UI component.
        /// </summary>
        public virtual int X
        {
            get
            {
                return x;
            }
            set
            {
                x = value;
                OnMove();
            }
        }

        /// <summary>
        /// Gets or sets the y-position of the given UI component.
        /// </summary>
        public virtual int Y
        {
            get
            {
                return y;
            }
            set
            {
                y = value;
                OnMove();
            }
        }

        /// <summary>
        /// Gets or sets the z-position of the given UI component.
        /// </summary>
        public virtual int Z
        {
            get
            {
                return z;
            }
            set
            {
                z = value;
                OnMove();
            }
        }

        /// <summary>
        /// Gets or sets the size of the UI component.
        /// </summary>
        public virtual Point Size
        {
            get
            {
                return new Point(Width, Height);
            }
            set
            {
                width = value.X;
                height = value.Y;
                OnResize();
            }
        }

        /// <summary>
        /// Gets or sets the width of the given UI component.
        /// </summary>
        public virtual int Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
                OnResize();
            }
        }

        /// <summary>
        /// Gets or sets the height of the given UI component.
        /// </summary>
        public virtual int Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
                OnResize();
            }
        }

        /// <summary>
        /// Gets or sets the padding around the text rendered by this control. If there is no style applied, this will have no effect.
        /// </summary>
        public virtual Padding TextPadding
        {
            get
            {
                return new Padding(leftPadding, topPadding, rightPadding, bottomPadding);
            }
            set
            {
                leftPadding = value.Left;
                topPadding = value.Top;
                rightPadding = value.Right;
                bottomPadding = value.Bottom;

                OnPaddingChanged();
            }
        }

        /// <summary>
        /// Gets or sets the padding left of the text rendered by this control. If there is no style applied, this will have no effect.
        /// </summary>
        public virtual int LeftPadding
        {
            get
            {
                return leftPadding;
            }
            set
            {
                leftPadding = value;
                OnPaddingChanged();
            }
        }

        /// <summary>
        /// Gets or sets the padding above the text rendered by this control. If there is no style applied, this will have no effect.
        /// </summary>
        public virtual int TopPadding
        {
            get
            {
                return topPadding;
            }
            set
            {
                topPadding = value;
                OnPaddingChanged();
            }
        }

        /// <summary>
        /// Gets or sets the padding right of the text rendered by this control. If there is no style applied, this will have no effect.
        /// </summary>
        public virtual int RightPadding
        {
            get
            {
                return rightPadding;
            }
            set
            {
                rightPadding = value;
                OnPaddingChanged();
            }
        }

        /// <summary>
        /// Gets or sets the padding below the text rendered by this control. If there is no style applied, this will have no effect.
        /// </summary>
        public virtual int BottomPadding
        {
            get
            {
                return bottomPadding;
            }
            set
            {
                bottomPadding = value;
                OnPaddingChanged();
            }
        }

        /// <summary>
        /// Gets of sets the bounds of the given UI component.
        /// </summary>
        public virtual Rectangle Bounds
        {
            get
            {
                return new Rectangle(X, Y, Width, Height);
            }
            set
            {
                // All four fields are set before either event, so handlers see the complete new
                // bounds.
                x = value.X;
                y = value.Y;
                width = value.Width;
                height = value.Height;

                OnMove();
                OnResize();
            }
        }

        /// <summary>
        /// Gets the bounds of this control in global screen space.
        /// </summary>
        public Rectangle GlobalBounds
        {
            get
            {
                // The screen position is this control's offset plus every ancestor's; width and
                // height are unchanged.
                var loc = PointToGlobal(0, 0);
                return new Rectangle(loc.X, loc.Y, Width, Height);
            }
        }

        #endregion

        #region Misc

        /// <summary>
        /// Gets the current of the give UI element as a <see cref="ControlState"/> flag.
        /// </summary>
        public virtual ControlState State
        {
            get
            {
                // Disabled takes precedence over hover. Focus does not affect the state.
                if(!IsEnabled)
                {
                    return ControlState.Disabled;
                }
                else if(mouseIsIn)
                {
                    return ControlState.Hover;
                }
                else
                {
                    return ControlState.Normal;
                }
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether or not the UI element is enabled.
        /// </summary>
        public virtual bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not the UI element is visible.
        /// </summary>
        public virtual bool IsVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not this control should handle triggered events.
        /// </summary>
        public virtual bool HandleEvents { get; set; }

        /// <summary>
        /// Gets or sets an object that can be attached to this control. This is useful for attaching trigger information, etc.
        /// </summary>
        public virtual object Tag { get; set; }

        /// <summary>
        /// Gets or sets a text effect collection for customizing the way text looks on a control.
        /// </summary>
        public List<IStringEffect> TextEffects { get; private set; }

        #endregion

        #region On Events

        /// <summary>
        /// An event triggered when the control is clicked.
        /// </summary>
        public Action<Control, MouseButton, int, int> Clicked { get; set; }

        /// <summary>
        /// An event triggered when the mouse enters the client area of this control.
        /// </summary>
        public Action<Control, int, int> MouseEntered { get; set; }

        /// <summary>
        /// An event triggered when the mouse exits the client area of this control.
        /// </summary>
        public Action<Control, int, int> MouseExited { get; set; }

        /// <summary>
        /// An event triggered when this control gains input focus.
        /// </summary>
        public Action<Control> FocusGained { get; set; }

        /// <summary>
        /// An event triggered when this control loses input focus.
        /// </summary>
        public Action<Control> FocusLost { get; set; }

        #endregion
        #endregion

        #region Fields

        /// <summary>
        /// Holds the State the cached text batch was drawn for; the batch is reused only while
        /// State still matches it.
        /// </summary>
        private ControlState textBatchState = (ControlState)(-1);
        private StringBatch textBatch = null;
        internal Control parent = null;
        private string text = string.Empty;
        private bool canBatchText = true;
        private bool hasFocus = false;
        private bool containsPointer = false;
        private bool mouseIsIn = false;
        /// <summary>
        /// Holds InternalControls ordered by ascending Z. HandleInput and Update build it, and it
        /// stays null until one of them has run.
        /// </summary>
        private List<Control> sortedControls = null;

        #endregion

        #region Initilaization and Disposal
        /// <summary>
        /// Initializes a new UI component.
        /// </summary>
        public Control()
        {
            x = y = z = 0;
            HandleEvents = true;
            IsEnabled = true;
            IsVisible = true;

            TextEffects = new List<IStringEffect>();
            Styles = new Dictionary<ControlState, IStyle>();
            InternalControls = new List<Control>();

            // This runs inside the base constructor, before any derived constructor body, so
            // fields assigned in those bodies are still unset here. It comes after Styles is
            // created.
            FlatStyle.ApplyStyles(this, UIEnvironment.DefaultTheme);
        }

        #endregion

        #region Input Handling
        /// <summary>
        /// Each interface handler forwards to a protected virtual, so subclasses and the simulators
        /// share one path.
        /// </summary>
        void IKeyboardListener.OnKeyDown(KeyboardEventArgs args)
        {
            OnKeyDown(args);
        }

        void IKeyboardListener.OnKeyUp(KeyboardEventArgs args)
        {
            OnKeyUp(args);
        }

        void IKeyboardListener.OnCharacter(KeyboardEventArgs args)
        {
            OnCharacter(args);
        }


        void IMouseListener.OnMouseButtonDown(MouseEventArgs args)
        {
            OnMouseButtonDown(args);
        }

        void IMouseListener.OnMouseButtonUp(MouseEventArgs args)
        {
            OnMouseButtonUp(args);
        }

        void IMouseListener.OnMouseMove(MouseEventArgs args)
        {
            OnMouseMove(args);
        }

        void IMouseListener.OnMouseScrollWheel(MouseEventArgs args)
        {
            OnMouseScrollWheel(args);
        }


        void ITouchListener.OnPointerDown(PointerEventArgs args)
        {
            OnPointerDown(args);
        }

        void ITouchListener.OnPointerUp(PointerEventArgs args)
        {
            OnPointerUp(args);
        }

        void ITouchListener.OnPointerMove(PointerEventArgs args)
        {
            OnPointerMove(args);
        }


        void IGamePadListener.OnButtonPressed(GamePadEventArgs args)
        {
            OnButtonPressed(args);
        }

        void IGamePadListener.OnButtonReleased(GamePadEventArgs args)
        {
            OnButtonReleased(args);
        }

        void IGamePadListener.OnThumbStickMoved(GamePadEventArgs args)
        {
            OnThumbStickMoved(args);
        }

        void IGamePadListener.OnTriggerMoved(GamePadEventArgs args)
        {
            OnTriggerMoved(args);
        }
        #endregion

        #region Events
        /// <summary>
        /// Occurs when a control gains focus.
        /// </summary>
        protected virtual void OnFocusGained()
        {
            if (FocusGained != null)
            {
                // Handlers run before the parent blurs siblings.
                FocusGained(this);
            }

            if (Parent != null)
            {
                Parent.OnChildFocusGained(this);
            }
        }

        /// <summary>
        /// Occurs when a child control of this control gains focus.
        /// </summary>
        /// <param name="control">The gained control</param>
        protected virtual void OnChildFocusGained(Control control)
        {
            // Only InternalControls are blurred, and the newly focused control itself is skipped.
            foreach (var childControl in InternalControls)
            {
                if (control == childControl) 
                    continue;

                childControl.Blur();
            }
        }

        /// <summary>
        /// Occurs when a control loses focus.
        /// </summary>
        protected virtual void OnFocusLost()
        {
            if (FocusLost != null)
            {
                FocusLost(this);
            }

            if (Parent != null)
            {
                Parent.OnChildFocusLost(this);
            }
        }

        /// <summary>
        /// Occurs when a child control of this control loses focus.
        /// </summary>
        protected virtual void OnChildFocusLost(Control control)
        {

        }

        /// <summary>
        /// Occurs when the size of the control is altered.
        /// </summary>
        protected virtual void OnResize() 
        {
            // Every invalidation hook drops the cached text batch so the next OnDrawText rebuilds
            // it through the style. Overrides must call the base method to keep that.
            TextBatch = null;
        }

        /// <summary>
        /// Occurs when the position of the control is altered.
        /// </summary>
        protected virtual void OnMove() 
        {
            TextBatch = null;
        }

        /// <summary>
        /// Occurs when the parent of the control is changed.
        /// </summary>
        protected virtual void OnParentChanged() 
        {
            TextBatch = null;
        }

        /// <summary>
        /// Occurs when the text rendered by this control is changed.
        /// </summary>
        protected virtual void OnTextChanged() 
        {
            TextBatch = null;
        }

        /// <summary>
        /// Occurs when the font rendering of the control's text is changed.
        /// </summary>
        protected virtual void OnTextFormatFlagsChanged()
        {
            TextBatch = null;
        }

        /// <summary>
        /// Occurs when the text padding is changed.
        /// </summary>
        protected virtual void OnPaddingChanged()
        {
            TextBatch = null;
        }

        /// <summary>
        /// Ocurrs when the state of the control changes.
        /// </summary>
        protected virtual void OnStateChanged()
        {
            TextBatch = null;
        }

        /// <summary>
        /// Occurs when the characters are typed.
        /// </summary>
        protected virtual void OnCharacter(KeyboardEventArgs args)
        {

        }

        /// <summary>
        /// Occurs when a key is pressed.
        /// </summary>
        /// <param name="args">The event arguments sent to this event.</param>
        protected virtual void OnKeyDown(KeyboardEventArgs args)
        {
        }

        /// <summary>
        /// Occurs when a key is released.
        /// </summary>
        /// <param name="args">The event arguments sent to the event.</param>
        protected virtual void OnKeyUp(KeyboardEventArgs args)
        {
        }

        /// <summary>
        /// Occurs when a mouse button is pressed.
        /// </summary>
        /// <param name="args">The event arguments sent to the event.</param>
        protected virtual void OnMouseButtonDown(MouseEventArgs args)
        {
            // Each control decides for itself: a press inside takes focus and a press anywhere
            // else drops it. The position is compared in screen coordinates.
            if (Contains(args.Position))
            {
                HasFocus = true;
            }
            else
            {
                HasFocus = false;
            }
        }

        /// <summary>
        /// Occurs when the mouse moves.
        /// </summary>
        /// <param name="args">The event arguments sent to the event.</param>
        protected virtual void OnMouseMove(MouseEventArgs args)
        {
            var contains = Contains(args.Position);

            // Only transitions raise enter or exit. mouseIsIn drives the Hover state.
            if(!mouseIsIn && contains)
            {
                OnMouseEnter(args);
            }
            else if(mouseIsIn && !contains)
            {
                OnMouseExit(args);
            }
        }

        /// <summary>
        /// Occurs when the mouse enters the client area of this control.
        /// </summary>
        protected virtual void OnMouseEnter(MouseEventArgs args)
        {
            mouseIsIn = true;
            if(MouseEntered != null)
            {
                MouseEntered(this, args.Position.X, args.Position.Y);
            }
        }

        /// <summary>
        /// Occurs when the mouse exits the space of this control.
        /// </summary>
        protected virtual void OnMouseExit(MouseEventArgs args)
        {
            mouseIsIn = false;
            if (MouseExited != null)
            {
                MouseExited(this, args.Position.X, args.Position.Y);
            }
        }

        /// <summary>
        /// Occurs when a mouse button is released.
        /// </summary>
        /// <param name="args">The event arguments sent to the event.</param>
        protected virtual void OnMouseButtonUp(MouseEventArgs args)
        {
            // A click needs focus from an earlier press inside plus a release inside. Pressing,
            // dragging out and releasing gives no click and keeps focus.
            if (HasFocus)
            {
                if (Contains(args.Position))
                {
                    OnClick(args.Button, args.Position);
                }
            }
        }

        /// <summary>
        /// Occurs when the mouse scroll wheel is moved.
        /// </summary>
        /// <param name="args">The event arguments sent to the event.</param>
        protected virtual void OnMouseScrollWheel(MouseEventArgs args)
        {
        }

        /// <summary>
        /// Occurs when a screen is pressed on the device.
        /// </summary>
        /// <param name="args">The event arguments associated with this event.</param>
        protected virtual void OnPointerDown(PointerEventArgs args)
        {
            if (Contains(args.Position))
            {
                HasFocus = true;
            }
            else
            {
                HasFocus = false;
            }
        }

        /// <summary>
        /// Occurs when a pointer moves on the touch display.
        /// </summary>
        /// <param name="args">The event arguments sent to the event.</param>
        protected virtual void OnPointerMove(PointerEventArgs args)
        {
        }

        /// <summary>
        /// Occurs when a pointer is released on the touch display.
        /// </summary>
        /// <param name="args">The event arguments sent to the event.</param>
        protected virtual void OnPointerUp(PointerEventArgs args)
        {
            if (HasFocus)
            {
                if (Contains(args.Position))
                {
                    // The pointer index is passed through as the button value.
                    OnClick((MouseButton)args.PointerIndex, args.Position);
                }
            }
        }

        /// <summary>
        /// Occurs when a button on a gamepad is pressed.
        /// </summary>
        /// <param name="args">The event arguments sent to the event.</param>
        protected virtual void OnButtonPressed(GamePadEventArgs args)
        {

        }

        /// <summary>
        /// Occurs when a button on a gamepad is released.
        /// </summary>
        /// <param name="args">The event arguments sent to the event.</param>
        protected virtual void OnButtonReleased(GamePadEventArgs args)
        {

        }

        /// <summary>
        /// Occurs when a thumbstick is moved on a gamepad.
        /// </summary>
        /// <param name="args">The event arguments sent to the event.</param>
        protected virtual void OnThumbStickMoved(GamePadEventArgs args)
        {

        }

        /// <summary>
        /// Occurs when a trigger on a gamepad is moved.
        /// </summary>
        /// <param name="args">The event arguments sent to the event.</param>
        protected virtual void OnTriggerMoved(GamePadEventArgs args)
        {

        }

        /// <summary>
        /// Occurs when the given control is clicked.
        /// </summary>
        /// <param name="mouseButton">The mouse buttom that was pressed.</param>
        /// <param name="position">The relative position of the pointer or mouse.</param>
        protected virtual void OnClick(MouseButton mouseButton, Point position)
        {
            if (Clicked != null)
            {
                Clicked(this, mouseButton, position.X, position.Y);
            }
        }

        #endregion

        #region Rendering

        /// <summary>
        /// Occurs when the background of this control is being drawn.
        /// </summary>
        /// <param name="renderer">The renderer used to draw this control.</param>
        protected virtual void OnDrawBackground(Renderer renderer)
        {
            IStyle selectedStyle = null;
            // Nothing is drawn for a state that has no style.
            if (Styles.TryGetValue(State, out selectedStyle))
            {
                var bounds = GlobalBounds;

                selectedStyle.DrawBackground(renderer, this);
                selectedStyle.DrawBorder(renderer, this);
            }
        }

        /// <summary>
        /// Occurs when the text of this control is being draw.
        /// </summary>
        protected virtual void OnDrawText(Renderer renderer, string overrideText = null)
        {
            // The cached batch is reused only when it exists, was drawn for the current state, and
            // any override text matches it. Text effects are applied only on reuse, not on the
            // frame a batch is rebuilt.
            if (TextBatch != null
                && textBatchState == State
                && (overrideText == null || (overrideText != null && TextBatch.String == overrideText)))
            {
                foreach (var effect in TextEffects)
                {
                    effect.Apply(TextBatch);
                }
                TextBatch.Draw(renderer);
            }
            else
            {
                IStyle selectedStyle = null;
                if (Styles.TryGetValue(State, out selectedStyle))
                {
                    // The batch the style returns becomes the cache for later frames.
                    TextBatch = selectedStyle.DrawText(renderer, this, overrideText);
                    textBatchState = State;
                }
            }
        }

        #endregion

        /// <summary>
        /// Updates the input for the given control.
        /// </summary>
        public virtual void HandleInput(float delta)
        {
            // Rebuilt on every call so added children and Z changes take effect. Lower Z is
            // handled first.
            sortedControls = new List<Control>(InternalControls);
            sortedControls.Sort(
                 (Control controlA, Control controlB) =>
                 {
                     return controlA.Z.CompareTo(controlB.Z);
                 });

            if (IsReceivingInput)
            {
                // This control's own events are processed before its children get theirs.
                InputManager.Mouse.ProcessEvents(this);
                InputManager.TouchPanel.ProcessEvents(this);
                InputManager.Keyboard.ProcessEvents((IKeyboardListener)this);
                InputManager.PlayerOneGamePad.ProcessEvents(this);

                foreach (var control in sortedControls)
                    control.HandleInput(delta);
            }
        }


        /// <summary>
        /// Updates the control.
        /// </summary>
        /// <param name="delta">The length in seconds of the time-step in the update cycle.</param>
        public override void Update(float delta)
        {
            // OnStateChanged fires on the frame State differs from the previous frame, for example
            // when hover starts.
            if (State != previousState) OnStateChanged();
            previousState = State;

            foreach (var eff in TextEffects)
                eff.Update(delta);

            // Built only when missing, so children added later are picked up only after
            // HandleInput rebuilds the list.
            if (sortedControls == null)
            {
                sortedControls = new List<Control>(InternalControls);
                sortedControls.Sort(
                     (Control controlA, Control controlB) =>
                     {
                         return controlA.Z.CompareTo(controlB.Z);
                     });
            }
            foreach (var control in sortedControls)
                control.Update(delta);

            base.Update(delta);
        }

        /// <summary>
        /// Draws the given control.
        /// </summary>
        /// <param name="renderer">The renderer used to draw the control.</param>
        public virtual void Draw(Renderer renderer)
        {
            // A hidden or zero-size control also skips its children.
            if (!IsVisible || Width == 0 || Height == 0)
            {
                return;
            }

            // Clipped against the immediate parent's bounds and the viewport, not against every
            // ancestor.
            var intersect = Rectangle.Intersect(
                    (Parent == null ? GlobalBounds : Rectangle.Intersect(Parent.GlobalBounds, GlobalBounds)),
                    new Rectangle(0, 0, renderer.GraphicsDevice.Viewport.Width, renderer.GraphicsDevice.Viewport.Height)
                );
            if (intersect.IsEmpty)
            {
                return;
            }

            var savedScissor = renderer.GraphicsDevice.ScissorRectangle;
            renderer.GraphicsDevice.ScissorRectangle = intersect;

            OnDrawBackground(renderer);
            OnDrawText(renderer, null);

            // Restored before the children draw, so they are clipped by their own bounds rather
            // than this one. They are drawn over this control's background and text.
            renderer.GraphicsDevice.ScissorRectangle = savedScissor;

            if (sortedControls != null)
            {
                foreach (var control in sortedControls)
                    control.Draw(renderer);
            }
        }

        /// <summary>
        /// Refreshes the given control after a change is made to the theme.
        /// </summary>
        public virtual void Refresh()
        {
            // Called after theme changes; forces the text to be rebuilt and restarts the text
            // effects.
            TextBatch = null;
            foreach (var eff in TextEffects)
                eff.Reset();
        }

        /// <summary>
        /// Forces the click event to take place.
        /// </summary>
        public void Click()
        {
            // Always uses the left button at (0,0).
            Click(MouseButton.Left, Point.Zero);
        }

        /// <summary>
        /// Forces a <see cref="OnClick"/> event to take place.
        /// </summary>
        /// <param name="button">The mouse button used to click the control.</param>
        /// <param name="position">The position where the mouse click should take place.</param>
        public void Click(MouseButton button, Point position)
        {
            // Skips the focus and containment checks a real click needs.
            OnClick(button, position);
        }
        #region Positioning

        /// <summary>
        /// Converst a point on your local space to the point's representation in the client's space.
        /// </summary>
        /// <param name="x">The x-point to convert.</param>
        /// <param name="y">The y-point to convert.</param>
        /// <returns>The converted point.</returns>
        public virtual Point PointToLocal(int x, int y)
        {
            // For example, with the parent at (10,20) and this control at (5,5), global (30,40)
            // becomes local (15,15).
            Control temp = Parent;
            int localX = 0, localY = 0;
            while (temp != null)
            {
                localX -= temp.X;
                localY -= temp.Y;
                temp = temp.Parent;
            }

            return new Point(x + localX - X, y + localY - Y);
        }

        /// <summary>
        /// Converts a point on your local space to the point's representation in the client's space.
        /// </summary>
        /// <param name="point">The point to convert.</param>
        /// <returns>The converted point.</returns>
        public virtual Point PointToLocal(Point point)
        {
            return PointToLocal(point.X, point.Y);
        }

        /// <summary>
        /// Converts a point from your local space to the global screen space.
        /// </summary>
        /// <param name="x">The x-point to convert.</param>
        /// <param name="y">The y-point to convert.</param>
        /// <returns>The converted point.</returns>
        public virtual Point PointToGlobal(int x, int y)
        {
            // With the same layout, local (0,0) becomes global (15,25).
            Control temp = Parent;
            int globalX = 0, globalY = 0;
            while (temp != null)
            {
                globalX += temp.X;
                globalY += temp.Y;
                temp = temp.Parent;
            }

            return new Point(x + globalX + X, y + globalY + Y);
        }

        /// <summary>
        /// Converts a point from your local space to the global screen space.
        /// </summary>
        /// <param name="point">The point to convert.</param>
        /// <returns>The converted point.</returns>
        public virtual Point PointToGlobal(Point point)
        {
            return PointToGlobal(point.X, point.Y);
        }

        /// <summary>
        /// Determines wheter or not the point is contained within the control's client area.
        /// </summary>
        /// <param name="x">The x-point to evaluate.</param>
        /// <param name="y">The y-point to evaluate.</param>
        /// <returns>True if the x and y points is within the control's client area, false otherwise.</returns>
        public virtual bool Contains(int x, int y)
        {
            // Expects screen coordinates, since the input handlers pass event positions straight
            // in.
            return GlobalBounds.Contains(x, y);
        }

        /// <summary>
        /// Determines wheter or not the point is contained within the control's client area.
        /// </summary>
        /// <param name="point">The point to evaluate.</param>
        /// <returns>True if the point is within the control's client area, false otherwise.</returns>
        public virtual bool Contains(Point point)
        {
            return Contains(point.X, point.Y);
        }

        #endregion

        #region Focus

        /// <summary>
        /// Focuses the given control, setting <see cref="HasFocus"/> to true.
        /// </summary>
        public void Focus()
        {
            if (!HasFocus)
                HasFocus = true;
        }

        /// <summary>
        /// Unfocused the given control, setting <see cref="HasFocus"/> to false.
        /// </summary>
        public void Blur()
        {
            if (HasFocus)
                HasFocus = false;
        }

        #endregion

        #region Anchoring

        /// <summary>
        /// Aligns the control to the left parent's clients' area or to the bounds determined in the parameters.
        /// </summary>
        /// <param name="bounds">The bounds that are used to align the control, or null to align to parent's clients' area.</param>
        public Control LeftAlign(Rectangle? bounds = null)
        {
            // Without bounds, the parent's client area is used in local space with origin (0,0),
            // because X and Y are relative to the parent. With no parent, the coordinate falls
            // back to 0.
            if (!bounds.HasValue)
            {
                if (Parent == null)
                {
                    X = 0;
                    return this;
                }

                bounds = new Rectangle(0, 0, Parent.Width, Parent.Height);
            }
            X = bounds.Value.X;
            return this;
        }

        /// <summary>
        /// Aligns the control to the right parent's clients' area or to the bounds determined in the parameters.
        /// </summary>
        /// <param name="bounds">The bounds that are used to align the control, or null to align to parent's clients' area.</param>
        public Control RightAlign(Rectangle? bounds = null)
        {
            if (!bounds.HasValue)
            {
                if (Parent == null)
                {
                    X = 0;
                    return this;
                }

                bounds = new Rectangle(0, 0, Parent.Width, Parent.Height);
            }
            // The right edge meets the bounds' right edge: bounds 200 wide and Width 50 give X
            // 150.
            X = bounds.Value.Right - Width;
            return this;
        }

        /// <summary>
        /// Aligns the control to the top parent's clients' area or to the bounds determined in the parameters.
        /// </summary>
        /// <param name="bounds">The bounds that are used to align the control, or null to align to parent's clients' area.</param>
        public Control TopAlign(Rectangle? bounds = null)
        {
            if (!bounds.HasValue)
            {
                if (Parent == null)
                {
                    Y = 0;
                    return this;
                }

                bounds = new Rectangle(0, 0, Parent.Width, Parent.Height);
            }
            Y = bounds.Value.Y;
            return this;
        }

        /// <summary>
        /// Aligns the control to the bottom parent's clients' area or to the bounds determined in the parameters.
        /// </summary>
        /// <param name="bounds">The bounds that are used to align the control, or null to align to parent's clients' area.</param>
        public Control BottomAlign(Rectangle? bounds = null)
        {
            if (!bounds.HasValue)
            {
                if (Parent == null)
                {
                    Y = 0;
                    return this;
                }

                bounds = new Rectangle(0, 0, Parent.Width, Parent.Height);
            }
            Y = bounds.Value.Bottom - Height;
            return this;
        }

        /// <summary>
        /// Aligns the control horizontal center to the center of the parent's clients' area or to the bounds determined in the parameters.
        /// </summary>
        /// <param name="bounds">The bounds that are used to align the control, or null to align to parent's clients' area.</param>
        public Control CenterHorizontally(Rectangle? bounds = null)
        {
            if (!bounds.HasValue)
            {
                if (Parent == null)
                {
                    X = 0;
                    return this;
                }

                bounds = new Rectangle(0, 0, Parent.Width, Parent.Height);
            }
            // Integer division drops the half pixel. Bounds width 200 and Width 50 give X 75, and
            // width 201 also gives 75.
            X = bounds.Value.X + ((bounds.Value.Width) - Width) / 2;
            return this;
        }

        /// <summary>
        /// Aligns the control vertical center to the center of the parent's clients' area or to the bounds determined in the parameters.
        /// </summary>
        /// <param name="bounds">The bounds that are used to align the control, or null to align to parent's clients' area.</param>
        public Control CenterVertically(Rectangle? bounds = null)
        {
            if (!bounds.HasValue)
            {
                if (Parent == null)
                {
                    Y = 0;
                    return this;
                }

                bounds = new Rectangle(0, 0, Parent.Width, Parent.Height);
            }
            // Uses the same rounding as CenterHorizontally.
            Y = bounds.Value.Y + ((bounds.Value.Height) - Height) / 2;
            return this;
        }

        /// <summary>
        /// Forces the control to position itself left of another control it doesn't necessarily need to have the same parent as the other control.
        /// </summary>
        public Control PlaceLeftOf(Control control, int padding = 0)
        {
            // Uses the other control's local X, so the result lines up on screen only when both
            // share the same parent offset. The other Place and Align methods follow the same
            // rule.
            X = control.X - Width - padding;
            return this;
        }

        /// <summary>
        /// Forces the control to position itself right of another control it doesn't necessarily need to have the same parent as the other control.
        /// </summary>
        public Control PlaceRightOf(Control control, int padding = 0)
        {
            X = control.X + control.Width + padding;
            return this;
        }

        /// <summary>
        /// Forces the control to position itself below another control it doesn't necessarily need to have the same parent as the other control.
        /// </summary>
        public Control PlaceBelow(Control control, int padding = 0)
        {
            Y = control.Y + control.Height + padding;
            return this;
        }

        /// <summary>
        /// Forces the control to position itself above another control it doesn't necessarily need to have the same parent as the other control.
        /// </summary>
        public Control PlaceAbove(Control control, int padding = 0)
        {
            Y = control.Y - Height - padding;
            return this;
        }

        /// <summary>
        /// Aligns the left side of two controls.
        /// </summary>
        public Control AlignLeftSide(Control control)
        {
            X = control.X;
            return this;
        }
        
        /// <summary>
        /// Aligns the right side of two controls.
        /// </summary>
        public Control AlignRightSide(Control control)
        {
            X = control.X + control.Width - Width;
            return this;
        }
        
        /// <summary>
        /// Aligns the top side of two controls.
        /// </summary>
        public Control AlignTopSide(Control control)
        {
            Y = control.Y;
            return this;
        }
        
        /// <summary>
        /// Aligns the bottom side of two controls.
        /// </summary>
        public Control AlignBottomSide(Control control)
        {
            Y = control.Y + control.Height - Height;
            return this;
        }

        /// <summary>
        /// Resizes the control to span the given controls but never moves it. For example, a
        /// control at (0,0) sized 0x0 with children at (10,10,30,20) and (50,0,20,40) becomes
        /// 70x40.
        /// </summary>
        public static void FitToControls(Control control, IEnumerable<Control> controls)
        {
            var minX = control.X;
            var minY = control.Y;
            var maxX = control.Width;
            var maxY = control.Height;

            foreach (var testControl in controls)
            {
                minX = Math.Min(minX, testControl.X);
                minY = Math.Min(minY, testControl.Y);
                maxX = Math.Max(maxX, testControl.X + testControl.Width);
                maxY = Math.Max(maxY, testControl.Y + testControl.Height);
            }

            control.Size = new Point(maxX - minX, maxY - minY);
        }
        #endregion
        
        #region InputSimulators

        /// <summary>
        /// Simulates keyboard events on a control.
        /// </summary>
        public static class KeyboardSimulator
        {
            /// <summary>
            /// Simulates a key-down event on a control.
            /// </summary>
            /// <param name="control">The control to simulate.</param>
            /// <param name="args">The event arguments for the keyboard event.</param>
            public static void KeyDown(Control control, KeyboardEventArgs args)
            {
                // Simulators call the protected handlers directly, bypassing IsReceivingInput and
                // the InputManager, so they also act on hidden or disabled controls.
                control.OnKeyDown(args);
            }

            /// <summary>
            /// Simulates a key-up event on a control.
            /// </summary>
            /// <param name="control">The control to simulate.</param>
            /// <param name="args">The event arguments for the keyboard event.</param>
            public static void KeyUp(Control control, KeyboardEventArgs args)
            {
                control.OnKeyUp(args);
            }

            /// <summary>
            /// Simulates a key-press event on a control.
            /// </summary>
            /// <param name="control">The control to simulate.</param>
            /// <param name="args">The event arguments for the keyboard event.</param>
            public static void Character(Control control, KeyboardEventArgs args)
            {
                control.OnCharacter(args);
            }
        }

        /// <summary>
        /// Simulates mouse events on a control.
        /// </summary>
        public static class MouseSimulator
        {
            /// <summary>
            /// Simulates a mouse button down event on a control.
            /// </summary>
            /// <param name="control">The control to simulate.</param>
            /// <param name="args">The event arguments for the mouse event.</param>
            public static void ButtonDown(Control control, MouseEventArgs args)
            {
                control.OnMouseButtonDown(args);
            }

            /// <summary>
            /// Simulates a mouse button up event on a control.
            /// </summary>
            /// <param name="control">The control to simulate.</param>
            /// <param name="args">The event arguments for the mouse event.</param>
            public static void ButtonUp(Control control, MouseEventArgs args)
            {
                control.OnMouseButtonUp(args);
            }

            /// <summary>
            /// Simulates a mouse move event on a control.
            /// </summary>
            /// <param name="control">The control to simulate.</param>
            /// <param name="args">The event arguments for the mouse event.</param>
            public static void Move(Control control, MouseEventArgs args)
            {
                control.OnMouseMove(args);
            }

            /// <summary>
            /// Simulates a mouse enter event on a control.
            /// </summary>
            /// <param name="control">The control to simulate.</param>
            /// <param name="args">The event arguments for the mouse event.</param>
            public static void Enter(Control control, MouseEventArgs args)
            {
                control.OnMouseEnter(args);
            }

            /// <summary>
            /// Simulates a mouse exit event on a control.
            /// </summary>
            /// <param name="control">The control to simulate.</param>
            /// <param name="args">The event arguments for the mouse event.</param>
            public static void Exit(Control control, MouseEventArgs args)
            {
                control.OnMouseExit(args);
            }

            /// <summary>
            /// Simulates a mouse scroll wheel event on a control.
            /// </summary>
            /// <param name="control">The control to simulate.</param>
            /// <param name="args">The event arguments for the mouse event.</param>
            public static void ScrollWheel(Control control, MouseEventArgs args)
            {
                control.OnMouseScrollWheel(args);
            }
        }

        /// <summary>
        /// Simulates pointer genereated events on a control.
        /// </summary>
        public static class PointerSimulator
        {
            /// <summary>
            /// Simulates a point device down event on a control.
            /// </summary>
            /// <param name="control">The control to simulate.</param>
            /// <param name="args">The event arguments for the pointer event.</param>
            public static void Down(Control control, PointerEventArgs args)
            {
                control.OnPointerDown(args);
            }

            /// <summary>
            /// Simulates a point device up event on a control.
            /// </summary>
            /// <param name="control">The control to simulate.</param>
            /// <param name="args">The event arguments for the pointer event.</param>
            public static void Up(Control control, PointerEventArgs args)
            {
                control.OnPointerUp(args);
            }

            /// <summary>
            /// Simulates a pointer device move event on a control.
            /// </summary>
            /// <param name="control">The control to simulate.</param>
            /// <param name="args">The event arguments for the pointer event.</param>
            public static void Move(Control control, PointerEventArgs args)
            {
                control.OnPointerMove(args);
            }
        }

        /// <summary>
        /// Simulates gamepad events on a control.
        /// </summary>
        public static class GamePadSimulator
        {
            /// <summary>
            /// Simulates the associated trigger event on a control.
            /// </summary>
            /// <param name="control">The control to simulate.</param>
            /// <param name="args">The event arguments for the gamepad event.</param>
            public static void MoveTrigger(Control control, GamePadEventArgs args)
            {
                control.OnTriggerMoved(args);
            }

            /// <summary>
            /// Simulates the associated thumbstick event on a control.
            /// </summary>
            /// <param name="control">The control to simulate.</param>
            /// <param name="args">The event arguments for the gamepad event.</param>
            public static void MoveThumbStick(Control control, GamePadEventArgs args)
            {
                control.OnThumbStickMoved(args);
            }
        }
        #endregion
    }
}
