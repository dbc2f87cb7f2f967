/*
 * Exposes the elements of an enumerable object as pseudo-properties named [0], [1] and so on,
 * using the key helpers of PropertyAdapterBase. Reading walks the enumeration up to the requested
 * position. Setting first builds a new element from the string or a default constructor. It then
 * appends that element through ICollection<T>.Add for the name [*], or replaces an element through
 * the IList<T> indexer. Removal calls IList<T>.RemoveAt, and all of these interfaces are found by
 * reflection on the runtime type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Windows.UI.Xaml;
using System.Linq;
using System.Globalization;

namespace FirstFloor.XamlSpy.ComponentModel
{
    internal class CollectionPropertyAdapter : PropertyAdapterBase
    {
        /// <summary>
        /// Throws ArgumentException for objects that are not enumerable, so the read members fail
        /// at once on them.
        /// </summary>
        private IEnumerable ToEnumerable(object o)
        {
            var e = o as IEnumerable;
            if (e == null)
                throw new ArgumentException("Object does not implement IEnumerable", "o");
            return e;
        }

        public override IEnumerable<PropertyValue> GetNonDefaultPropertyValues(ObjectIdentifier ownerId, object o, bool includeAttached)
        {
            var imemberIndex = 0;
            var enumerable = ToEnumerable(o);
            foreach (var memberValue in enumerable)
            {
                // The index advances for every element, including nulls that produce no entry, so
                // names keep their positions: for [null, 5] only "[1]" is returned.
                var memberName = CreateMemberKey(imemberIndex++);
                PropertyValue result;
                if (TryCreateNonDefaultPropertyValue(ownerId, memberName, memberValue, null, false, out result))
                    yield return result;
                // The check runs after the increment, so it stops once elements 0 to 100 have been
                // examined, and at most MaxMemberCount (101) entries come back.
                if(imemberIndex == MaxMemberCount)
                    yield break;
            }
        }

        public override object GetPropertyValue(object o, string propertyName)
        {
            var enumerable = ToEnumerable(o);
            int memberIndex;
            if (!TryParseIndexMember(propertyName, out memberIndex))
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid collection member index", propertyName));

            var imemberCount = 0;
            foreach (var memberValue in enumerable)
            {
                // This is a linear walk. An index past the end, or a negative one such as "[-1]",
                // finds no match and returns null, the same result as a null element.
                if (imemberCount++ == memberIndex)
                    return memberValue;
            }

            return null;
        }

        public override void SetPropertyValue(object o, string propertyName, string value)
        {
            var valueType = o.GetType();
            var valueTypeDef = TypeDefinition.GetTypeDefinition(valueType);
            var memberTypeDef = valueTypeDef.CollectionMemberTypeDefinition;
            if (memberTypeDef == null)
                throw new ArgumentException("Cannot set collection member; member type definition missing");

            // -1 marks append mode, which the name "[*]" selects; any other name must parse as a
            // bracketed integer.
            var memberIndex = -1;
            if (propertyName != "[*]" && !TryParseIndexMember(propertyName, out memberIndex))
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid collection member index", propertyName));

            object member;
            IConverter converter;
            // With a converter, the new element comes from the value string. Without one, the
            // string is ignored and a default-constructed instance is used instead.
            if (Converters.TryGetConverter(memberTypeDef.Type, out converter))
            {
                member = Deserialize(memberTypeDef, value);
            }
            else if (memberTypeDef.Type.CanInstantiate())
            {
                member = Activator.CreateInstance(memberTypeDef.Type);
            }
            else
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Could not create a member instance of type '{0}'", memberTypeDef.TypeFullName));
            }

            if (memberIndex == -1)
            {
                // This takes the first closed ICollection<T> the type implements and calls its Add
                // through reflection on the interface.
                var interfaceType = valueType.GetTypeInfo().ImplementedInterfaces
                    .Select(t => new { t, typeInfo = t.GetTypeInfo() })
                    .Where(a => a.typeInfo.IsGenericType && a.typeInfo.GetGenericTypeDefinition() == typeof(ICollection<>))
                    .Select(a => a.t.GetTypeInfo())
                    .FirstOrDefault();
                if (interfaceType == null)
                    throw new ArgumentException("Cannot add member to collection; collection doesn't implement interface ICollection<>");

                var methodInfo = interfaceType.DeclaredMethods.FirstOrDefault(m => m.Name == "Add");
                methodInfo.Invoke(o, new[] { member });
            }
            else
            {
                // Replacing needs IList<T>, because its Item indexer is set here with memberIndex
                // as the index argument.
                var interfaceType = valueType.GetTypeInfo().ImplementedInterfaces
                    .Select(t => new { t, typeInfo = t.GetTypeInfo() })
                    .Where(a => a.typeInfo.IsGenericType && a.typeInfo.GetGenericTypeDefinition() == typeof(IList<>))
                    .Select(a => a.t.GetTypeInfo())
                    .FirstOrDefault();
                if (interfaceType == null)
                    throw new ArgumentException("Cannot set collection member; collection doesn't implement interface IList<>");

                var pi = interfaceType.DeclaredProperties.FirstOrDefault(m => m.Name == "Item");
                pi.SetValue(o, member, new object[] { memberIndex });
            }
        }

        public override void RemoveProperty(object o, string propertyName)
        {
            int memberIndex;
            // An unparsable name raises NotSupportedException here, where the other members raise
            // ArgumentException.
            if (!TryParseIndexMember(propertyName, out memberIndex))
                throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Remove from collection failed; '{0}' is not a valid index", propertyName));

            var interfaceType = o.GetType().GetTypeInfo().ImplementedInterfaces
                .Select(t => new { t, typeInfo = t.GetTypeInfo() })
                .Where(a => a.typeInfo.IsGenericType && a.typeInfo.GetGenericTypeDefinition() == typeof(IList<>))
                .Select(a => a.t.GetTypeInfo())
                .FirstOrDefault();
            if (interfaceType == null)
                throw new ArgumentException("Cannot remove member from collection; collection doesn't implement interface IList<>");

            var m = interfaceType.DeclaredMethods.FirstOrDefault(i => i.Name == "RemoveAt");
            m.Invoke(o, new object[] { memberIndex });
        }
    }
}
