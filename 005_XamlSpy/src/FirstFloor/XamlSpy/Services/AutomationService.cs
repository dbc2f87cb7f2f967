using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Automation;

namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// The UI automation tree of an app's main window on this machine, read in this process
    /// (Windows' UI Automation, not the app's agent).
    /// </summary>
    public class AutomationService
    {
        private readonly IntPtr windowHandle;

        public AutomationService(IntPtr windowHandle)
        {
            this.windowHandle = windowHandle;
        }

        public Task<AutomationElement> GetRootElementAsync()
        {
            return Task.Run(() => AutomationElement.FromHandle(this.windowHandle));
        }

        /// <summary>
        /// The children of the element in the control view.
        /// </summary>
        public static Task<AutomationElement[]> GetElementsAsync(AutomationElement element)
        {
            return Task.Run(() =>
            {
                var children = new List<AutomationElement>();
                var walker = TreeWalker.ControlViewWalker;
                for (var child = walker.GetFirstChild(element); child != null; child = walker.GetNextSibling(child))
                {
                    children.Add(child);
                }
                return children.ToArray();
            });
        }
    }
}
