/*
 * Log target that shows the most recent formatted messages in a WPF TextBox, at most
 * MaxMessageCount lines, optionally scrolled to the bottom. Write may be called from any thread;
 * it queues work onto the UI thread, and the message list and TextBox are only touched there.
 * Clear and MaxMessageCount must themselves be called on the UI thread.
 */
namespace FirstFloor.XamlSpy.Services.Log
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Windows.Controls;

    class TextBoxTarget : LogTarget
    {
        private TextBox textBox;
        private ScrollViewer scrollViewer;
        private bool scrollViewerSearched;
        private List<string> messages = new List<string>();
        /// <summary>
        /// Default cap of 100 lines.
        /// </summary>
        private int maxMessageCount = 100;

        public TextBoxTarget(TextBox textBox)
            : base("textbox")
        {
            this.textBox = textBox;
            this.AutoScroll = true;
        }

        public bool AutoScroll
        {
            get;
            set;
        }

        public int MaxMessageCount
        {
            get
            {
                return this.maxMessageCount;
            }
            set
            {
                ThreadHelper.RequireUIThread();

                // Validation runs only when the value differs, so assigning the current value
                // never throws. A smaller cap trims the list and redraws immediately.
                if (this.maxMessageCount != value)
                {
                    if (value < 1)
                        throw new ArgumentOutOfRangeException("value");

                    this.maxMessageCount = value;
                    this.WriteMessages();
                }
            }
        }

        public void Clear()
        {
            ThreadHelper.RequireUIThread();
            this.messages.Clear();
            this.textBox.Text = null;
        }

        public override void Write(LogMessage message)
        {
            // BeginUIInvoke queues the update, so this returns before the line appears.
            ThreadHelper.BeginUIInvoke(() =>
            {
                this.messages.Add(message.Format());
                this.WriteMessages();

                if (this.AutoScroll)
                {
                    this.ScrollToEnd();
                }
            });
        }

        private void WriteMessages()
        {
            ThreadHelper.RequireUIThread();

            // With a cap of 100 and 103 stored lines, RemoveRange(0, 3) drops the three oldest.
            if (this.messages.Count > this.maxMessageCount)
            {
                this.messages.RemoveRange(0, this.messages.Count - this.maxMessageCount);
            }

            // The whole text is rebuilt from the list on each write.
            this.textBox.Text = string.Join("\r\n", this.messages);
        }

        private void ScrollToEnd()
        {
            // The visual tree is searched once and the result cached. If no ScrollViewer is found
            // on that first search, auto-scroll stays off for this target.
            if (!this.scrollViewerSearched)
            {
                this.scrollViewerSearched = true;
                this.scrollViewer = this.textBox.GetDescendants().OfType<ScrollViewer>().FirstOrDefault();
            }

            if (this.scrollViewer != null)
            {
                // Scrolling to ExtentHeight moves the view to the last line.
                this.scrollViewer.ScrollToVerticalOffset(this.scrollViewer.ExtentHeight);
            }
        }
    }
}
