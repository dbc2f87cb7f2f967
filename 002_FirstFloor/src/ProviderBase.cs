/// <summary>
/// The base of the settings pages' exported view models (<see cref="StringSequenceProvider"/>);
/// no caller uses a member of it.
/// </summary>
public abstract class ProviderBase
{
}
