namespace Wrath
{
    /// <summary>
    /// Implemented by objects to listen for input from every device: keyboard, mouse, touch and game pad.
    /// </summary>
    public interface IInputListener : IKeyboardListener, IMouseListener, ITouchListener, IGamePadListener
    {
    }
}
