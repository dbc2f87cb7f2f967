/*
 * Wraps a Windows Forms property grid in a WPF control so it can be themed and bound like any
 * other WPF control. The grid is created once and placed into the template's WindowsFormsHost. WPF
 * brushes are turned into System.Drawing colors and pushed to the grid. SelectedObject, Filter and
 * PropertySort flow into the grid, and its selection events flow back out as read-only title,
 * subtitle, description and HasProperties values. A WPF scrollbar from the template mirrors the
 * grid's rows and sets its scroll position, and the label of the last selected top-level property
 * is kept so the same row is selected again after SelectedObject changes.
 */
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.ComponentModel;
using FirstFloor.XamlSpy.Presentation;
using FirstFloor.XamlSpy.Text;
using FirstFloor.XamlSpy.Windows.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using Brush = System.Windows.Media.Brush;
using Color = System.Drawing.Color;

namespace FirstFloor.XamlSpy.Windows.Controls
{
    public class ModernPropertyGrid : Control
    {
        /// <summary>
        /// The change callback for this property is the static OnForegroundPropertyChanged
        /// overload, which sets the grid's DisabledItemForeColor; the instance overload handles the
        /// inherited Foreground instead.
        /// </summary>
        public static readonly DependencyProperty DisabledItemForegroundProperty = DependencyProperty.Register("DisabledItemForeground", typeof(Brush), typeof(ModernPropertyGrid), new PropertyMetadata(OnForegroundPropertyChanged));
        public static readonly DependencyProperty SelectedItemWithFocusBackgroundProperty = DependencyProperty.Register("SelectedItemWithFocusBackground", typeof(Brush), typeof(ModernPropertyGrid), new PropertyMetadata(OnSelectedItemBackgroundChanged));
        public static readonly DependencyProperty SelectedItemWithFocusForegroundProperty = DependencyProperty.Register("SelectedItemWithFocusForeground", typeof(Brush), typeof(ModernPropertyGrid), new PropertyMetadata(OnSelectedItemForegroundChanged));
        public static readonly DependencyProperty PropertySortProperty = DependencyProperty.Register("PropertySort", typeof(System.Windows.Forms.PropertySort), typeof(ModernPropertyGrid), new PropertyMetadata(System.Windows.Forms.PropertySort.CategorizedAlphabetical, OnPropertySortPropertyChanged));
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register("SelectedObject", typeof(Object), typeof(ModernPropertyGrid), new PropertyMetadata(OnSelectedObjectPropertyChanged));
        public static readonly DependencyProperty SelectedPropertyObjectProperty = DependencyProperty.Register("SelectedPropertyObject", typeof(Object), typeof(ModernPropertyGrid), null);
        public static readonly DependencyProperty SelectedPropertyDescriptorProperty = DependencyProperty.Register("SelectedPropertyDescriptor", typeof(DefaultPropertyDescriptor), typeof(ModernPropertyGrid), null);
        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter", typeof(string), typeof(ModernPropertyGrid), new PropertyMetadata(OnFilterPropertyChanged));
        /// <summary>
        /// Read-only properties are set only through their private keys, from the private setters
        /// below; bindings and callers outside the class see just the public DependencyProperty.
        /// </summary>
        private static readonly DependencyPropertyKey HasPropertiesPropertyKey = DependencyProperty.RegisterReadOnly("HasProperties", typeof(bool), typeof(ModernPropertyGrid), null);
        public static readonly DependencyProperty HasPropertiesProperty = ModernPropertyGrid.HasPropertiesPropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey SelectedPropertyTitlePropertyKey = DependencyProperty.RegisterReadOnly("SelectedPropertyTitle", typeof(string), typeof(ModernPropertyGrid), null);
        private static readonly DependencyPropertyKey SelectedPropertySubtitlePropertyKey = DependencyProperty.RegisterReadOnly("SelectedPropertySubtitle", typeof(string), typeof(ModernPropertyGrid), null);
        private static readonly DependencyPropertyKey SelectedPropertyDescriptionPropertyKey = DependencyProperty.RegisterReadOnly("SelectedPropertyDescription", typeof(string), typeof(ModernPropertyGrid), null);
        public static readonly DependencyProperty SelectedPropertyTitleProperty = SelectedPropertyTitlePropertyKey.DependencyProperty;
        public static readonly DependencyProperty SelectedPropertySubtitleProperty = SelectedPropertySubtitlePropertyKey.DependencyProperty;
        public static readonly DependencyProperty SelectedPropertyDescriptionProperty = SelectedPropertyDescriptionPropertyKey.DependencyProperty;
        /// <summary>
        /// Template part; stays null when the template has no scrollbar, and UpdateScrollbar then
        /// does nothing.
        /// </summary>
        private ScrollBar scrollBar;
        /// <summary>
        /// Label of the topmost property row of the last selection, used to select the matching row
        /// again when SelectedObject changes.
        /// </summary>
        private string selectedPropertyGridItemLabel;
        /// <summary>
        /// Created once per control and kept across template reapplication; OnApplyTemplate only
        /// moves it into the new host.
        /// </summary>
        private CustomPropertyGrid grid = new CustomPropertyGrid();

