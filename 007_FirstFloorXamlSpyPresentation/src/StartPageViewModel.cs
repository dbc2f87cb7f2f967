/*
 * Drives the start page, whose title, description and visibility follow the license state read
 * from LicenseManager. Two commands hide the page or start the desktop application. The
 * constructor computes the state once without forcing visibility. Every later LicenseChanged event
 * recomputes it with the page forced visible and raises IsLicensedHost. Description and IsVisible
 * raise PropertyChanged only when their values change.
 */
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.Presentation.Mui;
using FirstFloor.XamlSpy.Win32;
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using FirstFloor.XamlSpy.Digest;

namespace FirstFloor.XamlSpy.Presentation
{
    [Export]
    public class StartPageViewModel: Displayable
    {
        /// <summary>
        /// Starts true so the page shows before the first license check, which may hide it.
        /// </summary>
        private bool isVisible = true;
        private string description;
        private ICommand hideStartPageCommand;
        private ICommand launchDesktopAppCommand;
        private ComposableLinkNavigator linkNavigator;

        public StartPageViewModel()
        {
            this.HideStartPageCommand = new RelayCommand(OnHideStartPage);
            this.LaunchDesktopAppCommand = new RelayCommand(OnLaunchDesktopApp);
            LicenseNotifier.LicenseChanged += OnLicenseChanged;
            // Passing false lets an expired license hide the page at startup; a later license
            // change always shows it again.
            this.OnLicenseChanged(false);
        }

        private void OnLicenseChanged(object sender, EventArgs e)
        {
            this.OnLicenseChanged(true);
            this.OnPropertyChanged("IsLicensedHost");
        }

        private void OnLicenseChanged(bool forceVisible)
        {
            // Local flag; only the final branch clears it.
            bool isVisible = true;
            if (!LicenseManager.Instance.IsActivated())
            {
                this.DisplayName = Strings.StartPage_TryXamlSpy;
                this.Description = Strings.StartPage_TryXamlSpyDescription;
            }
            else if (LicenseManager.Instance.GetLicenseType() == LicenseType.Trial)
            {
                // A trial that HasValidLicense reports as valid gets the trial description.
                // Otherwise the day count from GetNumDaysLeftInTrial is formatted into the
                // description.
                if (LicenseManager.Instance.HasValidLicense())
                {
                    this.DisplayName = Strings.StartPage_TryXamlSpy;
                    this.Description = Strings.StartPage_TryXamlSpyDescriptionTrial;
                }
                else
                {
                    this.DisplayName = Strings.StartPage_TrialTimeLeft;
                    this.Description = TextFormatter.Format(
                        Strings.StartPage_TrialTimeLeftDescription,
                        TextFormatter.FormatQuantity(LicenseManager.Instance.GetNumDaysLeftInTrial(), "day"));
                }
            }
            else if (LicenseManager.Instance.HasValidLicense())
            {
                this.DisplayName = Strings.StartPage_TryXamlSpy;
                this.Description = Strings.StartPage_TryXamlSpyDescriptionActual;
            }
            else
            {
                // This branch covers a license that is activated, not a trial and not valid. The
                // page hides unless visibility is forced, and the title depends on whether the
                // license type is Basic.
                isVisible = false;
                this.DisplayName = LicenseManager.Instance.GetLicenseType() == LicenseType.Basic
                    ? Strings.StartPage_BasicTimeLeft
                    : Strings.StartPage_ProTimeLeft;
                this.Description = Strings.StartPage_ExpiredDescription;
            }

            // forceVisible matters only after the last branch; every other branch leaves isVisible
            // true.
            this.IsVisible = isVisible || forceVisible;
        }

        public ICommand HideStartPageCommand
        {
            get { return this.hideStartPageCommand; }
            private set { this.hideStartPageCommand = value; }
        }

        [Command("cmd://launchdesktopapp")]
        public ICommand LaunchDesktopAppCommand
        {
            get { return this.launchDesktopAppCommand; }
            private set { this.launchDesktopAppCommand = value; }
        }

        [Import]
        public ComposableLinkNavigator LinkNavigator
        {
            get { return this.linkNavigator; }
            private set { this.linkNavigator = value; }
        }

        public bool IsLicensedHost
        {
            get
            {
                // Read from LicenseManager on every get, so OnLicenseChanged raises its
                // PropertyChanged to make bindings read it again.
                return LicenseManager.Instance.IsActivated();
            }
        }

        public string Description
        {
            get { return this.description; }
            private set
            {
                if (this.description != value)
                {
                    this.description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public string DisplayVersion
        {
            get { return TextFormatter.Format("{0} v{1}", Product.DisplayName, Product.Version); }
        }

        public bool IsVisible
        {
            get { return this.isVisible; }
            private set
            {
                if (this.isVisible != value)
                {
                    this.isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        private void OnLaunchDesktopApp()
        {
            // Takes the standard start data and changes it to a visible window launched through
            // the shell.
            var startData = ProcessUtility.CreateXamlSpyStartData();
            startData.Hidden = false;
            startData.UseShellExecute = true;
            ProcessUtility.StartProcess(startData);
        }

        /// <summary>
        /// The page stays hidden only until the next license change, which forces IsVisible back to
        /// true.
        /// </summary>
        private void OnHideStartPage(object obj)
        {
            this.IsVisible = false;
        }

        /// <summary>
        /// ICommand adaptor that ignores the command parameter.
        /// </summary>
        private void OnLaunchDesktopApp(object obj)
        {
            OnLaunchDesktopApp();
        }
    }
}
