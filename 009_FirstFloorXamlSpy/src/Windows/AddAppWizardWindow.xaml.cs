using System;
using System.Windows;
using FirstFloor.XamlSpy.Presentation;
using FirstFloor.XamlSpy.Presentation.Apps;

namespace FirstFloor.XamlSpy.Windows
{
    /// <summary>
    /// The window of the add-app wizard; a page of the wizard closes it.
    /// </summary>
    public partial class AddAppWizardWindow : Window
    {
        private readonly AddAppWizardViewModelBase wizard;

        public AddAppWizardWindow(AddAppWizardViewModelBase wizard)
        {
            InitializeComponent();
            this.wizard = wizard;
            this.DataContext = wizard;
            wizard.RequestClose += OnRequestClose;
        }

        private void OnRequestClose(object sender, RequestCloseEventArgs e)
        {
            if (e.DialogResult.HasValue)
            {
                this.DialogResult = e.DialogResult;
            }
            else
            {
                Close();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            this.wizard.RequestClose -= OnRequestClose;
            base.OnClosed(e);
        }
    }
}
