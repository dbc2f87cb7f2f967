/*
 * Looks up the image to display for a given icon name.
 */
using System.Windows.Media;

namespace FirstFloor.XamlSpy.ApplicationServices {
    public interface IIconProvider {
        ImageSource GetIcon(string name);
    }
}
