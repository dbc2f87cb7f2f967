/*
 * Lets the property grid pick a license through the standard file-name dialog, filtered to .lic
 * files. The chosen file's text is parsed as XML into a LicenseStore and returned wrapped in a new
 * LicenseSettings. When no file name string comes back, the current value stays unchanged.
 */
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace FirstFloor.XamlSpy.VisualStudio.Settings
{
    public class LicenseSettingsEditor : FileNameEditor
    {
        protected override void InitializeDialog(OpenFileDialog openFileDialog)
        {
            openFileDialog.Title      = "Select license";
            openFileDialog.Filter     = "XAML Spy license (.lic)|*.lic|All files (*.*)|*.*";
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            var fileName = base.EditValue(context, provider, value) as string;

            if (fileName != null)
            {
                var fileInfo = new FileInfo(fileName);

                // Files larger than 2048 bytes are rejected before any reading or parsing.
                if (fileInfo.Length > 2048)
                {
                    throw new IOException("Invalid license file.");
                }

                return new LicenseSettings(LicenseStore.FromXml(File.ReadAllText(fileName)));
            }

            return value;
        }
    }
}
