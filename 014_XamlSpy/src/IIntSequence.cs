/// <summary>
/// Enumerator-like contract: advance with MoveNext, read with GetCurrent, start over with Reset;
/// items come back as object.
/// </summary>
internal interface IIntSequence
{
    bool MoveNext();

    object GetCurrent();

    void Reset();
}