        public ModernPropertyGrid()
        {
            this.DefaultStyleKey = typeof(ModernPropertyGrid);
            // Property-changed callbacks do not run for a default value, so the default
            // CategorizedAlphabetical sort is copied to the grid here by hand.
            grid.PropertySort = PropertySort;
            grid.SelectedGridItemChanged += OnSelectedGridItemChanged;
            grid.MouseButtonUp += OnMouseButtonUp;
            grid.ScrollBarStateChanged += OnScrollBarStateChanged;
            // Background, BorderBrush and Foreground belong to Control, so their changes are
            // observed through property descriptors rather than metadata callbacks.
            DependencyPropertyDescriptor.FromProperty(BackgroundProperty, typeof(Control)).AddValueChanged(this, OnBackgroundPropertyChanged);
            DependencyPropertyDescriptor.FromProperty(BorderBrushProperty, typeof(Control)).AddValueChanged(this, OnBorderBrushPropertyChanged);
            DependencyPropertyDescriptor.FromProperty(ForegroundProperty, typeof(Control)).AddValueChanged(this, OnForegroundPropertyChanged);
        }

        /// <summary>
        /// Succeeds only for a SolidColorBrush; any other brush, null included, returns false, and
        /// callers then leave the grid's colors as they were.
        /// </summary>
        private static bool TryGetColor(Brush brush, out Color color)
        {
            var solidBrush = brush as SolidColorBrush;
            if (solidBrush != null)
            {
                var brushColor = solidBrush.Color;
                // The alpha channel is dropped and opacity is forced to 255, so a half-transparent
                // red brush (128, 255, 0, 0) gives opaque red (255, 255, 0, 0).
                color = Color.FromArgb(255, brushColor.R, brushColor.G, brushColor.B);
                return true;
            }

            color = Color.Black;
            return false;
        }

        private void OnBackgroundPropertyChanged(object sender, EventArgs e)
        {
            Color color;
            if (TryGetColor(Background, out color))
            {
                grid.BackColor = color;
                grid.ViewBackColor = color;
            }
        }

        private void OnBorderBrushPropertyChanged(object sender, EventArgs e)
        {
            Color color;
            if (TryGetColor(BorderBrush, out color))
            {
                grid.CategorySplitterColor = color;
                grid.LineColor = color;
                grid.ViewBorderColor = color;
                // Visual style glyphs are turned off in the dark theme. The theme is checked only
                // here, so it takes effect when the border brush changes to a solid brush.
                var isDarkTheme = AppearanceManager.Current.ThemeSource == AppearanceManager.DarkThemeSource;
                grid.CanShowVisualStyleGlyphs = !isDarkTheme;
            }
        }

        private void OnForegroundPropertyChanged(object sender, EventArgs e)
        {
            Color color;
            if (TryGetColor(Foreground, out color))
            {
                grid.CategoryForeColor = color;
                grid.ViewForeColor = color;
            }
        }

