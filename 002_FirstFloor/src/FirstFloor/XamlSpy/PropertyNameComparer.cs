/*
 * Treats two member definitions as equal when their member names match, whatever else differs, so
 * collections using it keep one definition per name; null equals only null, and hashing a null
 * definition throws.
 */
using System;
using System.Collections.Generic;

namespace FirstFloor.XamlSpy
{
    internal class PropertyNameComparer : EqualityComparer<LocalMemberDefinition>
    {
        public override bool Equals(LocalMemberDefinition x, LocalMemberDefinition y)
        {
            // optimization: reference types exact match
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
                return false;
            // compare property names
            return x.MemberName == y.MemberName;
        }

        public override int GetHashCode(LocalMemberDefinition obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            return obj.MemberName.GetHashCode();
        }
    }
}
