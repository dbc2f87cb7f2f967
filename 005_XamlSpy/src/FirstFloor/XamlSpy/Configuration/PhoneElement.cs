/*
 * Holds one target device name. It starts null and is omitted when saved.
 */
namespace FirstFloor.XamlSpy.Configuration
{
    public class PhoneElement
    {
        public PhoneElement()
        {
            TargetDevice = null;
        }

        public string TargetDevice { get; set; }
    }
}
