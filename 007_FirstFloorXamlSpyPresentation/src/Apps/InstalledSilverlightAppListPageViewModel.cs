/*
 * MEF-exported page view model that lists the installed apps of the imported Silverlight app
 * manager as app nodes sorted by name, and offers a run command. Once imports are satisfied, it
 * keeps the first SilverlightManager among the imported managers.
 */
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.Platforms;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;

namespace FirstFloor.XamlSpy.Presentation.Apps {
  [Export]
  public class InstalledSilverlightAppListPageViewModel : AppListPageViewModelBase, IPartImportsSatisfiedNotification {
    AppManager appManager;

    public InstalledSilverlightAppListPageViewModel() {
      DisplayName   = CoreLanguage.Common.AppList;
      ApplyCommand  = new DisplayableCommand {
        DisplayName = CoreLanguage.Common.RunApp ,
        Command = new RelayCommand( OK, CanOk )
      };
    }

    [ImportMany]
    AppManager[] AppManagers {
      get;
      set;
    }

    [Import]
    AddAppWizardViewModelBase AddAppWizardView {
      get;
      set;
    }

    protected override Node[] GetRootNodes() {
      // This returns null when no Silverlight manager was imported or before OnImportsSatisfied
      // has run.
      return appManager != null ? appManager.GetInstalledApps().OrderBy( item => item.Name ).Select(OK).ToArray() : null;
    }

    #region IPartImportsSatisfiedNotification Members

    public void OnImportsSatisfied() {
      appManager = AppManagers.OfType<SilverlightManager>().FirstOrDefault();
    }

    #endregion

    void OK( object parameter ) {
      // Activation is started without being awaited, so the wizard close request follows at once.
      ActivateSelectedAppAsync( appManager, true );
      AddAppWizardView.OnRequestClose( true );
    }

    bool CanOk( object parameter ) {
      return CanActivateSelectedApp( appManager,true );
    }

    AppNode OK( AppInfo item ) {
      return new AppNode( this, appManager, item );
    }
  }
}
