// Stand-in for FirstFloor.ModernUI (not available here): holds only what this code base calls,
// written from its callers.
namespace FirstFloor.ModernUI.Presentation
{
    /// <summary>
    /// A view model with a name to show.
    /// </summary>
    public abstract class Displayable : NotifyPropertyChanged
    {
        private string displayName;

        public string DisplayName
        {
            get { return this.displayName; }
            set
            {
                if (this.displayName != value)
                {
                    this.displayName = value;
                    OnPropertyChanged("DisplayName");
                }
            }
        }
    }
}
