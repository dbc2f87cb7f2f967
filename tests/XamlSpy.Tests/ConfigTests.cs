using System;
using System.Xml.Linq;
using FirstFloor.XamlSpy.Configuration;
using NLog.Targets;
using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    /// <summary>
    /// The rules that the settings file rests on and that run without WPF (Config itself holds WPF
    /// colours, which Mono can't load).
    /// </summary>
    public class ConfigTests
    {
        [Fact]
        public void AttributeValuesReadBackWhatToXmlStringWrote()
        {
            var element = new XElement("service",
                new XAttribute("port", 4531.ToXmlString()),
                new XAttribute("policyServer", false.ToXmlString()),
                new XAttribute("address", "127.0.0.1"),
                new XAttribute("borderThickness", SelectionBorderThickness.Thin.ToXmlString()));

            Assert.Equal(4531, element.AttributeValue("port", 4530));
            Assert.False(element.AttributeValue("policyServer", true));
            Assert.Equal("127.0.0.1", element.AttributeValue("address", "0.0.0.0"));
            Assert.Equal(SelectionBorderThickness.Thin, element.AttributeValue("borderThickness", SelectionBorderThickness.Thick));
        }

        [Fact]
        public void AbsentAttributesGiveTheDefaultAndMalformedOnesThrow()
        {
            var element = new XElement("service", new XAttribute("port", "x"));

            Assert.Equal(SelectionBorderThickness.Thick, element.AttributeValue("borderThickness", SelectionBorderThickness.Thick));
            Assert.Null(element.AttributeValue("password", (string)null));
            Assert.Throws<FormatException>(() => element.AttributeValue("port", 4530));
        }

        [Fact]
        public void PasswordCipherRoundTrips()
        {
            var encrypted = Crypto.Encrypt("04711");

            Assert.NotEqual("04711", encrypted);
            Assert.Equal("04711", Crypto.Decrypt(encrypted));
            Assert.Null(Crypto.Decrypt(Crypto.Encrypt(null)));
        }

        [Fact]
        public void LoggingSettingsAreCopiedFromTheShippedResource()
        {
            var configuration = NLogConfig.LoadNlogConfiguration("XamlSpyService.nlog");

            Assert.NotNull(configuration);
            Assert.IsType<FileTarget>(configuration.FindTargetByName("file"));
        }
    }
}
