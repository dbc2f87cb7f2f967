/*
 * Narrows the host address drop-down to public addresses. It supplies
 * HostAddress.GetPublicAddresses as the standard values and inherits everything else from
 * HostAddressConverter.
 */
using System.Collections;
using System.ComponentModel;
using FirstFloor.XamlSpy.Networking;

namespace FirstFloor.XamlSpy.VisualStudio.Settings
{
    public class PublicHostAddressConverter : HostAddressConverter
    {
        public PublicHostAddressConverter()
        {
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The cast needs the returned list to implement ICollection; otherwise it throws at
            // run time.
            return new TypeConverter.StandardValuesCollection((ICollection) (HostAddress.GetPublicAddresses()));
        }
    }
}
