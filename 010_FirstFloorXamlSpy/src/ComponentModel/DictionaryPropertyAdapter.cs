/*
 * Presents the entries of any IDictionary as read-only pseudo-properties.
 * GetNonDefaultPropertyValues lists them under member keys built by CreateMemberKey.
 * GetPropertyValue turns such a name back into a key with TryParseMemberKey before indexing the
 * dictionary. Setting a value always throws.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;

namespace FirstFloor.XamlSpy.ComponentModel
{
    class DictionaryPropertyAdapter : PropertyAdapterBase
    {
        /// <summary>
        /// An iterator, so the ArgumentException for a non-dictionary object surfaces on the first
        /// MoveNext, not when the method is called.
        /// </summary>
        public override IEnumerable<PropertyValue> GetNonDefaultPropertyValues(ObjectIdentifier ownerId, object o, bool includeAttached)
        {
            var dictionary = ToDictionary(o);
            var resourceDictionary = dictionary as Windows.UI.Xaml.ResourceDictionary;
            // A ResourceDictionary with merged dictionaries yields this extra entry first, before
            // any keyed entry.
            if (resourceDictionary != null && resourceDictionary.MergedDictionaries.Count > 0)
            {
                yield return new PropertyValue
                {
                    PropertyName = "MergedDictionaries",
                    Value = CreateObjectInfo(resourceDictionary.MergedDictionaries.GetType(), ownerId, "MergedDictionaries")
                };
            }

            int i = 0;
            foreach (DictionaryEntry entry in dictionary)
            {
                // Keys of any type become strings through ToString.
                string key = entry.Key.ToString();
                string name = CreateMemberKey(key);

                PropertyValue pv;
                if (TryCreateNonDefaultPropertyValue(ownerId, name, entry.Value, null, false, out pv))
                {
                    yield return pv;
                }

                // The counter includes entries that produced no value; example: with 500 entries,
                // only the first 101 in enumeration order are examined.
                if (++i == 101)
                {
                    break;
                }
            }
        }

        public override object GetPropertyValue(object o, string propertyName)
        {
            var dictionary = ToDictionary(o);
            var resourceDictionary = dictionary as Windows.UI.Xaml.ResourceDictionary;
            // For a dictionary that is not a ResourceDictionary, this name falls through to
            // ordinary key parsing.
            if (propertyName == "MergedDictionaries")
            {
                if (resourceDictionary != null)
                {
                    return resourceDictionary.MergedDictionaries;
                }
            }

            string key;
            if (!TryParseMemberKey(propertyName, out key))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid key '{0}'", propertyName));
            }

            // The parsed string itself is the lookup key.
            return dictionary[key];
        }

        public override void SetPropertyValue(object o, string propertyName, string value)
        {
            throw new NotSupportedException("Setting dictionary members not supported");
        }

        IDictionary ToDictionary(object o)
        {
            var dictionary = o as IDictionary;
            if (dictionary == null)
            {
                throw new ArgumentException("Object does not implement IDictionary");
            }

            return dictionary;
        }
    }
}
