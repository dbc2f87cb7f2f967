/*
 * Three element operation kinds, where Insert is the zero default.
 */
namespace FirstFloor.XamlSpy
{
    public enum XElementOperationType
    {
        Insert,
        Delete,
        Move
    }
}
