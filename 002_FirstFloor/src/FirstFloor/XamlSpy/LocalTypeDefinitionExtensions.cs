namespace FirstFloor.XamlSpy
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Markup;
    using FirstFloor.XamlSpy.Services;
    using FirstFloor.XamlSpy.Services.Members;

    /// <summary>
    /// Implements helper methods for <see cref="TypeDefinition"/> class.
    /// </summary>
    static class LocalTypeDefinitionExtensions
    {
        /// <summary>
        /// Cache from a clr-namespace string to the XML namespace chosen for it, shared by all
        /// types and filled lazily by GetXmlns. It is a plain Dictionary with no locking, so
        /// callers are expected to stay on one thread.
        /// </summary>
        private static Dictionary<string, string> xmlnsMap = new Dictionary<string, string>();

        /// <summary>
        /// Returns a value indicating whether type definition has the specified feature.
        /// </summary>
        /// <param name="typeDef">Object to operate on. Cannot be null.</param>
        /// <param name="feature">Feature to check.</param>
        /// <returns>True if the specified feature is found; otherwise false.</returns>
        public static bool HasFeature(this LocalTypeDefinition typeDef, TypeDefinitionFeatures feature)
        {
            if (typeDef == null)
            {
                throw new System.ArgumentNullException("typeDef");
            }
            // Any overlap counts, so passing a combination of flags returns true when at least one
            // of them is set, not all of them.
            return (typeDef.Features & feature) > 0;
        }

        /// <summary>
        /// Returns a member with the specified name - either a defined member, or an attached member supported by
        /// this type. Throws exception if member is not found.
        /// </summary>
        /// <param name="typeDef">Object to operate on. Cannot be null.</param>
        /// <param name="memberName">Member name to search for.</param>
        /// <param name="requiresDependencyProperty">True to require that a dependency property is attached to the specified member; otherwise false.</param>
        /// <returns>Member definition instance; otherwise exception is thrown.</returns>
        public static LocalMemberDefinition GetDefinedOrAttachedMemberDefinition(this LocalTypeDefinition typeDef, string memberName, bool requiresDependencyProperty = false)
        {
            LocalMemberDefinition memberDef;
            if (!typeDef.TryGetDefinedOrAttachedMemberDefinition(memberName, out memberDef))
            {
                // A missing member and a member that exists but does not apply to this type both
                // end up here, because the Try method returns false in both cases.
                throw new System.NotSupportedException(TextFormatter.Format("Member {0} not found or not supported", memberName));
            }
            // This check runs only after lookup succeeds, so a missing member always raises
            // NotSupportedException, never this exception.
            if (requiresDependencyProperty && memberDef.DependencyProperty == null)
            {
                throw new System.Exception(TextFormatter.Format("No dependency property found for member {0}", memberName));
            }
            return memberDef;
        }

        /// <summary>
        /// Returns a member with the specified name - either a defined member, or an attached member supported by
        /// this type.
        /// </summary>
        /// <param name="typeDef">Object to operate on. Cannot be null.</param>
        /// <param name="memberName">Member name to search for.</param>
        /// <param name="memberDef">Member definition, or null if member is not found.</param>
        /// <returns>True if the member definition is found; otherwise false.</returns>
        public static bool TryGetDefinedOrAttachedMemberDefinition(this LocalTypeDefinition typeDef, string memberName, out LocalMemberDefinition memberDef)
        {
            if (typeDef == null)
            {
                throw new System.ArgumentNullException("typeDef");
            }
            // Members defined on the type or inherited by it take precedence. Attached members are
            // only consulted when no member of that name exists.
            memberDef = typeDef.GetMemberDefinition(memberName);
            if (memberDef == null)
            {
                ObjectMemberService service = ServiceProvider.GetService<ObjectMemberService>();
                memberDef = service.GetAttachedMemberDefinition(memberName);
                // An attached member counts only when this type can be assigned to the attached
                // target type. Otherwise the lookup fails even though a definition was found.
                if (memberDef != null && !memberDef.AttachedTargetTypeDefinition.Type.IsAssignableFromEx(typeDef.Type))
                {
                    return false;
                }
            }
            return memberDef != null;
        }

        /// <summary>
        /// Returns a collection of base types contained in type chain of the specified type.
        /// </summary>
        /// <param name="typeDef">Type definition.</param>
        /// <returns>Collection of base type definitions.</returns>
        public static IEnumerable<LocalTypeDefinition> GetBaseTypeDefinitions(this LocalTypeDefinition typeDef)
        {
            if (typeDef == null)
            {
                // The parameter name passed here is "type", not "typeDef".
                throw new System.ArgumentNullException("type");
            }
            // The chain starts at the base type, so the type itself is never part of the result.
            // For a type with no base type the sequence is empty.
            typeDef = typeDef.BaseTypeDefinition;
            while (typeDef != null)
            {
                yield return typeDef;
                typeDef = typeDef.BaseTypeDefinition;
            }
        }

        /// <summary>
        /// Converts the specified type definition instance to a serializable data contract.
        /// </summary>
        /// <param name="typeDef">Type definition instance to convert.</param>
        /// <returns>Serializable data contract.</returns>
        public static _TypeDefinition Serialize(this LocalTypeDefinition typeDef)
        {
            if (typeDef == null)
            {
                throw new System.ArgumentNullException("type");
            }

			// initialize member service
			typeDef.Type.GetMemberService();

            // BaseTypeIds lists the nearest base type first and the root last, matching the order
            // of GetBaseTypeDefinitions.
            return new _TypeDefinition
            {
                AssemblyFullName = typeDef.Assembly.FullName,
                Id = typeDef.Id,
                BaseTypeIds = typeDef.GetBaseTypeDefinitions().Select(t => t.Id).ToArray(),
                Features = typeDef.Features,
                Name = typeDef.Name,
                Namespace = typeDef.Namespace,
                StandardValues = typeDef.StandardValues,
                StandardValuesExclusive = typeDef.StandardValuesExclusive
            };
        }

        /// <summary>
        /// Returns the XML namespace of the specified type definition, using the assembly's xmlns definitions where available.
        /// </summary>
        /// <param name="typeDef">Object to operate on. Cannot be null.</param>
        /// <returns>XML namespace.</returns>
        public static string GetXmlns(this LocalTypeDefinition typeDef)
        {
            if (typeDef == null)
            {
                throw new System.ArgumentNullException("typeDef");
            }
            // The short assembly name is used, so version, culture and key token do not affect the
            // clr-namespace key.
            string assemblyName = new AssemblyName(typeDef.Assembly.FullName).Name;
            string clrXmlns = CreateXmlns(typeDef.Namespace, assemblyName);
            string xmlns;
            // The first call for a given assembly stores every xmlns definition that assembly
            // declares. Later types from the same assembly usually resolve from the cache.
            if (!xmlnsMap.TryGetValue(clrXmlns, out xmlns))
            {
                xmlns = clrXmlns;
                // The raw clr-namespace is stored as a fallback before the attributes are scanned.
                // A namespace with no XmlnsDefinition keeps that form.
                xmlnsMap[clrXmlns] = xmlns;
                foreach (XmlnsDefinitionAttribute definition in System.Attribute.GetCustomAttributes(typeDef.Assembly, typeof(XmlnsDefinitionAttribute)).OfType<XmlnsDefinitionAttribute>())
                {
                    string definitionXmlns = CreateXmlns(definition.ClrNamespace, assemblyName);
                    string existing;
                    // Once a CLR namespace maps to the WPF presentation namespace, later
                    // definitions never overwrite it. Other mappings are replaced in attribute
                    // order, so the last one wins.
                    if (!xmlnsMap.TryGetValue(definitionXmlns, out existing) || existing != "http://schemas.microsoft.com/winfx/2006/xaml/presentation")
                    {
                        xmlnsMap[definitionXmlns] = definition.XmlNamespace;
                        if (clrXmlns == definitionXmlns)
                        {
                            // Only the definition matching the requested type's own CLR namespace
                            // changes the return value. Other definitions only fill the cache.
                            xmlns = definition.XmlNamespace;
                        }
                    }
                }
            }
            return xmlns;
        }

        /// <summary>
        /// Creates a clr-namespace XML namespace for the specified namespace and assembly.
        /// </summary>
        /// <param name="clrNamespace">CLR namespace.</param>
        /// <param name="assemblyName">Assembly name.</param>
        /// <returns>XML namespace.</returns>
        private static string CreateXmlns(string clrNamespace, string assemblyName)
        {
            // Example: namespace "A.B" in assembly "C" gives "clr-namespace:A.B;assembly=C".
            return "clr-namespace:" + clrNamespace + ";assembly=" + assemblyName;
        }
    }
}
