/*
 * Shows one app manager's installed apps as child nodes sorted by name, next to an editable
 * property grid. The grid summarizes the installed set and also drives filtering. Editing the
 * filter or framework row raises PropertyChanged on the collection, which updates the filter
 * fields and refreshes only the child nodes; LoadNodes then applies IsSatisfiedByCriteria. The
 * summary rows group all installed apps, not just the filtered ones, by type, framework and
 * platform version, and show each group's count and share.
 */
using FirstFloor.XamlSpy.ComponentModel;
using FirstFloor.XamlSpy.Platforms;
using FirstFloor.XamlSpy.Presentation.Media;
using FirstFloor.XamlSpy.Text;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace FirstFloor.XamlSpy.Presentation.Apps {

  public class InstalledAppsNode : IconNode {
    AppManager           appManager;
    /// <summary>
    /// Created once and subscribed in the constructor. LoadProperties clears and refills this same
    /// instance, so the subscription stays in place across reloads.
    /// </summary>
    PropertyCollection   propertyCollection;
    string               appFilter;
    bool                 isAppListFiltered;
    /// <summary>
    /// While true, sideloaded apps pass the filter; false drops them.
    /// </summary>
    bool                 filterSideloadedApps = true;

    public InstalledAppsNode( IHierarchicalViewModel owner, AppManager appManager )
      : base( owner ) {
      this.appManager   = appManager;
      DisplayName       = DisplayNames.GetDisplayName( appManager.Platform );
      Icon              = owner.GetIcon( IconNames.Applications );
      IconExpanded      = owner.GetIcon( IconNames.FolderOpened );
      propertyCollection = new PropertyCollection {
        IsReadOnly = false
      };
      propertyCollection.PropertyChanged += OnPropertyChanged;
    }

    public bool IsAppListFiltered {
      get {
        return isAppListFiltered;
      }
      private set {
        // Notification is raised only when the value actually changes.
        if( isAppListFiltered != value ) {
          isAppListFiltered = value;
          OnPropertyChanged( () => IsAppListFiltered );
        }
      }
    }

    protected AppManager AppManager {
      get {
        return appManager;
      }
    }

    protected override IEnumerable<Node> LoadNodes() {
      // Apps are fetched fresh from the manager on every load, so a refresh picks up both new
      // installs and new filter values.
      var list = AppManager.GetInstalledApps()
                           .Where( IsSatisfiedByCriteria )
                           .OrderBy( item => item.Name )
                           .Select( item => new AppNode( Owner, appManager, item ) )
                           .ToArray();

      // When nothing passes the filter, a single text node stands in, so the branch never shows as
      // empty.
      if( list.Length == 0 ) {
        return new Node[] { new TextNode( CoreLanguage.Common.NoApps ) };
      }
      return list;
    }

    bool IsSatisfiedByCriteria( AppInfo item ) {
      // With no active filter, every app passes, including sideloaded ones.
      if( !isAppListFiltered ) {
        return true;
      }
      if( !filterSideloadedApps && item.IsSideloaded() ) {
        return false;
      }
      // Past the sideloaded check, a blank filter text accepts the app.
      if( String.IsNullOrWhiteSpace( appFilter ) ) {
        return true;
      }

      // The whole filter text is searched for as one case-insensitive substring in type,
      // architecture, description and name, and null fields are skipped. For example, filter "arm"
      // matches Architecture "ARM". The first field that matches accepts the app.
      if( item.AppType != null && item.AppType.IndexOf( appFilter, StringComparison.InvariantCultureIgnoreCase ) != -1 ) {
        return true;
      }
      if( item.Architecture != null && item.Architecture.IndexOf( appFilter, StringComparison.InvariantCultureIgnoreCase ) != -1 ) {
        return true;
      }
      if( item.Description != null && item.Description.IndexOf( appFilter, StringComparison.InvariantCultureIgnoreCase ) != -1 ) {
        return true;
      }
      if( item.Name != null && item.Name.IndexOf( appFilter, StringComparison.InvariantCultureIgnoreCase ) != -1 ) {
        return true;
      }
      return false;
    }

    static readonly PropertyDefinition PlatformAppCountProperty   = PropertyDefinition.Create( CoreLanguage.InstalledAppCount_a876, null, CategoryNames.General_623a, null, CoreLanguage.TheNumberOfInstalledAppsForTheSelectedProfile_3b87 );
    static readonly PropertyDefinition FilterProperty             = PropertyDefinition.Create( CoreLanguage.Common.Filter_6a80, null, CategoryNames.Filter_3967, null, CoreLanguage.CommaSeparatedListOfCriteriaToLimitTheAppListingToTheMatchingApps_eb95, null, false, false, true );
    /// <summary>
    /// The two standard values are exactly the strings that OnPropertyChanged compares against to
    /// set filterSideloadedApps.
    /// </summary>
    static readonly PropertyDefinition FilterFrameworkProperty    = PropertyDefinition.Create( CoreLanguage.Common.Framework_5630, null, CategoryNames.Filter_3967, null, CoreLanguage.FrameworkVersionOrPlatformVersionWhenNoFrameworkRequired_dafd, CoreLanguage.Common.FilterSideloadedApps, false, false, true, new StandardValuesConverter( new object[] { CoreLanguage.Common.FilterSideloadedApps, CoreLanguage.Platform_93ab }, true, false ) );

    protected override PropertyCollection LoadProperties() {
      // Rows are rebuilt on each load from the current filter fields, so edited values survive a
      // reload.
      propertyCollection.ClearProperties();
      propertyCollection.AddProperty( PropertyCollection.NameProperty, DisplayName );
      propertyCollection.AddProperty( FilterProperty, appFilter );
      // The framework row appears only for Silverlight. Without it, OnPropertyChanged reads the
      // sideloaded setting as true.
      if( appManager.Platform == Platform.Silverlight ) {
        propertyCollection.AddProperty( FilterFrameworkProperty, filterSideloadedApps ? CoreLanguage.Common.FilterSideloadedApps : CoreLanguage.Platform_93ab );
      }
      // Counts and groupings use every installed app and ignore the current filter.
      var allApps = appManager.GetInstalledApps().ToArray();

      propertyCollection.AddProperty( PlatformAppCountProperty, allApps.Length );

      AddGroupedProperties( allApps.GroupBy( item => item.AppType ).ToArray(), item => item.Key, CoreLanguage.AppType_c227, allApps.Length );
      AddGroupedProperties( allApps.GroupBy( item => item.Framework ).ToArray(), item => String.Concat( CoreLanguage.Version_25b9, " ", item.Key ), CoreLanguage.Common.Framework_5630, allApps.Length );
      // Platform versions are shown as display names through PlatformVersions instead of raw
      // Version keys.
      AddGroupedProperties( allApps.GroupBy( item => item.PlatformVersionNumber ).ToArray(), PlatformVersions, CoreLanguage.Common.Platform_b501, allApps.Length );

      return propertyCollection;
    }

    string PlatformVersions( IGrouping<Version, AppInfo> item ) {
      return DisplayNames.GetPlatformVersionDisplayName( AppManager.Platform, item.Key );
    }

    void AddGroupedProperties<T>( IGrouping<T, AppInfo>[] array, Func<IGrouping<T, AppInfo>, string> keySelector, string category, int count ) {
      // A grouping is skipped when all apps share one key or when any key is null. With zero apps
      // the array is empty and the loop adds nothing.
      if( array.Length == 1 || array.Any( item => item.Key == null ) ) {
        return;
      }
      foreach( var group in array ) {
        var name = keySelector( group );
        var definition = PropertyDefinition.Create( TextFormatter.Format( CoreLanguage.Appss_b2ad, category, name ), null, CoreLanguage.Count_6abf, null,
                                                    TextFormatter.Format( CoreLanguage.CountOfAppsOfTheSpecifiedType_202c, name ), null, true, false, true );
        int groupCount = group.Count();
        // The casts to double avoid integer division. For example, 3 apps of 12 gives 3.0 / 12.0 *
        // 100 = 25, where 3 / 12 in integers would give 0.
        var value = TextFormatter.Format( CoreLanguage.Appss_333a, groupCount, ( double )groupCount / ( double )count * 100 );
        propertyCollection.AddProperty( definition, value );
      }
    }

    void OnPropertyChanged( object sender, PropertyChangedEventArgs e ) {
      // Only the two filter rows trigger a refresh; edits to any other row are ignored here.
      if( e.PropertyName == FilterFrameworkProperty.Name || e.PropertyName == FilterProperty.Name ) {
        appFilter = propertyCollection.GetPropertyValue( FilterProperty ).Value as string;
        var filterFrameworkValue = propertyCollection.GetPropertyValue( FilterFrameworkProperty );
        // A missing framework row, as on non-Silverlight platforms, reads as true here.
        filterSideloadedApps = filterFrameworkValue == null || ( string )filterFrameworkValue.Value == CoreLanguage.Common.FilterSideloadedApps;
        // The list counts as filtered when sideloaded apps are being dropped or when the filter
        // text is not blank.
        IsAppListFiltered = !filterSideloadedApps || !String.IsNullOrWhiteSpace( appFilter );
        // Only the child nodes are reloaded; the property rows stay as they are.
        Refresh( NodeCapabilities.Nodes );
      }
    }
  }
}
