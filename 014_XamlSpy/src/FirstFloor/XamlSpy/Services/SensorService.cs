using FirstFloor.XamlSpy;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FirstFloor.XamlSpy.Services
{
  /// <summary>
  /// Provides access to sensor data.
  /// </summary>
  public class SensorService
    : RpcService
  {
    /// <summary>
    /// Holds the registered target callbacks to notify.
    /// </summary>
    private List<Guid> m_Callbacks = new List<Guid>();

    /// <summary>
    /// Holds the current readings.
    /// </summary>
    private Dictionary<Type, SensorReadingInfo> m_currentReadings = new Dictionary<Type, SensorReadingInfo>();

    /// <summary>
    /// Synchronizes access to shared instance data members.
    /// </summary>
    private object m_syncRoot = new object();

    /// <summary>
    /// Initializes a new instance of the <see cref="SensorService"/> class.
    /// </summary>
    public SensorService()
      : base(ServiceNames.SensorService)
    {
    }

    /// <summary>
    /// Notifies about a new sensor reading.
    /// </summary>
    /// <param name="reading">The new reading.</param>
    private void NotifySensorReadingChanged(SensorReadingInfo reading)
    {
      Type readingType = reading.GetType();
      Guid[] callbacks = null;
      SensorReadingInfo lastReading = null;
      lock (this.m_syncRoot)
      {
        // Listeners and the last reading are copied under the lock, so the slow remote calls below
        // run without holding it.
        callbacks = m_Callbacks.ToArray();
        if (!m_currentReadings.TryGetValue(readingType, out lastReading))
        {
          lastReading = null;
        }
      }

      // With no listeners nothing is sent and the last reading is not updated.
      if (!callbacks.Any())
      {
        return;
      }

      if (lastReading != null)
      {
        // A reading equal to the last one sent is dropped.
        if (reading.HasEqualValue(lastReading))
        {
          return;
        }

        TimeSpan timeSinceLastReading = reading.Timestamp - lastReading.Timestamp;
        // Readings of the same type are throttled to at most one per second; a change 0.4 s after
        // the last sent reading is dropped.
        if (timeSinceLastReading.TotalSeconds < 1.0)
        {
          return;
        }
      }

      RegistrationClient client = ClientRegistration.GetInstance().GetClient();
      // The returned identifiers are the listeners whose calls failed.
      Guid[] failedCallbacks = client.InvokeCallbacks(callbacks, ServiceNames.SensorService, RpcNames.OnSensorReading, new object[] { client.GetClientId(), reading });

      lock (this.m_syncRoot)
      {
        // Listeners whose calls failed are removed; those registered during the remote call are kept.
        this.m_Callbacks.RemoveAll(id => failedCallbacks.Contains(id));
        // Only readings that were actually sent become the baseline for later comparisons.
        this.m_currentReadings[readingType] = reading;
      }
    }

    /// <summary>
    /// Registers the specified client.
    /// </summary>
    /// <param name="clientId">The client.</param>
    public void RegisterListener(Guid clientId)
    {
      lock (this.m_syncRoot)
      {
        // Duplicate registrations are ignored, so each client is called once per reading.
        if (!this.m_Callbacks.Contains(clientId))
        {
          this.m_Callbacks.Add(clientId);
        }

        this.m_Callbacks.RemoveInvalidClients();
      }

    }

    /// <summary>
    /// Unregisters the specified client.
    /// </summary>
    /// <param name="clientId">The client.</param>
    public void UnregisterListener(Guid clientId)
    {
      lock (this.m_syncRoot)
      {
        this.m_Callbacks.Remove(clientId);
        this.m_Callbacks.RemoveInvalidClients();
      }
    }

    /// <summary>
    /// Gets all current readings.
    /// </summary>
    /// <returns>The sensor readings.</returns>
    /// <exception cref="NotSupportedException">We do not know one sensor in every moment. This are event driven.</exception>
    public SensorReadingInfo[] GetCurrentReadings()
    {
      // Readings arrive only as events, so no current value can be reported on demand.
      throw new NotSupportedException("We do not know one sensor in every moment. This are event driven.");
    }
  }
}
