using System;

namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// Receives the readings of the apps' sensors ("Sensor" on the inspector's side), sent while
    /// the inspector is registered as a listener (SensorServiceProxy.RegisterListenerAsync).
    /// </summary>
    public class SensorCallbackService : RpcService
    {
        public event EventHandler<SensorReadingChangedEventArgs> SensorReadingChanged;

        public SensorCallbackService()
            : base(ServiceNames.SensorService)
        {
        }

        public void OnSensorReading(Guid clientId, SensorReadingInfo reading)
        {
            var handler = this.SensorReadingChanged;
            if (handler != null)
            {
                handler(this, new SensorReadingChangedEventArgs(clientId, reading));
            }
        }
    }
}
