using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.Presentation.Members;

namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// The members of the node selected in the explorer, filtered by name, with or without the
    /// attached properties, sorted by category or by name.
    /// </summary>
    [Export]
    public class MembersViewModel : NotifyPropertyChanged, IPartImportsSatisfiedNotification
    {
        private Node node;
        private MemberDictionary members;
        private MemberDescriptor[] view = new MemberDescriptor[0];
        private string filter;
        private bool includeAttached = true;
        private bool isAlphabetical;
        private string error;
        private PropertiesViewModel properties;
        private int loadVersion;

        public MembersViewModel()
        {
            this.ToggleAttachedCommand = new RelayCommand(o => this.IncludeAttached = !this.IncludeAttached);
            this.ToggleAlphabeticalCommand = new RelayCommand(o => this.IsAlphabetical = !this.IsAlphabetical);
        }

        [Import]
        private ExplorerViewModel Explorer { get; set; }

        public ICommand ToggleAttachedCommand { get; private set; }

        public ICommand ToggleAlphabeticalCommand { get; private set; }

        /// <summary>
        /// Gets or sets the node whose members are shown.
        /// </summary>
        public Node Node
        {
            get { return this.node; }
            set
            {
                if (this.node != value)
                {
                    if (this.node != null)
                    {
                        this.node.PropertyChanged -= OnNodePropertyChanged;
                    }
                    this.node = value;
                    if (value != null)
                    {
                        value.PropertyChanged += OnNodePropertyChanged;
                    }
                    OnPropertyChanged("Node");
                    LoadMembers();
                }
            }
        }

        /// <summary>
        /// Gets the members to show.
        /// </summary>
        public MemberDescriptor[] Members
        {
            get { return this.view; }
            private set
            {
                this.view = value;
                OnPropertyChanged("Members");
            }
        }

        /// <summary>
        /// Gets the message of the load that failed, or null.
        /// </summary>
        public string Error
        {
            get { return this.error; }
            private set
            {
                if (this.error != value)
                {
                    this.error = value;
                    OnPropertyChanged("Error");
                }
            }
        }

        /// <summary>
        /// Gets the properties of a node of an app that the relay server paired the explorer with
        /// (its sections, files and elements), for a property grid; null where the node has none.
        /// </summary>
        public PropertiesViewModel Properties
        {
            get { return this.properties; }
            private set
            {
                if (this.properties != value)
                {
                    this.properties = value;
                    OnPropertyChanged("Properties");
                    OnPropertyChanged("HasProperties");
                }
            }
        }

        public bool HasProperties
        {
            get { return this.properties != null; }
        }

        /// <summary>
        /// Gets or sets the text a member's name must hold to be shown; empty shows all.
        /// </summary>
        public string Filter
        {
            get { return this.filter; }
            set
            {
                if (this.filter != value)
                {
                    this.filter = value;
                    OnPropertyChanged("Filter");
                    UpdateView();
                }
            }
        }

        public bool IncludeAttached
        {
            get { return this.includeAttached; }
            set
            {
                if (this.includeAttached != value)
                {
                    this.includeAttached = value;
                    OnPropertyChanged("IncludeAttached");
                    UpdateView();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the members are sorted by name only, rather than by category and
        /// then by name.
        /// </summary>
        public bool IsAlphabetical
        {
            get { return this.isAlphabetical; }
            set
            {
                if (this.isAlphabetical != value)
                {
                    this.isAlphabetical = value;
                    OnPropertyChanged("IsAlphabetical");
                    UpdateView();
                }
            }
        }

        public void OnImportsSatisfied()
        {
            this.Explorer.PropertyChanged += OnExplorerPropertyChanged;
            this.Node = this.Explorer.SelectedNode;
        }

        private void OnExplorerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedNode")
            {
                this.Node = this.Explorer.SelectedNode;
            }
        }

        /// <summary>
        /// A refresh of the node's properties loads its members again.
        /// </summary>
        private void OnNodePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Members")
            {
                LoadMembers();
            }
        }

        private async void LoadMembers()
        {
            var version = ++this.loadVersion;
            var node = this.node;
            this.members = null;
            this.Error = null;
            this.Properties = null;
            UpdateView();
            if (node == null || (node.Capabilities & NodeCapabilities.Properties) == 0)
            {
                return;
            }

            MemberDictionary result = null;
            string message = null;
            try
            {
                result = await node.GetMembersAsync();
            }
            catch (Exception ex)
            {
                message = ex.GetRootCauseMessage();
            }

            // A node selected meanwhile has started its own load.
            if (version == this.loadVersion)
            {
                this.members = result;
                this.Error = message;
                UpdateView();
            }

            // the nodes of the apps of the relay server have properties in place of members
            var properties = await node.GetPropertiesAsync();
            if (version == this.loadVersion && properties.Collection.Any())
            {
                this.Properties = properties;
            }
        }

        private void UpdateView()
        {
            this.Members = this.members == null
                ? new MemberDescriptor[0]
                : Arrange(this.members, this.filter, this.includeAttached, this.isAlphabetical);
        }

        /// <summary>
        /// Picks and orders the members to show: the name or display name holds the filter
        /// (any case), an attached property only when they are included.
        /// </summary>
        public static MemberDescriptor[] Arrange(MemberDictionary members, string filter, bool includeAttached, bool isAlphabetical)
        {
            IEnumerable<MemberDescriptor> result = members
                .Select(m => new MemberDescriptor(members, m))
                .Where(d => includeAttached || !d.IsAttached)
                .Where(d => string.IsNullOrEmpty(filter)
                    || d.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0
                    || d.DisplayName.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0);
            var comparer = StringComparer.CurrentCultureIgnoreCase;
            var ordered = isAlphabetical
                ? result.OrderBy(d => d.DisplayName, comparer)
                : result.OrderBy(d => d.Category ?? string.Empty, comparer).ThenBy(d => d.DisplayName, comparer);
            return ordered.ToArray();
        }
    }
}
