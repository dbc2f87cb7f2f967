using FirstFloor.XamlSpy;
using System.Diagnostics;
using System;
using System.Windows.Media;

namespace FirstFloor.XamlSpy.Services
{
  /// <summary>
  /// Provides access to hosting environment's performance monitors.
  /// </summary>
  public class PerformanceService
    : RpcService
  {
    private bool m_renderingNotificationHooked;
    private DateTime m_renderingStartTime;
    private long m_renderingCount;

    /// <summary>
    /// Initializes a new instance of the <see cref="PerformanceService"/> class.
    /// </summary>
    public PerformanceService()
      : base(ServiceNames.PerformanceService)
    {
      // Frame counting starts at construction, so the first frames-per-second request already has
      // samples.
      HookupRenderingNotification();
    }

    /// <summary>
    /// Gets info about the available performance monitors available.
    /// </summary>
    /// <returns>Performance monitor info.</returns>
    public PerformanceMonitorInfo[] GetMonitors()
    {
      return new PerformanceMonitorInfo[]
      {
        new PerformanceMonitorInfo() { Name = ServiceConstants.PrivateBytesPerfMonName, Type = PerformanceMonitorType.ByteUsage, Title = "Memory", DisplayName = Spy.Resources.Performance_PrivateBytes, Description = Spy.Resources.Performance_PrivateBytesDesc},
        new PerformanceMonitorInfo() { Name = ServiceConstants.GcBytesPerfMonName, Type = PerformanceMonitorType.ByteUsage, Title = "Gc Memory", DisplayName = Spy.Resources.Performance_GcMemory,  Description = Spy.Resources.Performance_GcMemoryDesc },
        new PerformanceMonitorInfo() { Name = ServiceConstants.HandleCountPerfMonName, Type = PerformanceMonitorType.Default, Title = "Handles", DisplayName = Spy.Resources.Performance_Handles, Description = Spy.Resources.Performance_HandlesDesc },
        new PerformanceMonitorInfo() { Name = ServiceConstants.ThreadCountPerfMonName, Type = PerformanceMonitorType.Default, Title = "Threads", DisplayName = Spy.Resources.Performance_Threads, Description = Spy.Resources.Performance_ThreadsDesc },
        new PerformanceMonitorInfo() { Name = ServiceConstants.FramesPerSecondPerfMonName, Type = PerformanceMonitorType.Default, Title = "Frames/s", DisplayName = Spy.Resources.Performance_FramesPerSecond, Description = Spy.Resources.Performance_FramesPerSecondDesc }
      };
    }

    /// <summary>
    /// Consumes a value from the specified performance monitor.
    /// </summary>
    /// <param name="perfMonName">The performance monitor name.</param>
    /// <returns>The next value from the monitor.</returns>
    public double ConsumeNext(string perfMonName)
    {
      if (perfMonName == ServiceConstants.PrivateBytesPerfMonName)
      {
        // The private bytes monitor reports the process private memory size.
        return Process.GetCurrentProcess().PrivateMemorySize64;
      }
      if (perfMonName == ServiceConstants.FramesPerSecondPerfMonName)
      {
        return ConsumeFramesPerSecondNextValue();
      }

      // all other valuess get consumed from the current process
      Process currentProcess = Process.GetCurrentProcess();

      if (perfMonName == ServiceConstants.HandleCountPerfMonName)
      {
        return currentProcess.HandleCount;
      }
      else if (perfMonName == ServiceConstants.ThreadCountPerfMonName)
      {
        return currentProcess.Threads.Count;
      }
      else if (perfMonName == ServiceConstants.GcBytesPerfMonName)
      {
        // The GC memory monitor reports managed heap size without forcing a collection.
        return GC.GetTotalMemory(false);
      }
      else
      {
        // Unknown monitor names are rejected rather than returning zero.
        throw new ArgumentException(string.Format(Spy.Resources.Performance_UnknownFormat, perfMonName));
      }
    }

    /// <summary>
    /// Hooks up the rendering notification, in order to measure
    /// amount of rendering cycles per second.
    /// </summary>
    private void HookupRenderingNotification()
    {
      // The count is reset so that the next frame restarts the measurement window.
      this.m_renderingCount = 0;
      this.m_renderingNotificationHooked = true;
      CompositionTarget.Rendering += this.OnRendering;
    }

    private double ConsumeFramesPerSecondNextValue()
    {
      double result = -1;
      // If counting has stopped after its ten-second limit, this call restarts it and returns -1,
      // meaning no value yet.
      if (!this.m_renderingNotificationHooked)
      {
        HookupRenderingNotification();
      }
      else
      {
        TimeSpan deltaRendering = DateTime.Now - this.m_renderingStartTime;
        if (deltaRendering.TotalSeconds > 0)
        {
          // Frames divided by elapsed time: 300 frames counted over 5 seconds give 60 frames per
          // second.
          result = this.m_renderingCount / deltaRendering.TotalSeconds;
        }

        // The count is reset, so the next frame starts a new window with a new start time.
        this.m_renderingCount = 0;
      }

      return result;
    }

    /// <summary>
    /// Called when rendering occurred.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="eventArgs">The <see cref="EventArgs" /> instance containing the event data.</param>
    private void OnRendering(object sender, EventArgs eventArgs)
    {
      this.m_renderingCount++;
      // The first frame after a reset marks the start of the measurement window.
      if (this.m_renderingCount == 1)
      {
        this.m_renderingStartTime = DateTime.Now;
      }
      else
      {
        TimeSpan delta = DateTime.Now - this.m_renderingStartTime;

        // after ~10 seconds unhook the rendering notifcation
        if (delta.TotalSeconds > 10d)
        {
          CompositionTarget.Rendering -= this.OnRendering;
          this.m_renderingNotificationHooked = false;
        }
      }
    }
  }
}
