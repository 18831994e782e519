// Stand-in for the Jypeli game library's controls.
namespace Jypeli.Controls;

public enum Key { W, A, D, E, L, Up, Left, Right, Escape, Back }

public enum ButtonState { Pressed, Down }

public class Keyboard
{
    internal readonly List<(Key Key, ButtonState State, Action Handler)> Listeners = new();

    /// <summary>
    /// Ignores helpText, which Jypeli shows in its controls help.
    /// </summary>
    public void Listen(Key key, ButtonState state, Action handler, string helpText) => Listeners.Add((key, state, handler));
}

public class PhoneBackButton(Keyboard keyboard)
{
    public void Listen(Action handler, string helpText) => keyboard.Listen(Key.Back, ButtonState.Pressed, handler, helpText);
}
