/*
 * Static helper over two private int locations that only the static constructor writes, with zero.
 * Each CopyVolatile overload overwrites the referenced variable with a volatile read of
 * _locationA, then volatile-writes the result to _locationB, so in effect it zeroes the variable.
 * ClearArray zeroes array elements through Array.Clear.
 */
using System;
using System.Threading;

internal static class VolatileCopier
{
    private static int _locationA;
    private static int _locationB;

    #region Constructors

    static VolatileCopier()
    {
        _locationA = 0;
        _locationB = 0;
    }

    #endregion

    #region Methods

    public static void CopyVolatile(ref byte address)
    {
        address = (byte) Volatile.Read(ref _locationA);
        Volatile.Write(ref _locationB, address);
    }

    public static void CopyVolatile(ref int address)
    {
        address = Volatile.Read(ref _locationA);
        Volatile.Write(ref _locationB, address);
    }
    
    public static void CopyVolatile(ref long address)
    {
        address = Volatile.Read(ref _locationA);
        Volatile.Write(ref _locationB, (int)address);
    }
    
    public static void CopyVolatile(ref char address)
    {
        address = (char) Volatile.Read(ref _locationA);
        Volatile.Write(ref _locationB, address);
    }

    public static void ClearArray(Array address, int offset, int length)
    {
        Array.Clear(address, offset, length);
    }

    public static void ClearArray(Array address)
    {
        // Clears GetLength(0) elements from index 0, which is the whole array when it is
        // one-dimensional.
        ClearArray(address, 0, address.GetLength(0));
    }
    #endregion
}
