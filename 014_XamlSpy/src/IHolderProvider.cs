/// <summary>
/// Supplies an IIntSequence for callers to walk.
/// </summary>
internal interface IHolderProvider
{
    IIntSequence GetSequence();
}
