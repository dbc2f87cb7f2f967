using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ServiceSettingsRoundTripThroughTheirTextForm()
        {
            XamlSpyServiceSettings settings;
            Assert.True(XamlSpyServiceSettings.TryParse(new XamlSpyServiceSettings("127.0.0.1", 4530, "secret").ToString(), out settings));
            Assert.Equal("127.0.0.1", settings.Address);
            Assert.Equal(4530, settings.Port);
            Assert.Equal("secret", settings.Password);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("127.0.0.1|4530")]
        [InlineData("127.0.0.1|port|secret")]
        [InlineData("a|1|b|c")]
        public void ServiceSettingsRejectMalformedText(string text)
        {
            XamlSpyServiceSettings settings;
            Assert.False(XamlSpyServiceSettings.TryParse(text, out settings));
            Assert.Null(settings);
        }
    }
}
