/// <summary>
/// A setting that <see cref="FieldValueSource"/> lists from its public fields; no caller uses a
/// member of it.
/// </summary>
internal sealed class SettingItem
{
}
