/*
 * Defines an empty Content class with only a parameterless constructor.
 */
using System.Windows.Markup;
using FirstFloor.XamlSpy.Configuration;
using FirstFloor.XamlSpy.IO;
using NLog;

namespace FirstFloor.XamlSpy
{
    public class Content
    {
        public Content()
        {
        }
    }
}
