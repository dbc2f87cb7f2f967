/*
 * Builds and resolves identifiers that point to an object by scheme and key, optionally followed
 * by a slash-separated member path. Resolving asks the resolver registered for the scheme for the
 * keyed object. It then reads each member in the path in turn, through the member service of the
 * current value.
 */
using System;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Members;

namespace FirstFloor.XamlSpy
{
    internal static class _ObjectIdentifierExtensions
    {
        public static _ObjectIdentifier AddToMemberPath(this _ObjectIdentifier id, string name)
        {
            if (id == null)
                throw new ArgumentNullException("id");
            if (name == null)
                throw new ArgumentNullException("name");
            string memberPath = name;
            // Returns a new identifier and leaves id unchanged; for example, path Content plus
            // Foreground gives Content/Foreground.
            if (id.MemberPath != null)
                memberPath = id.MemberPath + "/" + name;
            return new _ObjectIdentifier
            {
                Scheme = id.Scheme,
                Key = id.Key,
                MemberPath = memberPath
            };
        }

        public static object Resolve(this _ObjectIdentifier id, bool raiseNotFoundException = false)
        {
            if (id == null)
                throw new ArgumentNullException("id");
            var resolver = ServiceProvider.GetService<IObjectResolver>(id.Scheme);
            object value = resolver.ResolveObject(id.Key);
            if (value != null && id.MemberPath != null)
            {
                // follow the the member path, if any
                string[] path = id.MemberPath.Split('/');
                foreach (var property in path)
                {
                    var memberService = value.GetMemberService();
                    // Reading stops at the first member that cannot be read, leaving value as that
                    // lookup set it.
                    if (!memberService.TryGetValue(value, property, out value))
                        break;
                }
            }
            if (value == null && raiseNotFoundException)
                throw new ArgumentException(TextFormatter.Format("Could not find object {0}", id));
            return value;
        }
    }
}
