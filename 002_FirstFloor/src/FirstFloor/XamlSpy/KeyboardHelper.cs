using System.Windows.Input;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Provides helper methods for the keyboard state.
    /// </summary>
    internal class KeyboardHelper
    {
        /// <summary>
        /// Returns whether both the Ctrl and Shift keys are pressed.
        /// </summary>
        public static bool IsCtrlShiftPressed()
        {
            // Also true when Alt or other modifiers are held as well; only Control and Shift are
            // tested.
            return (Keyboard.Modifiers & ModifierKeys.Control) != 0 && (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
        }
    }
}
