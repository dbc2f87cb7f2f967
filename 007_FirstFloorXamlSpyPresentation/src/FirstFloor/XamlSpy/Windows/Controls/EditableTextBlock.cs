/*
 * Shows text read-only and swaps in an editable text box while IsEditing is true. Both the
 * IsEditing change callback and OnApplyTemplate run ChangeIsEditing, which toggles the two
 * template parts' visibility, focuses the box and selects text per TextSelectionBehavior. Losing
 * focus or pressing Return copies the box text into Text, while Escape restores the box from Text;
 * either path then clears IsEditing. Either template part may be absent, so each use is
 * null-guarded.
 */
namespace FirstFloor.XamlSpy.Windows.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class EditableTextBlock : Control
    {
        public EditableTextBlock() { this.DefaultStyleKey = typeof(EditableTextBlock); }

        /// <summary>
        /// The change callback makes every IsEditing change, from code, binding or Commit, rerun
        /// ChangeIsEditing.
        /// </summary>
        public static readonly DependencyProperty IsEditingProperty
            = DependencyProperty.Register(cy.any(1838297067),
                typeof(bool), typeof(EditableTextBlock), new PropertyMetadata(IsEditingPropertyChanged));

        public static readonly DependencyProperty TextProperty
            = DependencyProperty.Register(cy.any(1838297083),
                typeof(string), typeof(EditableTextBlock));

        public static readonly DependencyProperty TextSelectionBehaviorProperty
            = DependencyProperty.Register(cy.any(1838297028),
                typeof(TextSelectionBehavior), typeof(EditableTextBlock),
                new PropertyMetadata(TextSelectionBehavior.SelectAll));

        private static void IsEditingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((EditableTextBlock)d).ChangeIsEditing((bool)e.NewValue);

        /// <summary>
        /// Parts are null before a template is applied, so this can run early and is rerun from
        /// OnApplyTemplate.
        /// </summary>
        private void ChangeIsEditing(bool isEditing)
        {
            if (_textBlock != null)
            {
                _textBlock.Visibility = isEditing ? Visibility.Collapsed : Visibility.Visible;
            }
            if (_textBox != null)
            {
                _textBox.Visibility = isEditing ? Visibility.Visible : Visibility.Collapsed;
                if (isEditing)
                {
                    _textBox.Focus();
                    // Selects up to the last dot: "report.final.txt" gives index 12, selecting
                    // "report.final"; with no dot everything is selected.
                    if (this.TextSelectionBehavior == TextSelectionBehavior.SelectFileName)
                    {
                        var lastDotIndex = _textBox.Text.LastIndexOf('.');
                        if (lastDotIndex != -1)
                            _textBox.Select(0, lastDotIndex);
                        else
                            _textBox.SelectAll();
                    }
                    else if (this.TextSelectionBehavior == TextSelectionBehavior.SelectAll)
                        _textBox.SelectAll();
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Detaches from the previous box so a reapplied template leaves no handlers on the old
            // box.
            if (_textBox != null)
            {
                _textBox.LostFocus -= LostFocus;
                _textBox.KeyDown -= KeyDown;
            }

            // A missing part yields null; a part of another type makes the cast throw.
            _textBlock = (TextBlock)this.GetTemplateChild(cy.any(1838296992));
            _textBox = (TextBox)this.GetTemplateChild(cy.any(1838297008));

            if (_textBox != null)
            {
                _textBox.LostFocus += LostFocus;
                _textBox.KeyDown += KeyDown;
            }

            // Syncs visibility with an IsEditing value that may have been set before the parts
            // existed.
            ChangeIsEditing(IsEditing);
        }

        /// <summary>
        /// Dereferences _textBox, so it is only reached from the box's own event handlers.
        /// SetCurrentValue keeps any binding on Text or IsEditing.
        /// </summary>
        private void Commit(bool submit)
        {
            if (submit)
                this.SetCurrentValue(TextProperty, _textBox.Text);
            else
                _textBox.Text = this.Text;
            this.SetCurrentValue(IsEditingProperty, false);
        }

        private void LostFocus(object sender, RoutedEventArgs e) => Commit(submit: true);

        private void KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Commit(submit: true);
                // Marks Return and Escape handled so they stop here.
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                Commit(submit: false);
                e.Handled = true;
            }
        }

        public bool IsEditing
        {
            get { return (bool)this.GetValue(IsEditingProperty); }
            set { this.SetValue(IsEditingProperty, value); }
        }

        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        public TextSelectionBehavior TextSelectionBehavior
        {
            get { return (TextSelectionBehavior)this.GetValue(TextSelectionBehaviorProperty); }
            set { this.SetValue(TextSelectionBehaviorProperty, value); }
        }

        private TextBlock _textBlock;
        private TextBox _textBox;
    }
}
