using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace FirstFloor.XamlSpy.Windows.Controls
{
    /// <summary>
    /// A text box that raises <see cref="EnterDown"/> when Enter is pressed in it.
    /// </summary>
    public class ModernTextBox : TextBox
    {
        public event EventHandler EnterDown;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Enter && this.EnterDown != null)
            {
                this.EnterDown(this, EventArgs.Empty);
            }
        }
    }
}
