/*
 * Supplies the command that invokes the UI Automation invoke pattern on the element behind the
 * explorer's selected node. It is exported for composition, and the explorer and notification view
 * models are imported into it. Both execution and the can-execute check look up the selection
 * again on each call, so the command follows the current selection.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Automation;
using System.Windows.Input;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.XamlSpy.Presentation.Automation {
    [Export]
    public class AutomationViewModel : NotifyPropertyChanged {
        [Import]
        private ExplorerViewModel Explorer { get; set; }

        [Import]
        private NotificationViewModel Notification { get; set; }

        public AutomationViewModel() {
            // Execution runs InvokePatternInvoke, and the command is enabled only while
            // HasInvokePattern returns true.
            this.InvokePatternInvokeCommand = new RelayCommand(d => this.InvokePatternInvoke(), d => this.HasInvokePattern());
        }

        public ICommand InvokePatternInvokeCommand { get; private set; }

        private AutomationElement SelectedElement() {
            // Returns null when nothing is selected or the selection is not an automation element
            // node.
            var node = Explorer.SelectedNode as AutomationElementNode;
            return node != null ? node.Element() : null;
        }

        public bool HasInvokePattern() {
            var element = this.SelectedElement();
            return element != null && (bool)element.GetCurrentPropertyValue(AutomationElement.IsInvokePatternAvailableProperty);
        }

        public void InvokePatternInvoke() {
            try {
                // Clears notification 6 first, the same id used for errors below, so an earlier
                // invoke error does not remain after a new attempt.
                Notification.ClearNotification(6);
                var element = this.SelectedElement();
                // Pattern support is checked again here rather than relying on an earlier
                // can-execute result.
                if (element != null && (bool)element.GetCurrentPropertyValue(AutomationElement.IsInvokePatternAvailableProperty)) {
                    var invokePattern = (InvokePattern)element.GetCurrentPattern(InvokePattern.Pattern);
                    invokePattern.Invoke();
                }
            }
            catch (Exception e) {
                // Any failure is reported as error notification 6 instead of propagating to the
                // caller.
                Notification.AddNotification(6, NotificationStatus.Error, ApplicationStrings.AutomationInvokePatternInvokeError, ExceptionHelper.GetErrorMessage(e));
            }
        }
    }
}
