/*
 * Base for the tool window controls. It paints a watermark background at construction and again on
 * every license change, and turns visibility changes into an overridable OnIsVisibleChanged call.
 * Subclasses override OnImportsSatisfied, which runs once MEF has filled their imports, including
 * ServiceProvider.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.XamlSpy.Presentation.Media;
using FirstFloor.XamlSpy.VisualStudio;

namespace FirstFloor.XamlSpy.Windows
{
    public abstract class XamlSpyControlBase : UserControl, IPartImportsSatisfiedNotification
    {
        public XamlSpyControlBase()
        {
            Initialize();
            // The license event is static, so every control instance is repainted when the license
            // changes.
            LicenseNotifier.LicenseChanged += new EventHandler(Initialize);
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(Initialize);
        }

        private void Initialize(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnIsVisibleChanged();
        }

        private void Initialize(object sender, EventArgs e)
        {
            Initialize();
        }

        private void Initialize()
        {
            Background = BrushHelper.CreateWatermark();
        }

        public virtual void OnImportsSatisfied()
        {
        }

        protected virtual void OnIsVisibleChanged()
        {
        }

        /// <summary>
        /// Filled by MEF composition; it stays null until the imports are satisfied.
        /// </summary>
        [Import]
        protected VSServiceProvider ServiceProvider { get; private set; }
    }
}
