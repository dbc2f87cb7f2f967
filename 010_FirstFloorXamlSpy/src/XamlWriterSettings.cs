/*
 * These are the serialization options, with defaults of no default values and a limit of 250
 * framework elements.
 */
namespace FirstFloor.XamlSpy
{
    public class XamlWriterSettings
    {
        public XamlWriterSettings()
        {
            IncludeDefaultValues = false;
            MaxFrameworkElementCount = 250;
        }

        public bool IncludeDefaultValues { get; set; }
        public int MaxFrameworkElementCount { get; set; }
    }
}
