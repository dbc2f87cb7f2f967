using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FirstFloor.XamlSpy.Presentation.Members;
using FirstFloor.XamlSpy.Windows.Controls.Editors;

namespace FirstFloor.XamlSpy.Windows.Controls
{
    /// <summary>
    /// Lists members (its items are <see cref="MemberDescriptor"/>s) in two columns: the name, and the
    /// editor that <see cref="MemberEditorFactory"/> creates for the member.
    /// </summary>
    public class MemberGridView : ListView
    {
        public static readonly DependencyProperty MemberEditorFactoryProperty = DependencyProperty.Register("MemberEditorFactory", typeof(IMemberEditorFactory), typeof(MemberGridView), new PropertyMetadata(new DefaultMemberEditorFactory()));

        public MemberGridView()
        {
            var editor = new FrameworkElementFactory(typeof(ContentControl));
            editor.SetBinding(ContentControl.ContentProperty, new Binding { Converter = new EditorConverter(this) });
            editor.SetValue(FocusableProperty, false);

            var view = new GridView();
            view.Columns.Add(new GridViewColumn { Header = "Name", DisplayMemberBinding = new Binding("DisplayName") });
            view.Columns.Add(new GridViewColumn { Header = "Value", CellTemplate = new DataTemplate { VisualTree = editor } });
            this.View = view;
        }

        /// <summary>
        /// Gets or sets the factory that creates each member's editor.
        /// </summary>
        public IMemberEditorFactory MemberEditorFactory
        {
            get { return (IMemberEditorFactory)GetValue(MemberEditorFactoryProperty); }
            set { SetValue(MemberEditorFactoryProperty, value); }
        }

        /// <summary>
        /// Turns a row's member into its editor.
        /// </summary>
        private class EditorConverter : IValueConverter
        {
            private readonly MemberGridView owner;

            public EditorConverter(MemberGridView owner)
            {
                this.owner = owner;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var descriptor = value as MemberDescriptor;
                return descriptor == null ? null : this.owner.MemberEditorFactory.CreateEditor(descriptor);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
