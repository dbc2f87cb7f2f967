using System;

namespace FirstFloor.XamlSpy.Services
{
  /// <summary>
  /// Names a folder or file of an isolated storage store that was created, changed or deleted.
  /// </summary>
  public class PathChangedEventArgs
    : EventArgs
  {
    public PathChangedEventArgs(int storeType, string path)
    {
      this.StoreType = storeType;
      this.Path = path;
    }

    public int StoreType { get; private set; }

    public string Path { get; private set; }
  }
}
