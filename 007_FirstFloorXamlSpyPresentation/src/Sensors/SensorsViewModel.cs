/*
 * Routes sensor readings from the local SensorCallbackService to the matching node in the explorer
 * tree. Once the Explorer import is set, the service is fetched and its event subscribed; each
 * reading then looks up the connected app's SensorsNode by client id, then the SensorNode for the
 * reading's runtime type, and updates it.
 */
using System;
using System.ComponentModel.Composition;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.Services;

namespace FirstFloor.XamlSpy.Presentation.Sensors {
	[Export]
	public class SensorsViewModel : NotifyPropertyChanged, IPartImportsSatisfiedNotification {
		SensorCallbackService sensorService;
		ExplorerViewModel explorer;

		public SensorsViewModel() {
		}

		[Import]
		ExplorerViewModel Explorer {
			get { return explorer; }
			set { explorer = value; }
		}

		/// <summary>
		/// Imports are set before this runs, so Explorer is usable here but not in the constructor.
		/// </summary>
		public void OnImportsSatisfied() {
			this.sensorService = this.Explorer.GetLocalService<SensorCallbackService>();
			this.sensorService.SensorReadingChanged += OnSensorReadingChanged;
		}

		async void OnSensorReadingChanged(object sender, SensorReadingChangedEventArgs e) {
			SensorsNode node = await Explorer.GetConnectedAppViewNodeAsync<SensorsNode>(e.ClientId);

			// A reading for a client with no sensors node is dropped.
			if (node == null)
				return;

			// The match is on the reading's runtime type, so each reading class maps to one sensor
			// node.
			SensorNode sensorNode = node.GetSensorNodeByReadingType(e.Reading.GetType());

			if (sensorNode == null)
				return;

			sensorNode.Update(e.Reading);
		}
	}
}
