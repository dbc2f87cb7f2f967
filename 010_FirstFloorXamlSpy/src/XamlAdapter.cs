/*
 * Applies a batch of edits to a live element tree, resolving each edit's element path from the
 * parent passed to the constructor. For each XOperationSet, Apply finds the element and sets the
 * listed properties through an ObjectBuilder. It then applies insert, delete and move operations
 * to the element's content property, but only when that content is an IList. A missing element, a
 * missing content property, a bad index or a type mismatch throws ArgumentException, and sets
 * already processed stay applied. ApplyElementsToList checks every existing element against the
 * unchanged list before making any change, then runs the operations in order against the list as
 * it changes.
 */
using System;
using System.Collections;
using System.Globalization;
using FirstFloor.XamlSpy.ComponentModel;
using Windows.UI.Xaml;


namespace FirstFloor.XamlSpy
{
    internal class XamlAdapter
    {
        /// <summary>
        /// The root against which every XOperationSet.ElementPath is resolved.
        /// </summary>
        private DependencyObject parent;

        public XamlAdapter(DependencyObject parent)
        {
            this.parent = parent;
        }

        public void Apply(XOperationSet[] sets)
        {
            foreach (XOperationSet set in sets)
            {
                // invoke the element given in the set
                var targetElement = parent.Select(set.ElementPath) as DependencyObject;
                // A path that resolves to something that is not a DependencyObject also gives null
                // here, and so throws the same error.
                if (targetElement == null)
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Could not find object {0}", set.ElementPath));
                }
                IPropertyAdapter adapter = PropertyAdapters.GetPropertyAdapter(targetElement);

                // if there are property setters, set the value on the instance
                if (set.PropertySetters != null)
                {
                    // Gathers all the setters for the element's runtime type, then applies them to
                    // the existing instance in one step.
                    ObjectBuilder builder = new ObjectBuilder(targetElement.GetType());
                    foreach (XPropertySetter setter in set.PropertySetters)
                    {
                        builder.SetProperty(setter);
                    }
                    builder.ApplyToInstance(targetElement);
                }

                // check if there are some element operations
                if (set.ElementOperations != null && set.ElementOperations.Length > 0)
                {
                    // find the content property
                    string contentPropertyName = adapter.GetContentPropertyName(targetElement);
                    if (contentPropertyName == null)
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "No content property found for object {0}", set.ElementPath));
                    }

                    // get the content property value
                    object contentPropertyValue = adapter.GetPropertyValue(targetElement, contentPropertyName);
                    // When the content property's value is not an IList, such as single-child
                    // content, the element operations are skipped without an error.
                    IList list = contentPropertyValue as IList;
                    if (list != null)
                    {
                        ApplyElementsToList(list, set);
                    }
                }
            }
        }

        private void ApplyElementsToList(IList target, XOperationSet set)
        {
            // holds the elements that should be removed or moved
            object[] elements = new object[set.ElementOperations.Length];

            // first find all the objects to work with
            for (int i = 0; i < elements.Length; i++)
            {
                var op = set.ElementOperations[i];
                // A Move finds its element at OldIndex, and Index is used only later as the
                // destination.
                int index = op.Index;
                if (op.Type == XElementOperationType.Move)
                {
                    index = op.OldIndex;
                }
                if (op.Type != XElementOperationType.Insert)
                {
                    if (index >= target.Count)
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Could not find element at index {0} of {1}" ,index, set.ElementPath));
                    }
                    object o = target[index];

                    if (o == null)
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Element at index {0} of {1} is null" ,index, set.ElementPath));
                    }
                    // Compares the short type name without its namespace, so a Button instance
                    // matches an op.Name of "Button".
                    string typeName = o.GetType().Name;
                    if (typeName != op.Name)
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Expected element {0} at index {1} of {2}, found {3} instead"  , op.Name, index, set.ElementPath, typeName));
                    }
                    elements[i] = o;
                }
            }

            // .. now execute the operations.
            for (int i = 0; i < elements.Length; i++)
            {
                var op = set.ElementOperations[i];
                if (op.Type == XElementOperationType.Delete)
                {
                    // Removes by reference, not by index, so earlier operations that shifted
                    // positions do not change which item is deleted.
                    target.Remove(elements[i]);
                }
                else if (op.Type == XElementOperationType.Insert)
                {
                    object o = XamlReaderEx.LoadXaml(op.Xml);
                    // The index counts against the list as already changed by the earlier
                    // operations in this set.
                    target.Insert(op.Index, o);
                }
                else if (op.Type == XElementOperationType.Move)
                {
                    // The element is removed first, so op.Index counts against the shortened list.
                    // For example, moving A from OldIndex 0 to Index 2 in [A,B,C] gives [B,C],
                    // then [B,C,A].
                    target.Remove(elements[i]);
                    target.Insert(op.Index, elements[i]);
                }
            }
        }
    }
}
