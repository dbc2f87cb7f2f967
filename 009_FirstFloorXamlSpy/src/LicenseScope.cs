/// <summary>
/// Kinds of license, numbered from one; LicenseSettings turns each into display text.
/// </summary>
internal enum LicenseScope
{
    Evaluation = 1,
    Personal = 2,
    Professional = 3,
}
