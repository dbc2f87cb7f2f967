using System;
using FirstFloor.XamlSpy.Presentation.Performance;
using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    /// <summary>
    /// The sections of a connected app (007 family B) that run without WPF.
    /// </summary>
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
    }
}
