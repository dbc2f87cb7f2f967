/*
 * Keeps a live property list for one performance counter, refreshed about once a second by a
 * dispatcher timer. StartMonitoring moves to the UI thread to create or reuse the timer and take a
 * sample at once. Each tick stops the timer, rebuilds the rows, awaits the next value from the
 * service, and restarts the timer only after the await, so samples never overlap. StopMonitoring
 * clears the started flag, and any tick after that returns without sampling. Min, max and average
 * cover at most the last 128 valid samples.
 */
namespace FirstFloor.XamlSpy.Presentation.Performance
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Threading;

    using FirstFloor.XamlSpy.ComponentModel;
    using FirstFloor.XamlSpy.Services.Proxy;

    public class PerformancePropertyCollection : ObservablePropertyCollection
    {
        private PerformanceServiceProxy service;

        private PerformanceMonitorInfo monitor;

        private DispatcherTimer timer;

        /// <summary>
        /// StartTimer sets this and StopMonitoring clears it. Every tick checks it first.
        /// </summary>
        private bool started;

        private PropertyDefinition TitlePropertyDefinition;
        private PropertyDefinition CurrentPropertyDefinition;
        private PropertyDefinition MaxPropertyDefinition;
        private PropertyDefinition MinPropertyDefinition;
        private PropertyDefinition AveragePropertyDefinition;
        /// <summary>
        /// Holds the valid samples only, capped at 128 entries, with the oldest dropped first.
        /// </summary>
        private List<double> recentHistory = new List<double>();

        public PerformancePropertyCollection(PerformanceServiceProxy service, PerformanceMonitorInfo monitor)
        {
            this.service = service;
            this.monitor = monitor;
            var converter = new PerformanceTypeConverter(monitor.Type);
            this.TitlePropertyDefinition = PropertyDefinition.Create("Name", null, "Counter", null, monitor.Description);
            this.CurrentPropertyDefinition = PropertyDefinition.Create("Current Value", null, "Value", null, "The current value.", typeConverter: converter);
            this.MinPropertyDefinition = PropertyDefinition.Create("Min. Value", null, "Statistics", null, "The minimum value since monitoring was started.", typeConverter: converter);
            this.MaxPropertyDefinition = PropertyDefinition.Create("Max. Value", null, "Statistics", null, "The maximum value since monitoring was started.", typeConverter: converter);
            this.AveragePropertyDefinition = PropertyDefinition.Create("Avg. Value", null, "Statistics", null, "The average from all values since monitoring was started.", typeConverter: converter);
            // Rows begin with null values so they are visible before the first sample arrives. The
            // title row is added only on ticks.
            this.AddProperty(this.CurrentPropertyDefinition, null);
            this.AddProperty(this.MinPropertyDefinition, null);
            this.AddProperty(this.MaxPropertyDefinition, null);
            this.AddProperty(this.AveragePropertyDefinition, null);
            this.AddProperty(LastUpdatedPropertyDefinition, null);
        }

        private static readonly PropertyDefinition LastUpdatedPropertyDefinition = PropertyDefinition.Create("Updated", null, "Value", null, "The time the value was last updated.");

        public void StartMonitoring()
        {
            // The timer is created and started on the UI thread, because a DispatcherTimer built
            // with the default constructor belongs to the current thread's dispatcher.
            ThreadHelper.BeginUIInvoke(new Action(this.StartTimer));
        }

        public void StopMonitoring()
        {
            this.started = false;
            if (this.timer != null)
            {
                this.timer.Stop();
            }
        }

        private void StartTimer()
        {
            this.started = true;
            // The timer is created and its Tick handler attached only once, so repeated starts
            // never add duplicate handlers.
            if (this.timer == null)
            {
                this.timer = new DispatcherTimer();
                this.timer.Tick += this.HandleTimerTick;
            }

            this.timer.Interval = TimeSpan.FromSeconds(1);
            // Takes a sample immediately instead of waiting a full second for the first tick.
            this.HandleTimerTick(null, EventArgs.Empty);
        }

        private async void HandleTimerTick(object sender, EventArgs e)
        {
            // Stopping first keeps another tick from firing while the service call is still
            // pending. The timer is started again at the end of the handler.
            this.timer.Stop();
            if (!this.started)
            {
                return;
            }

            // Each tick clears the rows and adds them again in a fixed order: title, updated time,
            // current value, then statistics.
            this.ClearProperties();
            this.AddProperty(this.TitlePropertyDefinition, CultureInfo.InvariantCulture.TextInfo.ToTitleCase(this.monitor.Title.ToLowerInvariant()));
            this.AddProperty(LastUpdatedPropertyDefinition, string.Format(CultureInfo.InvariantCulture, "{0:T}", DateTime.Now));

            try
            {
                var value = await this.service.ConsumeNextAsync(this.monitor.Name);
                // Negative values mean the sample is unavailable. They are still shown as the
                // current value but kept out of the history. With 128 entries, adding one gives
                // 129 and RemoveRange(0, 1) drops the oldest; below 129 entries nothing is
                // removed.
                if (value >= 0)
                {
                    this.recentHistory.Add(value);
                    this.recentHistory.RemoveRange(0, Math.Max(0, this.recentHistory.Count - 128));
                }

                this.AddProperty(this.CurrentPropertyDefinition, value);
                // The statistics rows appear only once at least one valid sample exists. Until
                // then they are absent after the clear.
                if (this.recentHistory.Any())
                {
                    this.AddProperty(this.MinPropertyDefinition, this.recentHistory.Min());
                    this.AddProperty(this.MaxPropertyDefinition, this.recentHistory.Max());
                    this.AddProperty(this.AveragePropertyDefinition, this.recentHistory.Average());
                }
            }
            catch (Exception ex)
            {
                // On failure, the exception message replaces the current value and the statistics
                // rows are blanked. The history is kept for later ticks.
                this.AddProperty(this.CurrentPropertyDefinition, ex.Message);
                this.AddProperty(this.MinPropertyDefinition, null);
                this.AddProperty(this.MaxPropertyDefinition, null);
                this.AddProperty(this.AveragePropertyDefinition, null);
            }

            // Raises one change notification after all rows are rebuilt.
            this.OnCollectionChanged();

            // The timer restarts even if monitoring was stopped during the await. The next tick
            // then sees the cleared flag and returns.
            this.timer.Start();
        }
    }
}
