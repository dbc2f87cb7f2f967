/*
 * Struct handle that pairs an id with the ResourcePool that issued it, so disposing it, usually in
 * a using block, calls RemoveId on that pool. Two leases are equal when the ids match and the pool
 * is the same reference.
 */
using System;

/// <summary>
/// Helper structure to hold a lease in using statements, when it is disposed it hands itself back to its pool
/// </summary>
internal struct ResourceLease : IEquatable<ResourceLease>, IDisposable
{
    private int id;
    private ResourcePool iim;

    internal ResourceLease(int id, ResourcePool iim)
    {
        this.id = id;
        this.iim = iim;
    }
    #region IDisposable Implementaiton
    public void Dispose()
    {
        // A default-constructed lease has no pool, so disposing it does nothing.
        if (iim != null)
        {
            iim.RemoveId(this);
        }
    }
    #endregion
    #region IEquatable<ResourceLease> Implementaiton
    public bool Equals(ResourceLease other)
    {
        // Casting to object skips any == overload on ResourcePool and compares by reference.
        return this.id == other.id && (object)this.iim == (object)other.iim;
    }
    #endregion

    public static bool operator ==(ResourceLease first, ResourceLease other)
    {
        return first.Equals(other);
    }
    public static bool operator !=(ResourceLease first, ResourceLease other)
    {
        return !first.Equals(other);
    }
    public override int GetHashCode()
    {
        // A null pool hashes as 0, so default(ResourceLease) hashes to 0.
        return id.GetHashCode() ^ (iim == null ? 0 : iim.GetHashCode());
    }
    public override bool Equals(object o)
    {
        if (!(o is ResourceLease))
        {
            return false;
        }
        return this.Equals((ResourceLease)o);
    }
}
