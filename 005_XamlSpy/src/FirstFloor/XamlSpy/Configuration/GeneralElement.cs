/*
 * Holds general settings with constructor defaults: CheckForUpdates,
 * GenerateXamlSourceCodeLineInfo and RenderCuesInPopup start true, and BuildConfiguration starts
 * as the string "SL5".
 */
namespace FirstFloor.XamlSpy.Configuration
{
    public class GeneralElement
    {
        public GeneralElement()
        {
            CheckForUpdates = true;
            BuildConfiguration = "SL5";
            GenerateXamlSourceCodeLineInfo = true;
            RenderCuesInPopup = true;
        }

        public bool CheckForUpdates { get; set; }

        public string BuildConfiguration { get; set; }

        public bool GenerateXamlSourceCodeLineInfo { get; set; }

        public bool RenderCuesInPopup { get; set; }
    }
}
