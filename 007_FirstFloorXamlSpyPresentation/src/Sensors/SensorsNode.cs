/*
 * Shows a connected app's sensors as child nodes, one SensorNode per current reading. When the
 * node expands, the app is registered as a change listener with the sensor service proxy; when it
 * collapses, it is unregistered. Children come from GetCurrentReadingsAsync, and
 * GetSensorNodeByReadingType finds the child for a given reading type.
 */
namespace FirstFloor.XamlSpy.Presentation.Sensors
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using FirstFloor.XamlSpy.Presentation.Apps;
    using FirstFloor.XamlSpy.Services.Proxy;

    public class SensorsNode : ConnectedAppViewNode
    {
        /// <summary>
        /// Obtained once from Client in the constructor and used for the listener calls and for
        /// loading readings.
        /// </summary>
        private SensorServiceProxy sensorService;

        public SensorsNode(IHierarchicalViewModel owner, Client client)
            : base(owner, client)
        {
            DisplayName = "Sensors";
            Icon = owner.GetIcon("Sensors");
            sensorService = Client.GetSensorServiceProxy();
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // The listener calls use the owner's LocalClientId, which requires Owner to be an
            // ExplorerViewModel; any other owner type throws InvalidCastException. The async calls
            // are not awaited.
            if (propertyName == "IsExpanded")
            {
                if (sensorService != null)
                {
                    var clientId = ((ExplorerViewModel)Owner).LocalClientId;
                    if (IsExpanded)
                    {
                        // enable changes notification
                        sensorService.RegisterListenerAsync(clientId);
                    }
                    else
                    {
                        // disable changes notification
                        sensorService.UnregisterListenerAsync(clientId);
                    }
                }
            }
        }

        /// <summary>
        /// The match uses exact type equality, not assignability. It returns null if the child
        /// nodes are not available or if no SensorNode has that reading type.
        /// </summary>
        public SensorNode GetSensorNodeByReadingType(Type sensorReadingType)
        {
            if (sensorReadingType == null)
            {
                throw new ArgumentNullException("sensorReadingType");
            }

            var nodes = GetNodes();
            if (nodes != null)
            {
                return nodes.OfType<SensorNode>().FirstOrDefault(sensor => sensor.SensorReadingType == sensorReadingType);
            }

            return null;
        }

        protected override async Task<Node[]> LoadNodesAsync()
        {
            var readings = await sensorService.GetCurrentReadingsAsync();
            // A null or empty result produces a single placeholder TextNode instead of an empty
            // list.
            if (readings != null && readings.Length > 0)
            {
                return readings.Select(CreateSensorNodeFromReading).ToArray();
            }
            else
            {
                return new Node[] { new TextNode("No readings available") };
            }
        }

        private SensorNode CreateSensorNodeFromReading(SensorReadingInfo reading)
        {
            return new SensorNode(Owner, reading);
        }
    }
}
