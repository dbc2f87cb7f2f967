using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace FirstFloor.XamlSpy.Windows.Forms
{
    /// <summary>
    /// Sites a property grid in itself, so that the grid's editors find the services it provides
    /// (the property value UI service).
    /// </summary>
    internal sealed class PropertyGridSite : ISite
    {
        private readonly CustomPropertyGrid grid;

        public PropertyGridSite(CustomPropertyGrid grid)
        {
            this.grid = grid;
        }

        public IComponent Component
        {
            get { return this.grid; }
        }

        public IContainer Container
        {
            get { return null; }
        }

        public bool DesignMode
        {
            get { return false; }
        }

        public string Name { get; set; }

        /// <summary>
        /// The grid asks its site for services: only the property value UI service comes from the
        /// grid (anything else would be asked of this site again).
        /// </summary>
        public object GetService(Type serviceType)
        {
            return serviceType == typeof(IPropertyValueUIService) ? ((IServiceProvider)this.grid).GetService(serviceType) : null;
        }
    }
}
