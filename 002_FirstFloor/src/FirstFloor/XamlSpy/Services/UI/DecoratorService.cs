using System;
using System.Collections.Generic;
using System.Windows;

namespace FirstFloor.XamlSpy.Services.UI
{
    /// <summary>
    /// Provides access to window decorators.
    /// </summary>
    class DecoratorService : IBootstrapService
    {
        WindowDecorator defaultDecorator;

        /// <summary>
        /// As a bootstrap service, it creates the default decorator during initialization rather
        /// than on first use.
        /// </summary>
        public void Initialize()
        {
            GetDefaultDecorator();
        }

        /// <summary>
        /// Gets the default window decorator. If the default decorator has not yet been created, it will be created an initialized.
        /// </summary>
        public WindowDecorator GetDefaultDecorator()
        {
            // Created lazily without locking. Every caller shares this single instance.
            if (defaultDecorator == null)
            {
                defaultDecorator = new WindowDecorator();
            }
            return defaultDecorator;
        }

        /// <summary>
        /// Gets all registered window decorator instances.
        /// </summary>
        public IEnumerable<WindowDecorator> GetDecorators()
        {
            yield return GetDefaultDecorator();
        }

        /// <summary>
        /// Gets the window decorator for specified instance.
        /// </summary>
        public WindowDecorator GetDecorator(DependencyObject o)
        {
            // Only null is rejected. Every object gets the single default decorator.
            if (o == null)
                throw new ArgumentNullException("o");

            return GetDefaultDecorator();
        }
    }
}
