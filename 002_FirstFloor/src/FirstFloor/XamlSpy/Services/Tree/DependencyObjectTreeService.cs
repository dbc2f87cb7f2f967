/*
 * Base tree service for WPF dependency objects. Navigation uses VisualTreeHelper, except that a
 * Popup with content reports only its Child. Keys are numeric handles assigned lazily by GetKey.
 * Each handle is stored on the object through a private attached property and mapped back through
 * a dictionary of weak references. GetObject therefore resolves only keys this instance has
 * issued, and it drops entries whose object is gone or no longer available. RenderToBitmap
 * snapshots an element, or a window's content, into scaled BGRA pixels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FirstFloor.XamlSpy.Services.Tree
{
	abstract class DependencyObjectTreeService : VisualTreeService<DependencyObject>, IVisualTreeTranslatable
	{
		public static readonly DependencyProperty IsInternalPopupProperty = DependencyProperty.RegisterAttached("IsInternalPopup", typeof(bool), typeof(DependencyObjectTreeService), null);
		/// <summary>
		/// Holds each object's handle; the default of 0 means no handle has been assigned yet.
		/// </summary>
		static readonly DependencyProperty HandleProperty = DependencyProperty.RegisterAttached("Handle", typeof(long), typeof(DependencyObjectTreeService), null);

		/// <summary>
		/// Weak references keep this map from holding inspected objects alive.
		/// </summary>
		Dictionary<long, WeakReference> objects = new Dictionary<long, WeakReference>();
		/// <summary>
		/// Handles start at 1 because Increment runs before the first use, so 0 never collides with
		/// the unassigned default.
		/// </summary>
		long handleBase;

		protected DependencyObjectTreeService()
		{
		}

		public override DependencyObject GetParent(DependencyObject o)
		{
			if (o == null)
				throw new ArgumentNullException("o");

			return VisualTreeHelper.GetParent(o);
		}

		public override IEnumerable<DependencyObject> GetChildren(DependencyObject o)
		{
			if (o == null)
				throw new ArgumentNullException("o");

			var popup = o as Popup;
			if (popup != null && popup.Child != null)
			{
				// A popup's content is not reached through VisualTreeHelper, so its Child is
				// reported as the sole child.
				yield return popup.Child;
				yield break;
			}

			int count = VisualTreeHelper.GetChildrenCount(o);
			for (int i = 0; i < count; i++)
				yield return VisualTreeHelper.GetChild(o, i);
		}

		public override string GetKey(DependencyObject o)
		{
			if (o == null)
				throw new ArgumentNullException("o");

			long handle = (long) o.GetValue(HandleProperty);
			if (handle == 0)
			{
				handle = Interlocked.Increment(ref handleBase);
				o.SetValue(HandleProperty, handle);
				objects.Add(handle, new WeakReference(o));
			}
			return handle.ToString(CultureInfo.InvariantCulture);
		}

		public override DependencyObject GetObject(string key)
		{
			long handle;
			// A non-numeric key throws rather than returning null; an unknown numeric key returns
			// null.
			if (!long.TryParse(key, out handle))
				throw new ArgumentException(TextFormatter.Format("Invalid handle {0}", key));

			WeakReference weakReference;
			if (this.objects.TryGetValue(handle, out weakReference))
			{
				if (weakReference.IsAlive)
				{
					var o = (DependencyObject)weakReference.Target;
					if (this.IsAvailable(o))
						return o;
				}

				// remove stale weak reference
				this.objects.Remove(handle);
			}
			return null;
		}

		public override string GetName(DependencyObject o)
		{
			var name = (string)o.GetValue(FrameworkElement.NameProperty);
			if (!string.IsNullOrEmpty(name))
				return name;
			else
				return null;
		}

		public override string GetSourceInfo(DependencyObject o)
		{
			return XamlMetadata.GetSourceInfo(o);
		}

		public string GetVisualTreeKey(string key)
		{
			if (key == null)
				throw new ArgumentNullException("key");

			return key;
		}

		public override _Bitmap RenderToBitmap(DependencyObject visual, double maxWidth, double maxHeight)
		{
			var window = visual as Window;
			// A window is rendered through its content.
			if (window != null)
				visual = window.Content as DependencyObject;

			var e = visual as FrameworkElement;
			if (e == null || e.ActualWidth == 0 || e.ActualHeight == 0)
				return null;

			var elementSize = e.GetActualSize();

			double scaleFactor = 1;

			// A zero maximum leaves that dimension unconstrained. For example, an 800x600 element
			// with both maximums at 200 gives ratioX 0.25 and ratioY 0.333, so the scale is 0.25
			// and the bitmap is 200x150.
			if (maxWidth != 0 || maxHeight != 0)
			{
				if (elementSize.Width > maxWidth || elementSize.Height > maxHeight)
				{
					double ratioX = maxWidth != 0 ? maxWidth / e.ActualWidth : 1;
					double ratioY = maxHeight != 0 ? maxHeight / e.ActualHeight : 1;
					scaleFactor = Math.Min(ratioX, ratioY);
				}
			}

			// Clamped so that tiny elements or scales still yield at least one pixel.
			var width = Math.Max(1, (int)(elementSize.Width * scaleFactor));
			var height = Math.Max(1, (int)(elementSize.Height * scaleFactor));

			// The DPI is scaled by the same factor, so rendering shrinks the visual into the
			// smaller pixel grid.
			var bitmap = new RenderTargetBitmap(width, height, 96 * scaleFactor, 96 * scaleFactor, PixelFormats.Pbgra32);
			bitmap.Render(e);

			// Pbgra32 uses four bytes per pixel, so each row is PixelWidth * 4 bytes.
			var pixels = new byte[width * height * 4];
			var rowBytes = bitmap.PixelWidth * 4;
			bitmap.CopyPixels(pixels, rowBytes, 0);


			return new _Bitmap
			{
				IsBgra = true,
				PixelWidth = bitmap.PixelWidth,
				PixelHeight = bitmap.PixelHeight,
				Pixels = pixels,
			};
		}
	}
}
