using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Media;

namespace FirstFloor.XamlSpy.ComponentModel
{
    /// <summary>
    /// Edits a color row of the property grid in the color dialog.
    /// </summary>
    public class ColorEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (var dialog = new ColorDialog { FullOpen = true, AnyColor = true })
            {
                if (value is Color)
                {
                    var color = (Color)value;
                    dialog.Color = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
                }
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return value;
                }
                return Color.FromArgb(dialog.Color.A, dialog.Color.R, dialog.Color.G, dialog.Color.B);
            }
        }
    }
}
