/*
 * Draws a 16-unit-wide ruler strip along one edge of the content, with tick marks, numeric labels
 * and a set of colored markers. The template supplies a root canvas, and two child canvases split
 * the work: Draw fills the tick canvas from the control's length, and Render rebuilds the marker
 * canvas from the Markers collection. A change of Dock redraws only the ticks, a change to the
 * contents of Markers redraws only the markers, and a size change redraws both. Nothing is drawn
 * until OnApplyTemplate has created the canvases.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using FirstFloor.XamlSpy.UI.Converters;

namespace FirstFloor.XamlSpy.UI.Controls {
    /// <summary>
    /// Renders ruler.
    /// </summary>
    public class RulerControl : ControlBase {

        /// <summary>
        /// Defines Dock property.
        /// </summary>
        public static readonly DependencyProperty DockProperty =
            DependencyProperty.Register("Dock", typeof(Dock), typeof(RulerControl), new PropertyMetadata(Dock.Top, DockChanged));

        /// <summary>
        /// Defines Markers property.
        /// </summary>
        public static readonly DependencyProperty MarkersProperty =
            DependencyProperty.Register("Markers", typeof(ObservableCollection<RulerMarker>), typeof(RulerControl), new PropertyMetadata(null, MarkersChanged));

        /// <summary>
        /// Only the tick layer is rebuilt here; markers already on the marker canvas keep the
        /// layout of the previous Dock until Render runs again.
        /// </summary>
        static void DockChanged(DependencyObject e, DependencyPropertyChangedEventArgs o) {
            ((RulerControl)e).Draw();
        }

        static void MarkersChanged(DependencyObject e, DependencyPropertyChangedEventArgs o) {
            ((RulerControl)e).MarkersChanged((ObservableCollection<RulerMarker>)o.OldValue, (ObservableCollection<RulerMarker>)o.NewValue);
        }

        /// <summary>
        /// Moves the CollectionChanged subscription from the old collection to the new one, so
        /// edits to a collection no longer assigned to Markers stop redrawing this control.
        /// Assigning a new collection does not itself call Render.
        /// </summary>
        void MarkersChanged(ObservableCollection<RulerMarker> oldCollection, ObservableCollection<RulerMarker> newCollection) {
            if (oldCollection != null) {
                oldCollection.CollectionChanged -= CollectionChanged;
            }

            if (newCollection != null) {
                newCollection.CollectionChanged += CollectionChanged;
            }
        }

        /// <summary>
        /// Any add, remove, replace or reset rebuilds every marker from scratch rather than
        /// applying only the change described in e.
        /// </summary>
        void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            Render();
        }

        /// <summary>
        /// Tick count and label positions depend on the current length, so both layers are rebuilt
        /// whenever the size changes.
        /// </summary>
        void RulerControlSizeChanged(object sender, SizeChangedEventArgs e) {
            Draw();
            Render();
        }

        public RulerControl()
            : base("Classic/RulerControl.xaml") {

            // Assigning through the dependency property runs MarkersChanged, which subscribes to
            // this empty collection so that markers added later are drawn.
            Markers = new ObservableCollection<RulerMarker>();

            SizeChanged += RulerControlSizeChanged;
        }

        public Dock Dock {
            get { return(Dock)GetValue(DockProperty); }
            set { SetValue(DockProperty, value); }
        }

        public ObservableCollection<RulerMarker> Markers {
            get { return (ObservableCollection<RulerMarker>)GetValue(MarkersProperty); }
            set { SetValue(MarkersProperty, value); }
        }

        /// <summary>
        /// Root canvas from the template; it stays null until OnApplyTemplate, and both Draw and
        /// Render return early while it is null.
        /// </summary>
        Canvas overlayHost;
        /// <summary>
        /// Holds the tick lines and their number labels; Draw clears and refills it.
        /// </summary>
        Canvas textHost;
        /// <summary>
        /// Holds marker pointers, labels and link bands; Render clears and refills it. It is added
        /// after textHost, so at equal z-index it draws above the ticks.
        /// </summary>
        Canvas markerHost;

        public override void OnApplyTemplate() {
            // A second template application is refused with an exception instead of creating a
            // second pair of canvases.
            if (overlayHost != null) {
                throw new InvalidOperationException("Root already initialied.");
            }

            overlayHost = (Canvas) GetTemplateChild("RootElement");
            // A template without a RootElement canvas leaves all three canvases null, so nothing
            // is ever drawn.
            if (overlayHost != null) {
                textHost = new Canvas();
                markerHost = new Canvas();
                overlayHost.Children.Add(textHost);
                overlayHost.Children.Add(markerHost);
            }
        }

        /// <summary>
        /// Builds a 48-unit-wide label whose visibility, background, alignment, text and foreground
        /// are bound to the marker, so later changes to those marker properties update it without
        /// another Render. Its place along the ruler follows Position through SnapToGridConverter;
        /// its offset across the ruler and its rotation depend on Dock and Embed.
        /// </summary>
        FrameworkElement CreateText(RulerMarker marker) {
            var textBlock = new TextBlock();
            var border = new Border {
                Child = textBlock,
                CornerRadius = new CornerRadius(2),
                Padding = new Thickness(2, 0, 2, 0),
            };
            var grid = new Grid {
                DataContext = marker,
                Width = 48,
            };
            grid.Children.Add(border);
            grid.SetBinding(UIElement.VisibilityProperty, new Binding {
                Path = new PropertyPath("Embed"),
            });
            border.SetBinding(Border.BackgroundProperty, new Binding {
                Path = new PropertyPath("Color"),
                Converter = new ColorToBrushConverter(),
            });
            border.SetBinding(FrameworkElement.HorizontalAlignmentProperty, new Binding {
                Path = new PropertyPath("HorizontalTextAlignment"),
            });
            textBlock.SetBinding(TextBlock.TextProperty, new Binding {
                Path = new PropertyPath("Text"),
            });
            textBlock.SetBinding(TextBlock.ForegroundProperty, new Binding {
                Path = new PropertyPath("ForegroundColor"),
                Converter = new ColorToBrushConverter(),
            });
            // On the left the label is turned -90 degrees so it reads along the vertical strip,
            // and a marker that is not embedded is pushed 16 units right, past the strip. This
            // dock passes 24 to the converter, where the other docks pass -24.
            if (Dock == Dock.Left) {
                if (!marker.Embed) {
                    Canvas.SetLeft(grid, 16);
                }
                grid.RenderTransform = new RotateTransform {
                    Angle = -90,
                };
                grid.SetBinding(Canvas.TopProperty, new Binding {
                    Path = new PropertyPath("Position"),
                    Converter = new SnapToGridConverter(),
                    ConverterParameter = 24.0,
                });
            } else if (Dock == Dock.Top) {
                // On a top ruler a non-embedded label sits just below the 16-unit strip; an
                // embedded one stays at the top edge.
                if (!marker.Embed) {
                    Canvas.SetTop(grid, 16);
                }
                grid.SetBinding(Canvas.LeftProperty, new Binding {
                    Path = new PropertyPath("Position"),
                    Converter = new SnapToGridConverter(),
                    ConverterParameter = -24.0,
                });
            } else if (Dock == Dock.Right) {
                // On the right the rotation is +90 degrees and, unlike the left ruler, it is the
                // embedded label that is shifted 16 units.
                grid.RenderTransform = new RotateTransform {
                    Angle = 90,
                };
                grid.SetBinding(Canvas.TopProperty, new Binding {
                    Path = new PropertyPath("Position"),
                    Converter = new SnapToGridConverter(),
                    ConverterParameter = -24.0,
                });
                if (marker.Embed) {
                    Canvas.SetLeft(grid, 16);
                }
            } else {
                // Bottom ruler: the vertical offset is computed from the text block's ActualHeight
                // at creation time, placing an embedded label 3 units above 16 minus that height
                // and any other label that height above the strip.
                grid.SetBinding(Canvas.LeftProperty, new Binding {
                    Path = new PropertyPath("Position"),
                    Converter = new SnapToGridConverter(),
                    ConverterParameter = -24.0,
                });
                if (marker.Embed) {
                    Canvas.SetTop(grid, 16 - textBlock.ActualHeight - 3);
                }
                else {
                    Canvas.SetTop(grid, -textBlock.ActualHeight);
                }
            }
            return grid;
        }
        
        /// <summary>
        /// Rebuilds the marker layer by clearing markerHost and drawing each marker in collection
        /// order. Before the template is applied, or while Width or Height is zero, it returns
        /// without clearing; with a null Markers the layer is left empty.
        /// </summary>
        void Render() {
            if (overlayHost == null || Width == 0 || Height == 0) {
                return;
            }
            markerHost.Children.Clear();
            if (Markers == null) {
                return;
            }

            foreach (var marker in Markers) {
                Render(marker);
            }
        }

        /// <summary>
        /// Adds up to three elements per marker: a 1-unit pointer line, the label from CreateText
        /// and, if LinkedMarker is set, a translucent 5-unit band reaching to the linked marker.
        /// Along the ruler each end follows Position through SnapToGridConverter with no parameter;
        /// across it the coordinates are fixed by Dock.
        /// </summary>
        void Render(RulerMarker marker) {

            // MaxWidth and MaxHeight set how far a StretchLine pointer reaches into the content;
            // they are read once here, so later changes need another Render.
            var maxWidth = MaxWidth;
            var maxHeight = MaxHeight;
            // One binding instance serves both ends of the pointer, so both ends sit on the same
            // snapped position and the line stays perpendicular to the ruler.
            var snapBinding = new Binding {
                Path = new PropertyPath("Position"),
                Converter = new SnapToGridConverter(),
            };
            var pointer = new Line {
                StrokeThickness = 1,
                DataContext = marker,
            };
            // Track decides whether the pointer is shown; the label's visibility is bound
            // separately to Embed in CreateText.
            pointer.SetBinding(UIElement.VisibilityProperty, new Binding {
                Path = new PropertyPath("Track"),
            });
            pointer.SetBinding(Shape.StrokeProperty, new Binding {
                Path = new PropertyPath("Color"),
                Converter = new ColorToBrushConverter(),
            });
            // On Left and Top the pointer runs from the outer edge 0 to the inner edge 16, or to
            // MaxWidth/MaxHeight when stretched. On Right and Bottom it spans 0 to 16, and a
            // stretched pointer starts at minus MaxWidth/MaxHeight, reaching back across the
            // content.
            if (Dock == Dock.Left) {
                pointer.X1 = 0;
                pointer.X2 = marker.StretchLine ? maxWidth : 16;
                pointer.SetBinding(Line.Y1Property, snapBinding);
                pointer.SetBinding(Line.Y2Property, snapBinding);
            } else if (Dock == Dock.Top) {
                pointer.Y1 = 0;
                pointer.Y2 = marker.StretchLine ? maxHeight : 16; 
                pointer.SetBinding(Line.X1Property, snapBinding);
                pointer.SetBinding(Line.X2Property, snapBinding);
            } else if (Dock == Dock.Right) {
                pointer.X1 = marker.StretchLine ? -maxWidth : 0;
                pointer.X2 = 16;
                pointer.SetBinding(Line.Y1Property, snapBinding);
                pointer.SetBinding(Line.Y2Property, snapBinding);
            } else {
                pointer.Y1 = marker.StretchLine ? -maxHeight : 0;
                pointer.Y2 = 16;
                pointer.SetBinding(Line.X1Property, snapBinding);
                pointer.SetBinding(Line.X2Property, snapBinding);
            }

            markerHost.Children.Add(pointer);
            markerHost.Children.Add(CreateText(marker));

            double thickness = 5;
            if (marker.LinkedMarker != null) {
                var line = new Line {
                    DataContext = marker,
                    StrokeThickness = thickness,
                    Opacity = 0.5,
                };
                // Z-index 1 lifts the band above the pointer and labels, which keep the default of
                // 0.
                Panel.SetZIndex(line, 1);
                line.SetBinding(Shape.StrokeProperty, new Binding {
                    Path = new PropertyPath("Color"),
                    Converter = new ColorToBrushConverter(),
                });
                // The band is centered half its thickness inside the edge facing the content: 16 -
                // 5/2 = 13.5 for Left and Top, 5/2 = 2.5 for Right and Bottom, so the whole 5-unit
                // stroke stays within the 16-unit strip.
                if (Dock == Dock.Left || Dock == Dock.Right) {
                    if (Dock == Dock.Left) {
                        line.X1 = 16 - thickness/2;
                        line.X2 = 16 - thickness/2;
                    }
                    else {
                        line.X1 = thickness/2;
                        line.X2 = thickness/2;
                    }
                    line.SetBinding(Line.Y1Property, new Binding {
                        Path = new PropertyPath("Position"),
                        Converter = new SnapToGridConverter(),
                    });
                    // The second end follows the linked marker's Position through the LinkedMarker
                    // path, while the first follows this marker's own Position.
                    line.SetBinding(Line.Y2Property, new Binding {
                        Path = new PropertyPath("LinkedMarker.Position"),
                        Converter = new SnapToGridConverter(),
                    });
                }
                else {
                    if (Dock == Dock.Top) {
                        line.Y1 = 16 - thickness/2;
                        line.Y2 = 16 - thickness/2;
                    }
                    else {
                        line.Y1 = thickness/2;
                        line.Y2 = thickness/2;
                    }
                    line.SetBinding(Line.X1Property, new Binding {
                        Path = new PropertyPath("Position"),
                        Converter = new SnapToGridConverter(),
                    });
                    line.SetBinding(Line.X2Property, new Binding {
                        Path = new PropertyPath("LinkedMarker.Position"),
                        Converter = new SnapToGridConverter(),
                    });
                }
                markerHost.Children.Add(line);
            }
        }

        /// <summary>
        /// Rebuilds the tick layer along the control's length, Width for Top and Bottom or Height
        /// for Left and Right. Ticks come every 2 units; multiples of 10 get length 7, the rest 3,
        /// and multiples of 50 other than 0 also get a number label. For a length of 120: ticks at
        /// 0, 2, ..., 118, long ones at 0, 10, ..., 110, labels "50" and "100".
        /// </summary>
        void Draw() {
            var source = Width;
            if (Dock == Dock.Left || Dock == Dock.Right) {
                source = Height;
            }
            
            if (overlayHost == null || source == 0) {
                return;
            }

            textHost.Children.Clear();
            for (var i = 0; i < source; i += 2) {
                double length;

                if (i%50 == 0) {
                    length = 7;
                    // Labels go through CreateText with a throwaway RulerMarker whose Position is
                    // the tick offset, so they snap and rotate the same way as real markers.
                    if (i > 0) {
                        textHost.Children.Add(CreateText(new RulerMarker(null, false, true) {
                            Position = i,
                            Text = i.ToString(CultureInfo.InvariantCulture)
                        }));
                    }
                }
                else if (i%10 == 0) {
                    length = 7;
                }
                else {
                    length = 3;
                }

                // A thin 0.5 stroke in the palette's tick color; every tick is placed half a unit
                // past its offset along the ruler.
                var line = new Line {
                    Stroke = new SolidColorBrush(Palette.RulerTick),
                    StrokeThickness = 0.5,
                };
                // Ticks start at the edge facing the content, 16 on Left and Top and 0 on Right
                // and Bottom, and grow outward by their length; a 7-unit tick on a Left ruler runs
                // from x 16 to x 9.
                if (Dock == Dock.Left) {
                    line.Y1 = i + 0.5;
                    line.Y2 = i + 0.5;
                    line.X1 = 16;
                    line.X2 = 16 - length;
                }
                else if (Dock == Dock.Top) {
                    line.X1 = i + 0.5;
                    line.X2 = i + 0.5;
                    line.Y1 = 16;
                    line.Y2 = 16 - length;
                }
                else if (Dock == Dock.Right) {
                    line.Y1 = i + 0.5;
                    line.Y2 = i + 0.5;
                    line.X1 = 0;
                    line.X2 = length;
                }
                else {
                    line.X1 = i + 0.5;
                    line.X2 = i + 0.5;
                    line.Y1 = 0;
                    line.Y2 = length;
                }
                textHost.Children.Add(line);
            }
        }
    }
}
