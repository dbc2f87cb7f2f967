using System.Collections.ObjectModel;
using System.Windows;

namespace FirstFloor.XamlSpy.Windows
{
    /// <summary>
    /// The templates of a <see cref="DataTypeTemplateSelector"/>.
    /// </summary>
    public class DataTemplateCollection : Collection<DataTemplate>
    {
    }
}