        /// <summary>
        /// Static overload registered for DisabledItemForeground; e.NewValue is the new brush of
        /// that property, not Foreground.
        /// </summary>
        private static void OnForegroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Color color;
            if (TryGetColor((Brush)e.NewValue, out color))
            {
                ((ModernPropertyGrid)d).grid.DisabledItemForeColor = color;
            }
        }

        private static void OnSelectedItemBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Color color2;
            if (TryGetColor((Brush)e.NewValue, out color2))
            {
                CustomPropertyGrid grid = ((ModernPropertyGrid)d).grid;
                // The grid is refreshed before the new focus background color is assigned to it.
                grid.RefreshSelectedItemIfNecessary();
                grid.SelectedItemWithFocusBackColor = color2;
            }
        }

        private static void OnSelectedItemForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Color color;
            if (TryGetColor((Brush)e.NewValue, out color))
            {
                ((ModernPropertyGrid)d).grid.SelectedItemWithFocusForeColor = color;
            }
        }

        public override void OnApplyTemplate()
        {
            // The grid goes into the host only when the template provides PART_MyHost; without it
            // the grid is never shown.
            var host = this.GetTemplateChild("PART_MyHost") as WindowsFormsHost;
            if (host != null)
            {
                host.Child = grid;
            }
            // Unhooks the scrollbar from an earlier template so that reapplying a template does
            // not leave a handler on the old part.
            if (scrollBar != null)
            {
                scrollBar.Scroll -= OnScrollBarScroll;
            }
            scrollBar = this.GetTemplateChild("PART_PropertyCountScrollBar") as ScrollBar;
            if (scrollBar != null)
            {
                scrollBar.Scroll += OnScrollBarScroll;
            }
        }

        private static void OnPropertySortPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ModernPropertyGrid)d).grid.PropertySort = (System.Windows.Forms.PropertySort)e.NewValue;
        }

        private static void OnFilterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ModernPropertyGrid)d).SetPropertyFilter((string)e.NewValue);
        }

        private void SetPropertyFilter(string filter)
        {
            grid.PropertyFilter = filter;
            UpdateSelectedPropertyInfo();
            UpdateHasPropertiesState();
        }

        private static void OnSelectedObjectPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ModernPropertyGrid)d).OnSelectedObjectPropertyChanged(e.OldValue, e.NewValue);
        }

        private void OnSelectedObjectPropertyChanged(object oldValue, object newValue)
        {
            // Read before the new object is assigned, because the grid may raise a selection
            // change during the assignment and OnSelectedGridItemChanged would then overwrite the
            // field.
            string label = selectedPropertyGridItemLabel;
            // Collection-change events are moved from the old object to the new one, so only the
            // current object refreshes the grid.
            var collection = oldValue as INotifyPropertyCollectionChanged;
            if (collection != null)
            {
                collection.CollectionChanged -= OnNotifyCollectionChanged;
            }

            collection = newValue as INotifyPropertyCollectionChanged;
            if (collection != null)
            {
                collection.CollectionChanged += OnNotifyCollectionChanged;
            }

            grid.SelectedObject = newValue;

            // Reselects the remembered row by its label, so the same property stays selected when
            // another object of a similar shape is shown.
            grid.SelectGridItem(label);
            UpdateSelectedPropertyInfo();
            UpdateScrollbar();
            UpdateHasPropertiesState();
        }

        /// <summary>
        /// Fired by the selected object when its set of properties changes; the grid is refreshed
        /// and its row count may differ, so the scrollbar is updated too.
        /// </summary>
        private void OnNotifyCollectionChanged(object sender, EventArgs e)
        {
            grid.Refresh();
            UpdateScrollbar();
        }

        /// <summary>
        /// Right-clicks inside the hosted grid do not open the WPF ContextMenu on their own, so it
        /// is placed on this control and opened here.
        /// </summary>
        private void OnMouseButtonUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (ContextMenu != null && e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                ContextMenu.PlacementTarget = this;
                ContextMenu.IsOpen = true;
            }
        }

        private void OnScrollBarStateChanged(object sender, EventArgs e)
        {
            UpdateScrollbar();
        }

        private void OnSelectedGridItemChanged(object sender, System.Windows.Forms.SelectedGridItemChangedEventArgs e)
        {
            UpdateSelectedPropertyInfo();
            UpdateClearSelectGridItemButtonState();

            var item = e.NewSelection;
            string label = null;
            // Walks up through property rows only, so the label ends as the outermost property.
            // Example: selecting nested X under Margin stores "Margin". Category or root rows are
            // never stored.
            while (item != null && item.GridItemType == System.Windows.Forms.GridItemType.Property)
            {
                label = item.Label;
                item = item.Parent;
            }
            if (label != null)
            {
                selectedPropertyGridItemLabel = label;
            }

            if (e.NewSelection != null && e.NewSelection.GridItemType == System.Windows.Forms.GridItemType.Property)
            {
                var parent = e.NewSelection.Parent;
                // Skips category rows to reach the row that owns the property, whose Value is the
                // object holding it: the selected object at root level, or the value of a parent
                // property for nested rows.
                while (parent != null && parent.GridItemType == System.Windows.Forms.GridItemType.Category)
                {
                    parent = parent.Parent;
                }
                if (parent != null)
                {
                    this.SelectedPropertyObject = parent.Value;
                }
                else
                {
                    this.SelectedPropertyObject = null;
                }
                this.SelectedPropertyDescriptor = e.NewSelection.PropertyDescriptor as DefaultPropertyDescriptor;
            }
            else
            {
                SelectedPropertyObject = null;
                SelectedPropertyDescriptor = null;
            }

            UpdateScrollbar();
        }

        private void OnScrollBarScroll(object sender, ScrollEventArgs e)
        {
            // The scrollbar's double value is truncated to a whole row index for the grid.
            grid.SetVerticalPosition((int)e.NewValue);
        }

        private void UpdateScrollbar()
        {
            if (scrollBar == null)
            {
                return;
            }
            var viewInfo = grid.ViewInformation;
            if (viewInfo.VisibleRows < viewInfo.TotalRows)
            {
                scrollBar.Visibility = Visibility.Visible;
                // Example: 30 total rows with 10 visible gives Maximum 22, ViewportSize 10 and
                // LargeChange 8. When the total fits the view, for instance 10 of 10, the bar is
                // collapsed.
                scrollBar.Maximum = (viewInfo.TotalRows - viewInfo.VisibleRows) + 2d;
                scrollBar.Value = viewInfo.TopRow;
                scrollBar.ViewportSize = viewInfo.VisibleRows;
                scrollBar.LargeChange = Math.Max(1d, viewInfo.VisibleRows - 2d);
            }
            else
            {
                scrollBar.Visibility = Visibility.Collapsed;
            }
        }

        private void UpdateSelectedPropertyInfo()
        {
            var item = grid.SelectedGridItem;
            // All three values are cleared first, so a category or a row without a
            // DefaultPropertyDescriptor never shows text left over from the previous selection.
            this.SelectedPropertyTitle = null;
            this.SelectedPropertySubtitle = null;
            this.SelectedPropertyDescription = null;
            if (item != null)
            {
                if (item.GridItemType == System.Windows.Forms.GridItemType.Property)
                {
                    var descriptor = item.PropertyDescriptor as DefaultPropertyDescriptor;
                    if (descriptor != null)
                    {
                        this.SelectedPropertyTitle = descriptor.DisplayName;
                        // The subtitle stays null when the descriptor has no actual type name, or
                        // only whitespace.
                        if (!string.IsNullOrWhiteSpace(descriptor.ActualPropertyTypeFullName))
                        {
                            // The type name is put into the localized format string from Strings.
                            this.SelectedPropertySubtitle = TextFormatter.Format(Strings.PropertyStateExtensionSpecification, descriptor.ActualPropertyTypeFullName);
                        }
                        this.SelectedPropertyDescription = descriptor.Description;
                    }
                }
                else if (item.GridItemType == System.Windows.Forms.GridItemType.Category)
                {
                    // A category row shows only its label, with no subtitle or description.
                    this.SelectedPropertyTitle = item.Label;
                }
            }
        }

        private void UpdateClearSelectGridItemButtonState()
        {
        }

        private void UpdateHasPropertiesState()
        {
            // False when nothing is selected. True for any selected row, except the root row,
            // which counts only when it has child items.
            bool hasProperties = false;
            var selectedGridItem = grid.SelectedGridItem;
            if (selectedGridItem != null)
            {
                hasProperties = true;
                if (selectedGridItem.GridItemType == System.Windows.Forms.GridItemType.Root)
                {
                    hasProperties = (selectedGridItem.GridItems.Count > 0);
                }
            }

            HasProperties = hasProperties;
        }

        public System.Windows.Forms.PropertySort PropertySort
        {
            get
            {
                return (System.Windows.Forms.PropertySort)GetValue(PropertySortProperty);
            }
            set
            {
                SetValue(PropertySortProperty, value);
            }
        }

        public object SelectedObject
        {
            get
            {
                return GetValue(SelectedObjectProperty);
            }
            set
            {
                SetValue(SelectedObjectProperty, value);
            }
        }

        /// <summary>
        /// Public setter, but OnSelectedGridItemChanged overwrites the value on each selection
        /// change.
        /// </summary>
        public object SelectedPropertyObject
        {
            get
            {
                return GetValue(SelectedPropertyObjectProperty);
            }
            set
            {
                SetValue(SelectedPropertyObjectProperty, value);
            }
        }

        public DefaultPropertyDescriptor SelectedPropertyDescriptor
        {
            get
            {
                return (DefaultPropertyDescriptor)GetValue(SelectedPropertyDescriptorProperty);
            }
            set
            {
                SetValue(SelectedPropertyDescriptorProperty, value);
            }
        }

        public string Filter
        {
            get
            {
                return (string)GetValue(FilterProperty);
            }
            set
            {
                SetValue(FilterProperty, value);
            }
        }

        /// <summary>
        /// The private setters of this property and the next ones go through the read-only keys, so
        /// only UpdateSelectedPropertyInfo writes them.
        /// </summary>
        public string SelectedPropertyTitle
        {
            get
            {
                return (string)GetValue(SelectedPropertyTitleProperty);
            }
            private set
            {
                SetValue(SelectedPropertyTitlePropertyKey, value);
            }
        }

        public string SelectedPropertySubtitle
        {
            get
            {
                return (string)GetValue(SelectedPropertySubtitleProperty);
            }
            private set
            {
                SetValue(SelectedPropertySubtitlePropertyKey, value);
            }
        }

        public string SelectedPropertyDescription
        {
            get
            {
                return (string)GetValue(SelectedPropertyDescriptionProperty);
            }
            private set
            {
                SetValue(SelectedPropertyDescriptionPropertyKey, value);
            }
        }

        public Brush DisabledItemForeground
        {
            get
            {
                return (Brush)GetValue(DisabledItemForegroundProperty);
            }
            set
            {
                SetValue(DisabledItemForegroundProperty, value);
            }
        }

        public Brush SelectedItemWithFocusBackground
        {
            get
            {
                return (Brush)GetValue(SelectedItemWithFocusBackgroundProperty);
            }
            set
            {
                SetValue(SelectedItemWithFocusBackgroundProperty, value);
            }
        }

        public Brush SelectedItemWithFocusForeground
        {
            get
            {
                return (Brush)GetValue(SelectedItemWithFocusForegroundProperty);
            }
            set
            {
                SetValue(SelectedItemWithFocusForegroundProperty, value);
            }
        }

        public bool HasProperties
        {
            get { return (bool)GetValue(HasPropertiesPropertyKey.DependencyProperty); }
            private set { SetValue(HasPropertiesPropertyKey, value); }
        }
    }
}
