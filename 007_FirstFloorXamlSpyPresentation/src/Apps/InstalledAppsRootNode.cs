/*
 * Root explorer node with one InstalledAppsNode for each of the owner's app managers that handles
 * Windows Store or Silverlight. When there are none, it shows a single no-apps text node instead.
 */
using FirstFloor.XamlSpy.Platforms;
using FirstFloor.XamlSpy.Presentation.Media;
using System.Collections.Generic;
using System.Linq;

namespace FirstFloor.XamlSpy.Presentation.Apps {
  public class InstalledAppsRootNode : IconNode, IRootNode {
    AppsViewModel apps;

    public InstalledAppsRootNode( ExplorerViewModel owner )
      : base( owner ) {
      DisplayName  = CoreLanguage.Common.InstalledApps;
      Icon         = owner.GetIcon( IconNames.Applications );
      IconExpanded = owner.GetIcon( IconNames.FolderOpened );
      // The apps view model is captured once, but its managers are read again each time the
      // children load.
      apps = owner.Apps;
    }

    protected override IEnumerable<Node> LoadNodes() {
      // Only the Windows Store and Silverlight managers (those that list installed apps) are
      // listed, ordered by the platform enum value.
      var managers = apps.AppManagers.Where( item => item.Platform == Platform.WindowsStore || item.Platform == Platform.Silverlight ).OrderBy( item => item.Platform )
                           .ToArray();
      if( managers.Length == 0 ) {
        yield return new TextNode( CoreLanguage.Common.NoApps );
        yield break;
      }

      foreach( var item in managers ) {
        yield return new InstalledAppsNode( Owner, item );
      }
    }
  }
}
