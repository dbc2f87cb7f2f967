using System;
using System.Windows.Input;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.ComponentModel;
using FirstFloor.XamlSpy.Reflection;
using System.ComponentModel.Composition;

namespace FirstFloor.XamlSpy.Presentation.Decompiler
{
    [Export]
    public class DecompilerViewModel : NotifyPropertyChanged
    {
        private ExplorerViewModel _explorer;
        private NotificationViewModel _notifications;

        private IDecompiler _dotPeek;
        private IDecompiler _ilSpy;
        private IDecompiler _justDecompile;
        private IDecompiler _reflector;

        private ICommand _openWithCommand;

        public DecompilerViewModel()
        {
            // The lambdas read Explorer only when they run, so the command can be built before the
            // imports arrive.
            this.OpenWithCommand = new RelayCommand(d => OpenWithAsync(d), d => CanOpenWith(d));
        }

        [Import]
        private ExplorerViewModel Explorer
        {
            get { return _explorer; }
            set { _explorer = value; }
        }
        [Import]
        private NotificationViewModel Notifications
        {
            get { return _notifications; }
            set { _notifications = value; }
        }

        [Import("DotPeek")]
        public IDecompiler DotPeek
        {
            get { return _dotPeek; }
            private set { _dotPeek = value; }
        }
        [Import("ILSpy")]
        public IDecompiler ILSpy
        {
            get { return _ilSpy; }
            private set { _ilSpy = value; }
        }
        [Import("JustDecompile")]
        public IDecompiler JustDecompile
        {
            get { return _justDecompile; }
            private set { _justDecompile = value; }
        }
        [Import("Reflector")]
        public IDecompiler Reflector
        {
            get { return _reflector; }
            private set { _reflector = value; }
        }

        public ICommand OpenWithCommand
        {
            get { return _openWithCommand; }
            private set { _openWithCommand = value; }
        }

        public bool CanOpenWith(object parameter)
        {
            var decompiler = parameter as IDecompiler;
            if (decompiler != null)
            {
                if (decompiler.IsEnabled)
                {
                    var decompilable = this.Explorer.SelectedNode as IDecompilable;
                    if (decompilable != null)
                    {
                        return decompilable.CanDecompile(decompiler);
                    }
                }
            }

            return false;
        }

        public async void OpenWithAsync(object parameter)
        {
            // This is checked again because Execute can run without a prior CanExecute or after
            // the selection changed, and the casts below depend on this check.
            if (!CanOpenWith(parameter))
            {
                return;
            }

            // The check sits after CanOpenWith, so the limitation message appears only for an
            // action that could otherwise run.
            if (Utils.IsExpress)
            {
                this.Notifications.ShowExpressEditionLimitation("Not supported in the express edition");
                return;
            }

            try
            {
                var decompiler = (IDecompiler)parameter;
                await ((IDecompilable)this.Explorer.SelectedNode).DecompileAsync(decompiler);
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the user; its type and stack are dropped.
                this.Notifications.AddNotification(3, NotificationStatus.Error, "Error", new object[] { ex.Message });
            }
        }

        /// <summary>
        /// This class raises no change notification for this property, so bindings see a new value
        /// only when they read it again.
        /// </summary>
        public bool IsSelectedNodeDecompilable
        {
            get
            {
                return this.Explorer.SelectedNode is IDecompilable;
            }
        }
    }
}
