using FirstFloor.XamlSpy.ComponentModel;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace FirstFloor.XamlSpy.Windows.Forms
{
	/// <summary>
	/// Property grid that reaches private WinForms PropertyGrid members through reflection to read
	/// and set the scroll position, select items by label and report mouse and scroll changes.
	/// </summary>
	public class CustomPropertyGrid : PropertyGrid, IServiceProvider, IMouseButtonHandler
	{
		FieldInfo _viewInfo;
		FieldInfo _canvasInfo;
		MethodInfo _rescanMethodInfo;
		Control _canvas;
		PropertyFilterAttribute _filter;
		ScrollBar _scrollBar;
		public CustomPropertyGrid()
		{
			this.CommandsVisibleIfAvailable = false;
			this.HelpVisible = false;
			this.ToolbarVisible = false;

			Type thisType = typeof(PropertyGrid);

			_viewInfo = thisType.GetField("gridView", BindingFlags.NonPublic | BindingFlags.Instance);
			FieldInfo canvasInfo = thisType.GetField("outerView", BindingFlags.NonPublic | BindingFlags.Instance);

			// The inner view is read from a private field, so the constructor throws if that field
			// is absent or renamed.
			_canvas = (Control)canvasInfo.GetValue(this);
			_site = new PropertyGridSite(this);

			Type viewType = _canvas.GetType();
			_canvasInfo = viewType.GetField("dropDownHolder", BindingFlags.NonPublic | BindingFlags.Instance);
			_rescanMethodInfo = viewType.GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance);

			PropertyInfo scrollBarInfo = viewType.GetProperty("VScrollBar", BindingFlags.NonPublic | BindingFlags.Instance);
			_scrollBar = (ScrollBar)scrollBarInfo.GetValue(_canvas, null);

			// Scrolling by any means, including the thumb, raises ScrollBarStateChanged.
			_scrollBar.ValueChanged += new EventHandler(HandleScrollBarValueChanged);

			TheApp.Current.RegisterMouseButtonHandler(this);
			// Starts with a null filter so that _filter is set before PropertyFilter is read.
			UpdatePropertyFilter(null);
		}

		public event MouseEventHandler MouseButtonUp;
		public event EventHandler ScrollBarStateChanged;

		public string PropertyFilter
		{
			get { return _filter.Filter; }
			set
			{
				// Skips the refresh when the filter is unchanged.
				if (_filter.Filter != value)
				{
					UpdatePropertyFilter(value);
					this.Refresh();
					OnScrollBarStateChanged();
				}
			}
		}
		private void UpdatePropertyFilter(string filter)
		{
			_filter = new PropertyFilterAttribute(filter);
			// BrowsableAttributes requires properties to match every attribute given, so the grid
			// shows only those matching both Browsable(true) and the filter.
			this.BrowsableAttributes = new AttributeCollection(new BrowsableAttribute(true), _filter);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			OnScrollBarStateChanged();
		}
		private void HandleScrollBarValueChanged(object sender, EventArgs e)
		{
			OnScrollBarStateChanged();
		}
		private void OnScrollBarStateChanged()
		{
			if (ScrollBarStateChanged != null)
			{
				ScrollBarStateChanged(this, EventArgs.Empty);
			}
		}

		internal ScrollBarInfo GetScrollBarInfo()
		{
			ScrollBarInfo info = new ScrollBarInfo();
			info.Value = _scrollBar.Value;
			info.MaxValue = _scrollBar.Maximum;
			// The view scrolls by its scroll bar, so its position is the first row shown.
			info.ScrollPosition = _scrollBar.Value;
			return info;
		}

		/// <summary>
		/// Gets the rows of the view as its scroll bar counts them: the rows that fit, all rows
		/// (none while the scroll bar is hidden, when all fit) and the first row shown.
		/// </summary>
		internal ViewInfo ViewInformation
		{
			get
			{
				return new ViewInfo
				{
					VisibleRows = _scrollBar.LargeChange,
					TotalRows = _scrollBar.Visible ? _scrollBar.Maximum + 1 : 0,
					TopRow = _scrollBar.Value
				};
			}
		}

		/// <summary>
		/// Draws the selected row again, so that it shows in the colors set next.
		/// </summary>
		internal void RefreshSelectedItemIfNecessary()
		{
			if (this.SelectedGridItem != null)
			{
				_canvas.Invalidate();
			}
		}

		internal void SetVerticalPosition(int value)
		{
			// Scrolls as if the thumb were dragged to the given value.
			_rescanMethodInfo.Invoke(_canvas, new object[] { null, new ScrollEventArgs(ScrollEventType.ThumbTrack, value) });
		}

		public void SelectGridItem(string label)
		{
			if (_canvas != null && !string.IsNullOrEmpty(label))
			{
				MethodInfo methodInfo = _canvas.GetType().GetMethod("EnumAllGridItems", BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { }, null);
				if (methodInfo != null)
				{
					IEnumerable items = methodInfo.Invoke(_canvas, null) as IEnumerable;
					if (items != null)
					{
						// Selects the first item whose label matches exactly; if none matches, the
						// selection stays as it was.
						GridItem item = items.OfType<GridItem>().Where(o => o.Label == label).FirstOrDefault();
						if (item != null)
						{
							this.SelectedGridItem = item;
						}
					}
				}
			}
		}

		internal void RefreshView()
		{
			// Clears the private grid view field on PropertyGrid.
			if (_viewInfo != null)
				_viewInfo.SetValue(this, null);
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);

			// unconvered hack - shift the underlying grid by 1px to the uppper left corener
			// and stretched it 1px widht and height, so that it has a sharp rectangular border
			int scrollbarWidth = 0;
			if (_scrollBar != null && _scrollBar.Visible)
			{
				scrollbarWidth = _scrollBar.Width;
			}
			if (_canvas != null)
			{
				_canvas.Left = -1;
				_canvas.Top = -1;
				// The extra scrollbar width pushes the inner scrollbar past the right edge, so it
				// stays out of view.
				_canvas.Width = this.Width + scrollbarWidth + 2;
				_canvas.Height = this.Height + 2;
			}
		}

		private ISite _site;
		public override ISite Site
		{
			get { return _site; }
			// The site is fixed at construction and cannot be replaced.
			set { throw new NotSupportedException(); }
		}

		object IServiceProvider.GetService(Type serviceType)
		{
			if (serviceType == typeof(IPropertyValueUIService))
			{
				return new PropertyValueUIService();
			}
			return base.GetService(serviceType);
		}

		IntPtr IMouseButtonHandler.HWnd
		{
			get { return _canvas.Handle; }
		}
		void IMouseButtonHandler.OnMouseButtonUp(MouseEventArgs e)
		{
			if (MouseButtonUp != null)
			{
				MouseButtonUp(this, e);
			}
			// A mouse release can end a scroll drag, so the scroll state is reported again.
			OnScrollBarStateChanged();
		}

		internal sealed class ViewInfo
		{
			public int VisibleRows { get; set; }

			public int TotalRows { get; set; }

			public int TopRow { get; set; }
		}

		internal sealed class ScrollBarInfo
		{
			double _scrollPosition;
			double _value;
			double _maxValue;

			public double Value
			{
				get { return _value; }
				set { _value = value; }
			}

			public double MaxValue
			{
				get { return _maxValue; }
				set { _maxValue = value; }
			}

			public double ScrollPosition
			{
				get { return _scrollPosition; }
				set { _scrollPosition = value; }
			}
		}
	}
}
