using System;

namespace FirstFloor.XamlSpy.Services
{
    public class SensorReadingChangedEventArgs : EventArgs
    {
        public SensorReadingChangedEventArgs(Guid clientId, SensorReadingInfo reading)
        {
            this.ClientId = clientId;
            this.Reading = reading;
        }

        public Guid ClientId { get; private set; }

        public SensorReadingInfo Reading { get; private set; }
    }
}
