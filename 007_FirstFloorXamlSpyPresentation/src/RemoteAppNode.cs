/*
 * Represents one remote app as a root tree node that shows its name and platform icon. On first
 * expansion it loads one child node per tree the app exposes, built through the owner's node
 * factory and cached. It also adds platform, end point and remote-device rows to the node's
 * property list. GetSortPosition is shared with the search app node, so both list an app's trees
 * in the same order.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Services;

namespace FirstFloor.XamlSpy.Presentation
{
    public class RemoteAppNode : IconNode, IRootNode
    {
        string platformDisplayName;
        Node[] nodes;

        static readonly MemberDefinition PlatformMember =
            MemberDefinition.Create("Platform", null, DisplayCategories.General, null, true);

        static readonly MemberDefinition EndPointMember =
            MemberDefinition.Create("End Point", null, DisplayCategories.Connection, null, true);

        static readonly MemberDefinition IsRemoteDeviceMember =
            MemberDefinition.Create("Remote Device", null, DisplayCategories.Connection, null, true);

        public RemoteAppNode(ITreeViewModel owner, RemoteApp app)
            : base(owner)
        {
            App = app;
            DisplayName = app.Name;
            Icon = owner.GetIcon(Media.IconNames.GetIconNameForPlatform(app.Platform));
        }

        public RemoteApp App { get; private set; }

        public string PlatformDisplayName
        {
            get
            {
                // Computed on first read and cached, so later changes to the app's platform fields
                // are not reflected.
                if (platformDisplayName == null) platformDisplayName = DisplayNames.GetPlatformName(App.Platform, App.Subplatform, App.PlatformVersion);
                return platformDisplayName;
            }
        }

        protected async override Task<Node[]> LoadNodesAsync()
        {
            // After the first successful load the same array is returned without querying the app
            // again; if GetTreesAsync throws, nodes stays null and the next load retries.
            if (nodes == null)
            {
                var factory = ((ITreeViewModel)Owner).NodeFactory;
                var trees = await App.GetTreesAsync();
                nodes = (from tree in trees
                         orderby GetSortPosition(tree.Name)
                         select factory.CreateNode(tree)).ToArray();
            }
            return nodes;
        }

        /// <summary>
        /// Automation sorts to 0, Visual to 2 and every other name to Int32.MaxValue. LINQ orderby
        /// is stable, so unknown trees keep the order the app returned them in, after the two known
        /// ones.
        /// </summary>
        internal static int GetSortPosition(string name)
        {
            switch (name)
            {
                case ServiceNames.Automation:
                    return 0;
                case ServiceNames.Visual:
                    return 2;
                default:
                    return Int32.MaxValue;
            }
        }

        protected override MemberDictionary LoadMembers()
        {
            var members = base.LoadMembers();
            members.SetValue(PlatformMember, PlatformDisplayName);
            members.SetValue(EndPointMember, App.EndPoint);
            // Shown as text rather than a bool so the property grid displays Yes or No.
            members.SetValue(IsRemoteDeviceMember, App.IsRemoteDevice ? "Yes" : "No");
            return members;
        }
    }
}
