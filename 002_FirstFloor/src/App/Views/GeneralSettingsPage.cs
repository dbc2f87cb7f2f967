/*
 * Settings page registered for the general settings route, whose data context is the view model
 * supplied by composition.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.Presentation;
using FirstFloor.XamlSpy.Presentation.Mui;
using FirstFloor.XamlSpy.Windows.Controls;
using NLog;

namespace App.Views
{
    [ContentAttribute("/settings/general")]
    public sealed partial class GeneralSettingsPage : ContentBase
    {
        private StringSequenceProvider info;

        public GeneralSettingsPage (  ) {
            InitializeComponent();
        }

        /// <summary>
        /// Set by MEF composition; OnImportsSatisfied then makes it the data context.
        /// </summary>
        [Import]
        private StringSequenceProvider ViewModel {
            get { return info; }
            set { info = value; }
        }

        public override void OnImportsSatisfied()
        {
            this.DataContext = this.ViewModel;
        }
    }
}
