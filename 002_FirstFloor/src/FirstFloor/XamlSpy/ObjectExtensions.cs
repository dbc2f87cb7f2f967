using System;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Members;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Helpers over any object of the inspected application, and the member service and type
    /// definition of its type.
    /// </summary>
    internal static class ObjectExtensions
    {
        public static LocalTypeDefinition GetTypeDefinition(this Type type)
        {
            return LocalTypeDefinition.GetTypeDefinition(type);
        }

        public static IMemberService GetMemberService(this Type type)
        {
            return ServiceProvider.GetService<MemberServiceProvider>().GetMemberService(type);
        }

        public static LocalTypeDefinition GetTypeDefinition(this object o)
        {
            if (o == null)
                throw new ArgumentNullException("o");
            return LocalTypeDefinition.GetTypeDefinition(o.GetType());
        }

        public static IMemberService GetMemberService(this object o)
        {
            if (o == null)
                throw new ArgumentNullException("o");
            return o.GetType().GetMemberService();
        }

        /// <summary>
        /// Returns the object as T, and throws when it is not one.
        /// </summary>
        public static T Cast<T>(this object o)
        {
            if (!(o is T))
                throw new InvalidCastException(TextFormatter.Format("Object {0} is not of type {1}", o, typeof(T).GetDisplayName(true)));
            return (T)o;
        }
    }
}
