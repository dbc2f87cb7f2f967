namespace FirstFloor.XamlSpy.Services.Config
{
    /// <summary>
    /// How the inspected app highlights the selected element; by default SelectionOptions.Default, in red.
    /// </summary>
    public class SelectionElement
    {
        public SelectionElement()
        {
            Options = SelectionOptions.Default;
            Color = 0xFFFF0000;
        }

        public SelectionOptions Options { get; set; }

        /// <summary>
        /// The color as ARGB, the form the apps receive it in.
        /// </summary>
        public uint Color { get; set; }

        public bool HasOption(SelectionOptions option)
        {
            return (Options & option) == option;
        }

        public void SetOption(SelectionOptions option, bool value)
        {
            Options = value ? Options | option : Options & ~option;
        }
    }
}
