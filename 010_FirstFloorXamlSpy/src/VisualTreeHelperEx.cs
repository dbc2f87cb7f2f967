/*
 * Provides tree helpers for the inspector. These include stable ids for DependencyObjects, lookup
 * from an id back to its object, parent walking, the focused element, and the starting roots of
 * the tree. GetId stores the id on the object as an attached string property and records the
 * object in a static dictionary, so GetId and GetObject form a round trip. GetRootObjects is a
 * lazy iterator that yields the current window's content root followed by whatever
 * GetPopupElements returns.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace FirstFloor.XamlSpy
{
    public static class VisualTreeHelperEx
    {
        /// <summary>
        /// Stores the id as a string on the object itself, so asking again for the same object
        /// returns the same Guid.
        /// </summary>
        private static readonly DependencyProperty IdProperty = DependencyProperty.RegisterAttached("Id", typeof(string), typeof(VisualTreeHelperEx), null);
        /// <summary>
        /// Maps each id handed out to its object. Entries are only ever added, so every object that
        /// has been given an id stays referenced here.
        /// </summary>
        private static Dictionary<Guid, DependencyObject> knownObjects = new Dictionary<Guid, DependencyObject>();

        public static Guid GetId(DependencyObject o)
        {
            if (o == null) { throw new ArgumentNullException("o"); }

            Guid result;
            string id = (string)o.GetValue(IdProperty);
            // On the first call a new Guid is created, written onto the object and registered.
            // Later calls only parse the stored string and do not touch the dictionary.
            if (id == null)
            {
                result = Guid.NewGuid();
                o.SetValue(IdProperty, result.ToString());
                knownObjects[result] = o;
            }
            else
            {
                result = new Guid(id);
            }
            return result;
        }

        public static DependencyObject GetObject(Guid id)
        {
            DependencyObject o;
            // An unknown id returns null instead of throwing.
            if (knownObjects.TryGetValue(id, out o))
            {
                return o; 
            }
            return null;
        }

        public static DependencyObject GetParent(DependencyObject o)
        {
            // When there is no visual parent, the lookup falls back to the popup path.
            DependencyObject result = VisualTreeHelper.GetParent(o);
            if (result == null)
            {
                return GetParentPopup(o);
            }
            return result;
        }

        private static DependencyObject GetParentPopup(DependencyObject o)
        {
            // NOTE: Not supported in Win 8
            return null;
        }

        private static Window GetWindow(DependencyObject o)
        {
            // NOTE: Not supported in Win 8
            return Window.Current;
        }

        public static IEnumerable<Popup> GetPopupElements(bool includeEmbedded)
        {
            // NOTE: Not supported in Win 8
            yield break;
        }

        public static IEnumerable<Popup> GetPopupElements(Window window, bool includeEmbedded)
        {
            // NOTE: Not supported in Win 8
            yield break;
        }

        public static IEnumerable<DependencyObject> GetRootObjects()
        {
            // Get core root (application window/page)
            if (Window.Current != null && Window.Current.Content != null)
            {
                yield return Window.Current.Content.Root();

                foreach (var p in GetPopupElements(false))
                {
                    yield return p;
                }
            }

        }

        public static FrameworkElement GetFocusedElement()
        {
            // The as-cast returns null when nothing has focus or when the focused object is not a
            // FrameworkElement.
            return FocusManager.GetFocusedElement() as FrameworkElement;
        }
    }
}
