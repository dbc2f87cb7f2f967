using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    public class SourceInfoTests
    {
        [Fact]
        public void SourceInfoRoundTripsThroughItsTextForm()
        {
            SourceInfo info;
            Assert.True(SourceInfo.TryParse(new SourceInfo(@"C:\App\MainPage.xaml", 45).ToString(), out info));
            Assert.Equal(@"C:\App\MainPage.xaml", info.FilePath);
            Assert.Equal(45, info.LineNumber);
            Assert.Equal("MainPage.xaml:45", new SourceInfo("MainPage.xaml", 45).DisplayName);
            Assert.Equal("?:3", new SourceInfo(null, 3).DisplayName);
        }

        [Theory]
        [InlineData("MainPage.xaml")]
        [InlineData("MainPage.xaml|x")]
        [InlineData("a|b|1")]
        public void SourceInfoRejectsMalformedText(string text)
        {
            SourceInfo info;
            Assert.False(SourceInfo.TryParse(text, out info));
            Assert.Null(info);
        }
    }
}
