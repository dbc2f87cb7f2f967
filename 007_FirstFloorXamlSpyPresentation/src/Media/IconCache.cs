using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FirstFloor.XamlSpy.ApplicationServices;

namespace FirstFloor.XamlSpy.Presentation.Media
{
    /// <summary>
    /// The icons of the nodes, shared by the view models. A name is the key of an image resource
    /// of the host application, or, when it holds a '/', the path of an image in it. Each icon is
    /// looked up once; one that isn't there stays null.
    /// </summary>
    [Export]
    public class IconCache : IIconProvider
    {
        private readonly Dictionary<string, ImageSource> icons = new Dictionary<string, ImageSource>();

        public ImageSource GetIcon(string name)
        {
            if (name == null)
            {
                return null;
            }
            ImageSource icon;
            if (!this.icons.TryGetValue(name, out icon))
            {
                icon = LoadIcon(name);
                this.icons[name] = icon;
            }
            return icon;
        }

        private static ImageSource LoadIcon(string name)
        {
            var app = Application.Current;
            if (app == null)
            {
                return null;
            }
            if (name.IndexOf('/') < 0)
            {
                return app.TryFindResource(name) as ImageSource;
            }
            try
            {
                var icon = new BitmapImage(new Uri(name, UriKind.RelativeOrAbsolute));
                icon.Freeze();
                return icon;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
