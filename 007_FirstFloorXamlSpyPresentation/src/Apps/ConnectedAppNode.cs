/*
 * Builds the explorer tree entry for one connected client. The node is named after the client and
 * takes an icon for the client's platform. Its children are produced lazily, one node for each
 * capability flag the client reports. Its property grid lists the client's name, platform,
 * platform version, device type and remote endpoint, using static property definitions.
 */
using FirstFloor.XamlSpy.ComponentModel;
using FirstFloor.XamlSpy.Platforms;
using FirstFloor.XamlSpy.Presentation.Automation;
using FirstFloor.XamlSpy.Presentation.Media;
using FirstFloor.XamlSpy.Presentation.Performance;
using FirstFloor.XamlSpy.Presentation.Sensors;
using FirstFloor.XamlSpy.Presentation.Storage;
using FirstFloor.XamlSpy.Presentation.UserInterface;
using System.Collections.Generic;

namespace FirstFloor.XamlSpy.Presentation.Apps {

  public class ConnectedAppNode : IconNode, IRootNode {
    public ConnectedAppNode( ExplorerViewModel owner, Client client )
      : base( owner ) {
      this.Client      = client;
      DisplayName = this.Client.Name;
      Icon        = owner.GetIcon( IconNames.GetIconNameForPlatform( client.Platform ) );
    }

    /// <summary>
    /// Static definitions are shared by every instance, so each node's property collection reuses
    /// the same definition objects rather than creating new ones per load.
    /// </summary>
    static readonly PropertyDefinition clientName     = PropertyDefinition.Create( CoreLanguage.Common.Name_256b, null, CategoryNames.General_623a, null, CoreLanguage.Common.DeviceName_5535 );
    static readonly PropertyDefinition platformType   = PropertyDefinition.Create( CoreLanguage.Common.Platform_b501, null, CategoryNames.General_623a, null, CoreLanguage.Common.PlatformType_fdec );
    static readonly PropertyDefinition platformVesion = PropertyDefinition.Create( CoreLanguage.Common.Version_25b9, null, CategoryNames.General_623a, null, CoreLanguage.Common.PlatformVersion_7275 );
    static readonly PropertyDefinition deviceVesion   = PropertyDefinition.Create( CoreLanguage.Common.DeviceType_7474, null, CategoryNames.Device_e133, null, CoreLanguage.He_783d );
    static readonly PropertyDefinition remoteEndpoint = PropertyDefinition.Create( CoreLanguage.Common.IPAddress_8dd7, null, CategoryNames.Device_e133, null, CoreLanguage.Common.LocalIPAddress_0ce6 );

    public Client Client {
      get;
      private set;
    }

    protected override IEnumerable<Node> LoadNodes() {
      // Capabilities are read once per enumeration. Children always come in the order storage,
      // performance, sensors, automation, user interface, each only when its flag is set. A client
      // reporting no flags yields no children.
      var capabilities = Client.GetCapabilities();


      if( (capabilities & ClientCapabilities.Storage) > 0 )
        yield return new StorageNode( Owner, Client );


      if( (capabilities & ClientCapabilities.Performance) > 0 )
        yield return new PerformanceNode( Owner, Client );

      if( (capabilities & ClientCapabilities.Sensors) > 0 )
        yield return new SensorsNode( Owner, Client );

      if( (capabilities & ClientCapabilities.Automation) > 0 )
        yield return new AutomationNode( Owner, Client );

      if( (capabilities & ClientCapabilities.UserInterface) > 0 )
        yield return new UserInterfaceNode( Owner, Client );
    }

    protected override PropertyCollection LoadProperties() {
      var result = new PropertyCollection();
      result.AddProperty( clientName, Client.Name );
      // The platform and version are turned into display text here, so the grid never shows the
      // raw enum or version object.
      result.AddProperty( platformType, DisplayNames.GetDisplayName( Client.Platform ) );
      result.AddProperty( platformVesion, DisplayNames.GetPlatformVersionDisplayName( Client.Platform, Client.PlatformVersion ) );
      // The value is one of two localized strings, chosen by IsRemoteDevice; this definition also
      // uses the first of them as its description text.
      result.AddProperty( deviceVesion, Client.IsRemoteDevice ? CoreLanguage.He_783d : CoreLanguage.She_77eb );
      result.AddProperty( remoteEndpoint, Client.RemoteEndPoint );
      return result;
    }
  }
}
