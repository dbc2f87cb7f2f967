/*
 * Holds browser settings: a home page URL that defaults to the second of two fixed start-page
 * addresses, and an entry-point rewrite flag that defaults to off.
 */
namespace FirstFloor.XamlSpy.Configuration
{
    public class BrowserElement
    {
        public static readonly string SilverlightSpyStartPage = "http://legacy-releases.example/releases";
        public static readonly string XamlSpyStartPage = "http://releases.example/releases";

        public BrowserElement()
        {
            HomePageUrl = XamlSpyStartPage;
            RewriteEntrypoint = false;
        }

        public string HomePageUrl { get; set; }

        public bool RewriteEntrypoint { get; set; }
    }
}
