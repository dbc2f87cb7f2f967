using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Path = System.Windows.Shapes.Path;

namespace FirstFloor.XamlSpy.UI.Controls {

    /// <summary>
    /// A control whose template ships in this assembly, under the given name (for example
    /// "Classic/TabControl.xaml"); the template is applied at once. Storyboards in the template
    /// root's resources are bound to the parts their animations name, so they start with Begin().
    /// </summary>
    public abstract class ControlBase : Control {

        protected ControlBase(string templateName) {
            using (Stream stream = typeof(ControlBase).Assembly.GetManifestResourceStream(templateName)) {
                if (stream == null) {
                    throw new InvalidOperationException("Template not found: " + templateName);
                }
                Template = (ControlTemplate)XamlReader.Load(stream);
            }
            ApplyTemplate();
            var root = VisualTreeHelper.GetChildrenCount(this) > 0 ? VisualTreeHelper.GetChild(this, 0) as FrameworkElement : null;
            if (root != null) {
                foreach (object key in new System.Collections.ArrayList(root.Resources.Keys)) {
                    var storyboard = root.Resources[key] as Storyboard;
                    if (storyboard == null) {
                        continue;
                    }
                    if (storyboard.IsFrozen) {
                        storyboard = storyboard.Clone();
                        root.Resources[key] = storyboard;
                    }
                    foreach (Timeline timeline in storyboard.Children) {
                        string name = Storyboard.GetTargetName(timeline);
                        if (name != null) {
                            Storyboard.SetTarget(timeline, (DependencyObject)GetTemplateChild(name));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// How far the pointer moved since the button went down.
    /// </summary>
    public class DraggingEventArgs : EventArgs {

        public DraggingEventArgs(Point delta) {
            Delta = delta;
        }

        public Point Delta { get; private set; }
    }

    /// <summary>
    /// Creates an element from XAML; a Path gets the given geometry as its data.
    /// </summary>
    internal static class ElementFactory {

        public static FrameworkElement Load(string xaml, string pathData) {
            var element = (FrameworkElement)XamlReader.Parse(xaml);
            var path = element as Path;
            if (path != null) {
                path.Data = Geometry.Parse(pathData);
            }
            return element;
        }
    }
}
