/*
 * Drives a wizard of pages with back navigation. Page holds the current page, and each forward
 * move through NavigateToPage pushes the page it leaves onto a stack. BackCommand pops that stack
 * and is enabled only while the stack has entries. Reset clears the stack and starts again at the
 * page given by GetFirstPage, so it must be called before a first page is shown. RequestClose lets
 * a view close the wizard with a dialog result.
 */
using System;
using System.Collections.Generic;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.XamlSpy.Presentation
{
    public abstract class WizardViewModel : Displayable
    {
        private EventHandler<RequestCloseEventArgs> _requestClose;
        private WizardPageViewModel _page;
        private RelayCommand _backCommand;
        /// <summary>
        /// Called by Reset to get the starting page; the result becomes Page without being checked
        /// for null.
        /// </summary>
        protected abstract WizardPageViewModel GetFirstPage();

        private Stack<WizardPageViewModel> _backNavigationStack = new Stack<WizardPageViewModel>();

        public WizardViewModel()
        {
            // Back is enabled only while the stack holds earlier pages.
            this.BackCommand = new RelayCommand(
                d => NavigateBack(),
                d => CanNavigateBack());
        }

        public event EventHandler<RequestCloseEventArgs> RequestClose
        {
            add { _requestClose += value; }
            remove { _requestClose -= value; }
        }

        private bool CanNavigateBack()
        {
            return _backNavigationStack.Count > 0;
        }

        private void NavigateBack()
        {
            // The popped page is not pushed anywhere, so there is no forward history after going
            // back.
            this.Page = _backNavigationStack.Pop();
        }

        public RelayCommand BackCommand
        {
            get { return _backCommand; }
            private set { _backCommand = value; }
        }

        public WizardPageViewModel Page
        {
            get { return _page; }
            private set
            {
                // Notifies only when the page reference actually changes.
                if (_page != value)
                {
                    _page = value;
                    OnPropertyChanged("Page");
                }
            }
        }

        public void Reset()
        {
            _backNavigationStack.Clear();
            this.Page = GetFirstPage();
            // Raised after clearing the stack, so a bound Back button turns disabled.
            this.BackCommand.OnCanExecuteChanged();
        }

        protected void NavigateToPage(WizardPageViewModel newPage)
        {
            if (newPage == null)
            {
                throw new ArgumentNullException("newPage");
            }
            // The first navigation after construction finds Page null and pushes nothing, so Back
            // stays disabled there.
            if (_page != null)
            {
                _backNavigationStack.Push(_page);
                this.BackCommand.OnCanExecuteChanged();
            }
            this.Page = newPage;
        }

        /// <summary>
        /// Raises RequestClose with the given dialog result; when nothing is subscribed, the call
        /// does nothing.
        /// </summary>
        public void OnRequestClose(bool? dialogResult)
        {
            if (_requestClose != null)
            {
                _requestClose(this, new RequestCloseEventArgs(dialogResult));
            }
        }
    }
}
