using System.Windows.Media;

namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Node with an icon, and another one for its expanded state.
    /// </summary>
    public abstract class IconNode : Node
    {
        private ImageSource icon;
        private ImageSource iconExpanded;

        protected IconNode(IHierarchicalViewModel owner)
            : base(owner)
        {
        }

        public ImageSource Icon
        {
            get { return this.icon; }
            set
            {
                if (this.icon != value)
                {
                    this.icon = value;
                    OnPropertyChanged("Icon");
                }
            }
        }

        /// <summary>
        /// Gets or sets the icon of the expanded node; null shows <see cref="Icon"/>.
        /// </summary>
        public ImageSource IconExpanded
        {
            get { return this.iconExpanded ?? this.icon; }
            set
            {
                if (this.iconExpanded != value)
                {
                    this.iconExpanded = value;
                    OnPropertyChanged("IconExpanded");
                }
            }
        }
    }
}
