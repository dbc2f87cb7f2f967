using System.Runtime.ConstrainedExecution;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// A native handle that is freed when it is released.
/// </summary>
internal sealed class SafeNativeHandle : SafeHandleZeroOrMinusOneIsInvalid
{
    #region Constructors

    /// <summary>
    /// Parameterless and private so the interop marshaller can build it; true means it owns the
    /// handle and frees it.
    /// </summary>
    private SafeNativeHandle()
        : base(true)
    {
    }

    #endregion

    #region Methods

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
    protected override bool ReleaseHandle()
    {
        // A false return signals that the release failed, which the runtime can report.
        return NativeMethods.UnsafeLocalFree(handle);
    }
    #endregion
}
