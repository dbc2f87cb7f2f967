/*
 * Delivers named server-side events as one-way RPC calls to remote apps that asked for them. Apps
 * register per event name by id. Raising an event either sends it at once or parks it in a
 * throttle table that a DispatcherTimer drains at the due time, keeping only the latest arguments
 * per event. Both tables are shared state guarded by syncRoot; they are cleared when the client
 * closes, and a disconnecting app is removed from every event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;

using FirstFloor.XamlSpy.Services.Client;

namespace FirstFloor.XamlSpy.Services
{
  public abstract class RpcEventService : NamedService, IRpcService
  {
    /// <summary>
    /// Event name to the ids of listening apps; sets may be left empty after unregistering.
    /// </summary>
    private Dictionary<string, HashSet<Guid>> listeners = new Dictionary<string, HashSet<Guid>>();
    /// <summary>
    /// At most one pending throttled event per name.
    /// </summary>
    private Dictionary<string, ThrottleEvent> throttledEvents = new Dictionary<string, ThrottleEvent>();
    private object syncRoot = new object();
    private Log.Logger logger;
    private DispatcherTimer timer;

    public RpcEventService()
      : base()
    {
      this.logger = Log.LogManager.GetLogger(this.GetType().Name);
      ClientService clientService = ServiceProvider.GetService<ClientService>();
      clientService.AppDisconnected += this.OnAppDisconnected;
      clientService.Closed += this.OnClientClosed;

      this.timer = new DispatcherTimer();
      this.timer.Tick += new EventHandler(this.OnTimerTick);
    }

    private void OnAppDisconnected(object sender, AppDisconnectedEventArgs e)
    {
      logger.Trace("App {0} disconnected, unregistering it from all events", e.App);
      // Monitor locks are reentrant, so the nested lock in UnregisterEventListener does not block;
      // only set contents change, so iterating Keys stays valid.
      lock (this.syncRoot)
      {
        foreach (string eventName in this.listeners.Keys)
        {
          this.UnregisterEventListener(e.App, eventName);
        }
      }
    }

    private void OnClientClosed(object sender, Networking.ClosedEventArgs e)
    {
      logger.Trace("Client closed, clearing all throttled events and listeners");
      this.timer.Stop();
      lock (this.syncRoot)
      {
        this.listeners.Clear();
        this.throttledEvents.Clear();
      }
    }

    [Obfuscation(Feature = "renaming")]
    public void RegisterEventListener(RemoteApp app, string eventName)
    {
      if (app == null)
      {
        throw new ArgumentNullException("app");
      }

      logger.Trace("Registering {0} for event {1}", app, eventName);
      lock (this.syncRoot)
      {
        HashSet<Guid> apps;
        if (!this.listeners.TryGetValue(eventName, out apps))
        {
          apps = new HashSet<Guid>();
          this.listeners.Add(eventName, apps);
        }
        // Registering the same app twice has no extra effect since ids are kept in a set.
        apps.Add(app.AppId);
      }
    }

    [Obfuscation(Feature = "renaming")]
    public void UnregisterEventListener(RemoteApp app, string eventName)
    {
      if (app == null)
      {
        throw new ArgumentNullException("app");
      }

      logger.Trace("Unregistering {0} for event {1}", app, eventName);
      lock (this.syncRoot)
      {
        HashSet<Guid> apps;
        if (listeners.TryGetValue(eventName, out apps))
        {
          // The empty set stays in the table; both raise paths treat an empty set as no listeners.
          apps.Remove(app.AppId);
        }
      }
    }

    protected bool ShouldRaiseEvent(string eventName)
    {
      bool raiseEvent;
      lock (this.syncRoot)
      {
        HashSet<Guid> appIds;
        raiseEvent = listeners.TryGetValue(eventName, out appIds) && appIds.Count > 0;
      }

      if (!raiseEvent)
      {
        logger.Trace("No listeners found for event {0}", eventName);
      }
      return raiseEvent;
    }

    /// <summary>
    /// A positive delay throttles: repeated calls within the window replace the pending arguments
    /// and push the due time out, e.g. calls at 0 ms and 150 ms with delay 200 send only the second
    /// call's arguments, at about 350 ms.
    /// </summary>
    protected void RaiseEvent(string eventName, int delay, params object[] args)
    {
      if (!this.ShouldRaiseEvent(eventName))
      {
        return;
      }

      if (delay > 0)
      {
        // The timer is stopped before the table changes and restarted afterwards so its interval
        // matches the earliest due time.
        this.timer.Stop();
        lock (this.syncRoot)
        {
          ThrottleEvent te;
          if (!this.throttledEvents.TryGetValue(eventName, out te))
          {
            te = new ThrottleEvent() { EventName = eventName };
            this.throttledEvents[eventName] = te;
          }
          else
          {
            logger.Trace("Dropping previous event {0} due to throttling", eventName);
          }
          te.Args = args;
          te.Time = DateTime.Now.AddMilliseconds(delay);
        }
        this.StartThrottleTimer();
      }
      else
      {
        this.RaiseEvent(eventName, args);
      }
    }

    private void StartThrottleTimer()
    {
      ThrottleEvent te;
      lock (this.syncRoot)
      {
        // Picks the event due soonest; with no pending events the timer stays stopped.
        te = throttledEvents.Values.OrderBy(e => e.Time).FirstOrDefault();
      }
      if (te != null)
      {
        // If the due time has already passed, the interval is clamped to zero so the timer fires
        // right away.
        this.timer.Interval = TimeSpan.FromTicks(Math.Max(0L, te.Time.Subtract(DateTime.Now).Ticks));
        this.timer.Start();
      }
    }

    private void OnTimerTick(object sender, object e)
    {
      this.timer.Stop();

      ThrottleEvent[] toBeRaised;
      lock (this.syncRoot)
      {
        // Due events are removed under the lock but sent after it is released, so RPC calls never
        // run while holding syncRoot.
        toBeRaised = this.throttledEvents.Values.Where(delegate(ThrottleEvent te) { return te.Time <= DateTime.Now; }).ToArray();
        foreach (ThrottleEvent te in toBeRaised)
        {
          this.throttledEvents.Remove(te.EventName);
        }
      }

      foreach (ThrottleEvent te in toBeRaised)
      {
        this.RaiseEvent(te.EventName, te.Args);
      }

      // Start timer for remaining events.
      this.StartThrottleTimer();
    }

    private void RaiseEvent(string eventName, object[] args)
    {
      ClientService clientService = ServiceProvider.GetService<ClientService>();
      RemoteApp[] apps;
      lock (this.syncRoot)
      {
        HashSet<Guid> appIds;
        // Listeners are checked again because a throttled event may fire after its listeners have
        // gone.
        if (!listeners.TryGetValue(eventName, out appIds) || appIds.Count == 0)
        {
          logger.Trace("Dropping event {0}; no listeners", eventName);
          return;
        }

        // Only connected apps that are registered for the event and not marked IsInspectable
        // receive it.
        apps = (from app in clientService.Apps where appIds.Contains(app.AppId) && !app.IsInspectable select app).ToArray();
      }

      logger.Trace("Raising event {0} to {1} listeners", eventName, apps.Length);
      foreach (RemoteApp app in apps)
      {
        // A failure for one app is logged with its root cause and the remaining apps still receive
        // the event.
        try
        {
          app.RpcClient.InvokeOneWay("event-rpc", "OnEvent", new object[] { this.Name, eventName, args });
        }
        catch (Exception ex)
        {
          Exception rootCause = ex.GetRootCause();
          logger.Error(rootCause, "Failed to raise event {0} to {1}", eventName, app);
        }
      }
    }

    private class ThrottleEvent
    {
      public string EventName { get; set; }
      public object[] Args { get; set; }
      public DateTime Time { get; set; }
    }
  }
}
