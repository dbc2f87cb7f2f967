/*
 * Four operation kinds, adding Update, where Insert is the zero default.
 */
namespace FirstFloor.XamlSpy
{
    public enum XOperationType
    {
        Insert,
        Delete,
        Update,
        Move
    }
}
