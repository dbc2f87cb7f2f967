using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    public class XamlSpySettingsTests
    {
        [Theory]
        [InlineData("127.0.0.1|4530|secret", true)]
        [InlineData("127.0.0.1|4530|secret|False", false)]
        public void AgentSettingsAreParsed(string text, bool renderCuesInPopup)
        {
            XamlSpySettings settings;
            Assert.True(XamlSpySettings.TryParse(text, out settings));
            Assert.Equal("127.0.0.1", settings.Address);
            Assert.Equal(4530, settings.Port);
            Assert.Equal("secret", settings.Password);
            Assert.Equal(renderCuesInPopup, settings.RenderCuesInPopup);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("127.0.0.1|4530")]
        [InlineData("127.0.0.1|port|secret")]
        [InlineData("127.0.0.1|4530|secret|maybe")]
        [InlineData("a|1|b|True|c")]
        public void AgentSettingsRejectMalformedText(string text)
        {
            XamlSpySettings settings;
            Assert.False(XamlSpySettings.TryParse(text, out settings));
            Assert.Null(settings);
        }
    }
}
