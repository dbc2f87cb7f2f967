namespace FirstFloor.XamlSpy
{
    internal static class SelectionSettingsExtensions
    {
        /// <summary>
        /// The brush of the selection colour, ARGB with alpha in the high byte.
        /// </summary>
        public static System.Windows.Media.SolidColorBrush GetSelectionBrush(this SelectionSettings settings)
        {
            return new System.Windows.Media.SolidColorBrush(ColorConverter2.FromArgb(settings.Color));
        }
    }
}
