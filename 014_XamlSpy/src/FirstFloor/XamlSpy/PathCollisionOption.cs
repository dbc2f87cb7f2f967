/*
 * Four choices when a path already exists: unique name, replace, fail, open.
 */
namespace FirstFloor.XamlSpy
{
    public enum PathCollisionOption
    {
        GenerateUniqueName = 0,
        ReplaceExisting = 1,
        FailIfExists = 2,
        OpenIfExists = 3
    }
}
