using System.Collections;
using System.ComponentModel;

namespace FirstFloor.XamlSpy.VisualStudio.Settings
{
    /// <summary>
    /// Limits the border thickness setting to three fixed names, chosen from a list.
    /// </summary>
    public class SelectionBorderThicknessConverter : TypeConverter
    {
        public const string NoBorder = "None";
        public const string ThinBorder = "Thin";
        public const string ThickBorder = "Thick";

        /// <summary>
        /// The names as the settings page reads them: a thick, a thin and no border.
        /// </summary>
        public static readonly string[] Values = {ThickBorder, ThinBorder, NoBorder};

        public SelectionBorderThicknessConverter()
        {
        }

        /// <summary>
        /// Allow selecting the value from the list.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Do not allow editing of the value.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The order here is the order shown in the dropdown.
            return new TypeConverter.StandardValuesCollection((ICollection) new[] {NoBorder, ThinBorder, ThickBorder});
        }
    }
}
