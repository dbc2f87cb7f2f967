using System;
using System.IO;
using System.Text;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Go = Microsoft.VisualStudio.ErrorHandler;

namespace FirstFloor.XamlSpy.VisualStudio
{
    /// <summary>
    /// Writes to VS output panel.
    /// </summary>
    public class OutputPaneWriter : TextWriter
    {
        /// <summary>
        /// Fixed pane id, so later lookups find the pane created earlier instead of adding a second
        /// one.
        /// </summary>
        private static readonly Guid XamlSpyPaneGuid = new Guid("{03E5EC62-4788-48E2-8527-910899C638AA}");
        private readonly VSServiceProvider serviceProvider;
        private IVsOutputWindow win;
        private IVsOutputWindowPane pane;

        public OutputPaneWriter(VSServiceProvider serviceProvider)
        {
            if (null == serviceProvider)
            {
                throw new ArgumentNullException("serviceProvider");
            }

            this.serviceProvider = serviceProvider;
        }

        private IVsOutputWindow Win
        {
            get
            {
                if (null == this.win)
                {
                    // The DTE is fetched before the output window service is resolved; its return
                    // value is not used.
                    this.serviceProvider.GetDTE();
                    this.win = (IVsOutputWindow)this.serviceProvider.GetService(typeof(SVsOutputWindow));
                }

                return this.win;
            }
        }

        private IVsOutputWindowPane Pane
        {
            get
            {
                if (null == this.pane)
                {
                    Guid guid = XamlSpyPaneGuid;
                    IVsOutputWindowPane currentPane;

                    // An existing pane with this id is reused; only when none exists is one
                    // created and then fetched again.
                    this.Win.GetPane(ref guid, out currentPane);
                    if (null == currentPane)
                    {
                        // The last two arguments make the pane visible and clear it when a
                        // solution closes.
                        this.Win.CreatePane(ref guid, "XAML Spy", 1, 1);
                        this.Win.GetPane(ref guid, out currentPane);
                    }

                    this.pane = currentPane;
                }

                return this.pane;
            }
        }

        /// <summary>
        /// Every write goes through Pane, so the pane is created on first output.
        /// </summary>
        public override void Write(string message)
        {
            this.Pane.OutputString(message);
        }

        public override void Write(char ch)
        {
            this.Pane.OutputString(ch.ToString());
        }

        public void Clear()
        {
            this.Pane.Clear();
        }

        public override Encoding Encoding
        {
            // Encoding is not supported; any caller that reads it gets NotImplementedException.
            get { throw new NotImplementedException(); }
        }

        public void ShowPane()
        {
            // Need to active the window first using this SO:
            // http://stackoverflow.com/questions/3814109            
            // Windows are sometimes exposed publicly and sometimes not, depending on their importance, and this window isn't exposed publicly.
            // The name of this window is fixed, and you can see what that name is by typing this inside the Command Window:
            // ? Commands[""] 
            // ..which would hopefully spit out names of all commands, and one of them is:
            // View.Output 

            DTE dte = this.serviceProvider.GetDTE();

            if (null != dte)
            {
                // The output window is shown first, otherwise activating the pane has no visible
                // effect.
                dte.ExecuteCommand("View.Output", string.Empty);
            }

            this.Pane.Activate();
        }        
    }
}
