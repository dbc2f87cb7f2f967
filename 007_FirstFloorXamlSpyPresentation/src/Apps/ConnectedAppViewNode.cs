/*
 * Abstract base for icon nodes that show one connected client, holding that client for subclasses
 * to read.
 */
using FirstFloor.XamlSpy.Platforms;

namespace FirstFloor.XamlSpy.Presentation.Apps {

  public abstract class ConnectedAppViewNode : IconNode {
    public ConnectedAppViewNode( IHierarchicalViewModel owner, Client client )
      : base( owner ) {
      Client = client;
    }

    protected Client Client {
      get;
      private set;
    }
  }
}
