/*
 * User control with no code-behind logic beyond loading its markup.
 */
using System.Windows.Controls;

namespace App.Views
{
    public sealed partial class PlaceholderView : UserControl
    {
        public PlaceholderView (  ) {
            InitializeComponent();
        }
    }
}
