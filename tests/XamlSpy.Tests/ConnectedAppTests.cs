using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using FirstFloor.XamlSpy.ComponentModel;
using FirstFloor.XamlSpy.Platforms.WindowsPhone;
using FirstFloor.XamlSpy.Presentation;
using FirstFloor.XamlSpy.Presentation.Performance;
using FirstFloor.XamlSpy.Presentation.Sensors;
using Microsoft.SmartDevice.Connectivity;
using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    /// <summary>
    /// The sections of an app the relay server pairs the explorer with (007 family B), where they
    /// run without WPF: sensor readings, performance values, the properties the properties window
    /// shows, the phone devices of the add-app wizard, and the solution of a source file.
    /// </summary>
    [Collection("config.xml")]
    public class ConnectedAppTests
    {
        [Fact]
        public void PerformanceValuesShowInTheUnitOfTheirCounter()
        {
            var bytes = new PerformanceTypeConverter(PerformanceMonitorType.ByteUsage);
            Assert.Equal("1.5 MB", bytes.ConvertToString(1572864.0));
            Assert.Equal("512 bytes", bytes.ConvertToString(512.0));
            Assert.Equal("not available", bytes.ConvertToString(-1.0));
            Assert.Equal("25.5%", new PerformanceTypeConverter(PerformanceMonitorType.Percentage).ConvertToString(25.46));
            Assert.Equal("1,234.6", new PerformanceTypeConverter(PerformanceMonitorType.Default).ConvertToString(1234.56));
            // an error text from the app stays as it is
            Assert.Equal("app closed", bytes.ConvertToString("app closed"));
        }

        [Fact]
        public void ASensorsNewReadingRefillsThePropertiesInView()
        {
            var node = new SensorNode(null, new AccelerometerReadingInfo { AccelerationX = 0.5 });
            var properties = node.GetPropertiesAsync().Result;
            var collection = (ObservablePropertyCollection)properties.Collection;
            var rows = Enumerable.ToArray(Enumerable.Cast<DefaultPropertyDescriptor>(collection.GetProperties()));
            Assert.Equal(new[] { "Name", "Timestamp", "AccelerationX", "AccelerationY", "AccelerationZ" }, rows.Select(r => r.DisplayName));
            Assert.Equal("Acceleration reading in the x axis.", rows[2].Description);
            Assert.Equal("Values", rows[2].Category);

            var changes = 0;
            collection.CollectionChanged += (sender, e) => changes++;
            node.Update(new AccelerometerReadingInfo { AccelerationX = -1.25 });
            Assert.Same(properties, node.GetProperties());
            Assert.Equal(1, changes);
            Assert.Equal("-1.25", rows[2].GetValue(collection));
        }

        private class PropertiesNode : ContainerNode
        {
            public PropertiesNode()
                : base(null, "storage", new Node[0])
            {
            }

            protected override PropertyCollection LoadProperties()
            {
                var properties = base.LoadProperties();
                properties.AddProperty(PropertyCollection.NameProperty, this.DisplayName);
                return properties;
            }
        }

        [Fact]
        public void ThePropertiesWindowShowsTheRowsOfANodeThatHasThem()
        {
            var members = new MembersViewModel { Node = new PropertiesNode() };
            Assert.True(members.HasProperties);
            Assert.Equal("storage", members.Properties.Collection.GetPropertyValue(PropertyCollection.NameProperty).Value);
            Assert.Empty(members.Members);

            // a node with members only shows no property grid
            members.Node = new ContainerNode(null, "tree", new Node[0]);
            Assert.False(members.HasProperties);
        }

        [Fact]
        public void ThePhoneDevicesAreThoseWPToolListsOnThePhonePlatforms()
        {
            var folder = Path.Combine(Path.GetTempPath(), "ConnectedAppTests-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            var datastore = Path.Combine(folder, "datastore.xml");
            File.WriteAllText(datastore,
                "<datastore><platform id='8.0' name='Windows Phone OS'>" +
                "<device id='emu-1' name='Emulator WVGA' isEmulator='true'/><device id='dev-1' name='Lumia' isEmulator='false'/></platform>" +
                "<platform id='ce' name='Windows CE'><device id='ce-1' name='Pocket PC' isEmulator='false'/></platform></datastore>");
            Environment.SetEnvironmentVariable(DatastoreManager.DatastoreVariable, datastore);
            try
            {
                var devices = new WindowsPhoneManager().GetDevices();
                Assert.Equal(new[] { "emu-1", "dev-1" }, devices.Select(d => d.Id));
                Assert.Equal(new[] { true, false }, devices.Select(d => d.IsEmulator));
                Assert.Equal("Windows Phone OS", devices[1].Platform.Name);
            }
            finally
            {
                Environment.SetEnvironmentVariable(DatastoreManager.DatastoreVariable, null);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ASourceFileBelongsToTheFirstSolutionAboveIt()
        {
            var folder = Path.Combine(Path.GetTempPath(), "ConnectedAppTests-" + Guid.NewGuid());
            var views = Directory.CreateDirectory(Path.Combine(folder, "App", "Views")).FullName;
            File.WriteAllText(Path.Combine(folder, "App.sln"), string.Empty);
            File.WriteAllText(Path.Combine(views, "MainPage.xaml"), "<Page/>");
            try
            {
                var source = new SourceInfo(Path.Combine(views, "MainPage.xaml"), 12);
                Assert.True(source.IsFilePathValid);
                Assert.Equal(Path.Combine(folder, "App.sln"), source.SolutionPath);

                var gone = new SourceInfo(Path.Combine(views, "Gone.xaml"), 1);
                Assert.False(gone.IsFilePathValid);
                Assert.Null(gone.SolutionPath);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
