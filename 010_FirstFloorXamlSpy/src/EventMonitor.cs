/*
 * Captures routed input and focus events on a UI element tree and forwards descriptions of them to
 * remote clients that have registered as listeners. A static list of typed handler wrappers is
 * built once and shared by every monitor. Each monitor attaches all of these wrappers to its root
 * element with handled events included, and also sends pointer moves and key presses straight to
 * its UIService. Every captured event ends in OnEvent, which does nothing unless at least one
 * listener is registered and the shared filter enables that event name. The listener set and the
 * filter are static, so they span all monitors, and Dispose detaches what Initialize attached.
 */
namespace FirstFloor.XamlSpy {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using FirstFloor.XamlSpy.ComponentModel;
    using FirstFloor.XamlSpy.Services;
    using Windows.Foundation;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Controls.Primitives;
    using Windows.UI.Xaml.Input;
    using Windows.UI.Xaml.Media;

    public class EventMonitor : IDisposable {

        // Fields

        private static List<EventHandler> eventHandlers = new List<EventHandler>(CreateEventHandlers());
        /// <summary>
        /// Static initializers run in textual order, so eventHandlers is already filled when
        /// CreateEventFilter reads it; moving this line above eventHandlers would make that read
        /// see null.
        /// </summary>
        private static EventFilter eventFilter = CreateEventFilter();
        /// <summary>
        /// Used as a set of listener client ids: only the keys are read, and every value stored is
        /// null.
        /// </summary>
        private static Dictionary<Guid, object> eventListeners = new Dictionary<Guid, object>();
        private UIService service;
        private UIElement element;
        /// <summary>
        /// Kept so that Dispose can pass RemoveHandler the same delegate instance that AddHandler
        /// received.
        /// </summary>
        private KeyEventHandler keyDownHandler;
        private bool disposed;

        // Constructors

        internal EventMonitor(UIService service, Window window) {
            // Requires the window's Content to be a FrameworkElement, because the as-cast yields
            // null otherwise and Initialize dereferences the element immediately.
            this.Initialize(service, window.Content as FrameworkElement);
        }

        internal EventMonitor(UIService service, Popup popup) {
            // The direct cast throws InvalidCastException when the popup's child is not a
            // FrameworkElement.
            this.Initialize(service, (FrameworkElement)popup.Child);
        }

        internal EventMonitor(UIService service, FrameworkElement element) {
            Initialize(service, element);
        }

        // Properties

        /// <summary>
        /// Gets a reference to the currently active event filter.
        /// </summary>
        /// <value>An instance of a <see cref="EventFilter"/> class.</value>
        public static EventFilter EventFilter {
            // The filter is created once, at type initialization, and shared by all monitors, so a
            // change to it affects every monitored tree.
            get { return eventFilter; }
        }

        // Methods

        private static IEnumerable<EventHandler> CreateEventHandlers() {
            // Each entry pairs a UIElement routed event with a wrapper whose typed delegate
            // matches that event's handler signature. The type and event names passed here form
            // the filter key, e.g. "UIElement.Tapped".
            yield return EventHandler.CreateDoubleTappedEventHandler(
                typeof(UIElement).Name, "DoubleTapped", UIElement.DoubleTappedEvent);
            yield return EventHandler.CreateDragEventHandler(typeof(UIElement).Name,
                "DragEnter", UIElement.DragEnterEvent);
            yield return EventHandler.CreateDragEventHandler(typeof(UIElement).Name,
                "DragLeave", UIElement.DragLeaveEvent);
            yield return EventHandler.CreateDragEventHandler(typeof(UIElement).Name,
                "DragOver", UIElement.DragOverEvent);
            yield return EventHandler.CreateDragEventHandler(typeof(UIElement).Name,
                "Drop", UIElement.DropEvent);
            yield return EventHandler.CreateHoldingEventHandler(typeof(UIElement).Name,
                "Holding", UIElement.HoldingEvent);
            yield return EventHandler.CreateKeyEventHandler(typeof(UIElement).Name,
                "KeyDown", UIElement.KeyDownEvent);
            yield return EventHandler.CreateKeyEventHandler(typeof(UIElement).Name,
                "KeyUp", UIElement.KeyUpEvent);
            yield return EventHandler.CreateManipulationCompletedEventHandler(
                typeof(UIElement).Name, "ManipulationCompleted", UIElement.ManipulationCompletedEvent);
            yield return EventHandler.CreateManipulationDeltaEventHandler(
                typeof(UIElement).Name, "ManipulationDelta", UIElement.ManipulationDeltaEvent);
            yield return EventHandler.CreateManipulationInertiaStartingEventHandler(
                typeof(UIElement).Name, "ManipulationInertiaStarting", UIElement.ManipulationInertiaStartingEvent);
            yield return EventHandler.CreateManipulationStartedEventHandler(
                typeof(UIElement).Name, "ManipulationStarted", UIElement.ManipulationStartedEvent);
            yield return EventHandler.CreateManipulationStartingEventHandler(
                typeof(UIElement).Name, "ManipulationStarting", UIElement.ManipulationStartingEvent);
            yield return EventHandler.CreatePointerEventHandler(typeof(UIElement).Name,
                "PointerCanceled", UIElement.PointerCanceledEvent);
            yield return EventHandler.CreatePointerEventHandler(typeof(UIElement).Name,
                "PointerCaptureLost", UIElement.PointerCaptureLostEvent);
            yield return EventHandler.CreatePointerEventHandler(typeof(UIElement).Name,
                "PointerEntered", UIElement.PointerEnteredEvent);
            yield return EventHandler.CreatePointerEventHandler(typeof(UIElement).Name,
                "PointerExited", UIElement.PointerExitedEvent);
            yield return EventHandler.CreatePointerEventHandler(typeof(UIElement).Name,
                "PointerMoved", UIElement.PointerMovedEvent);
            yield return EventHandler.CreatePointerEventHandler(typeof(UIElement).Name,
                "PointerPressed", UIElement.PointerPressedEvent);
            yield return EventHandler.CreatePointerEventHandler(typeof(UIElement).Name,
                "PointerReleased", UIElement.PointerReleasedEvent);
            yield return EventHandler.CreatePointerEventHandler(typeof(UIElement).Name,
                "PointerWheelChanged", UIElement.PointerWheelChangedEvent);
            yield return EventHandler.CreateRightTappedEventHandler(typeof(UIElement).Name,
                "RightTapped", UIElement.RightTappedEvent);
            yield return EventHandler.CreateTappedEventHandler(typeof(UIElement).Name,
                "Tapped", UIElement.TappedEvent);
        }

        private static EventFilter CreateEventFilter() {
            // Every wrapped event starts enabled, keyed by the same "Type.Event" name that its
            // wrapper later passes to OnEvent.
            var result = new EventFilter(eventHandlers.Select(handler => new EventInfo {
                FullEventName = handler.Name,
                Enabled = true,
            }));
            // add some child control events
            result.AddEvent("UIElement.GotFocus", true);
            // These two focus entries have no wrapper in eventHandlers; they are reported through
            // OnGotFocus and OnLostFocus, whose names match these keys.
            result.AddEvent("UIElement.LostFocus", true);

            return result;
        }

        /// <summary>
        /// Called once from each constructor. The element must be non-null because it is subscribed
        /// to immediately.
        /// </summary>
        private void Initialize(UIService service, UIElement element) {
            this.service = service;
            this.element = element;
            // PointerMoved, GotFocus and LostFocus use plain event syntax, so these three only see
            // events not already marked handled when they reach this element.
            this.element.PointerMoved += OnPointerMoved;
            this.element.GotFocus += OnGotFocus;
            this.element.LostFocus += OnLostFocus;
            this.keyDownHandler = new KeyEventHandler(OnKeyDown);
            // Passing true for handledEventsToo lets the service see key presses even after a
            // control inside the tree has handled them. KeyDown is also wrapped in eventHandlers,
            // so a key press reaches both the service and OnEvent.
            this.element.AddHandler(UIElement.KeyDownEvent, this.keyDownHandler, true);

            // Because the list is static, the same wrapper instances and delegates are attached to
            // every monitored element.
            foreach (EventHandler handler in eventHandlers)
                handler.Attach(this.element);
        }

        private void OnPointerMoved(object sender, PointerRoutedEventArgs e) {
            // Forwarded to the service regardless of the filter or listener set; the PointerMoved
            // wrapper separately reports the same movement through OnEvent.
            this.service.OnPointerMoved(sender, e);
        }

        private void OnKeyDown(object sender, KeyRoutedEventArgs e) {
            this.service.OnKeyDown(sender, e);
        }

        private void OnGotFocus(object sender, RoutedEventArgs e) {
            // nameof yields "UIElement" and "GotFocus", which matches the filter key
            // "UIElement.GotFocus" added in CreateEventFilter.
            OnEvent(nameof(UIElement), nameof(UIElement.GotFocus), sender, e);
        }
        private void OnLostFocus(object sender, RoutedEventArgs e) {
            OnEvent(nameof(UIElement), nameof(UIElement.LostFocus), sender, e);
        }

        /// <summary>
        /// Shared sink for every captured event. The checks run cheapest first: listener presence,
        /// then the filter, and only then reflection over the event data. With no listeners, an
        /// event costs one Any call. Null eventData is ignored.
        /// </summary>
        public static void OnEvent(string typeName, string eventName, object sender, object eventData) {
            bool hasRemotes = eventListeners.Any();
            if (eventData != null) {
                // Suppose event filter is disabled, don't bother generating the event data.
                if (hasRemotes && eventFilter.IsEnabled(typeName, eventName)) {
                    // Both the handled flag and the details string are read from the properties of
                    // the event data's runtime type.
                    TypeDefinition typeDefinition = TypeDefinition.GetTypeDefinition(eventData.GetType());
                    // check if event is handled
                    bool isHandled = IsEventHandled(typeDefinition, eventData);
                    string eventDetails = GetEventDetails(typeDefinition, eventData);
                    // id stays Guid.Empty, and sender type and name stay null, unless the event
                    // data is a RoutedEventArgs whose OriginalSource is a DependencyObject.
                    Guid id = Guid.Empty;
                    string senderType = null;
                    string senderName = null;
                    RoutedEventArgs routedEventArgs;
                    if ((routedEventArgs = eventData as RoutedEventArgs) != null && routedEventArgs.OriginalSource != null) {
                        // The reported sender is the element where the event originated, not the
                        // element this monitor's handler is attached to.
                        var senderDependencyObject = routedEventArgs.OriginalSource as DependencyObject;
                        if (senderDependencyObject != null) {
                            id = senderDependencyObject.GetId();
                            senderType = senderDependencyObject.GetType().Name;
                            senderName = senderDependencyObject.GetName();
                        }
                    }

                    // The broadcast goes only to the registered listener ids, together with this
                    // client's own id; OnEvent does not wait for it to complete.
                    var client = XamlSpyConnection.Current.Client;
                    client.BroadcastAsync(eventListeners.Keys, "uic", "OnRemoteClientEvent", client.ClientId, id,
                        senderType, senderName, eventName, isHandled, eventDetails);
                }
            }
        }

        internal static void RegisterEventListener(Guid clientId) {
            // Indexer assignment turns a repeated registration of the same id into an overwrite
            // rather than the exception Add would throw.
            eventListeners[clientId] = null;
        }

        internal static void UnregisterEventListener(Guid clientId) {
            // Removing an id that was never registered leaves the set unchanged without throwing.
            eventListeners.Remove(clientId);
        }

        private static bool IsEventHandled(TypeDefinition eventDataType, object eventData) {
            // Looks for a property named exactly "Handled". Event data without one counts as not
            // handled; when the property exists, its value is cast to bool.
            PropertyDefinition handledProperty = eventDataType.Properties.FirstOrDefault(p => p.PropertyName == "Handled");
            return handledProperty != null && (bool)handledProperty.GetValue(eventData);
        }

        private static string GetEventDetails(TypeDefinition eventDataType, object eventData) {
            // Builds a single line of "Name: value" pairs.
            StringBuilder eventDataBuilder = new StringBuilder();
            PointerRoutedEventArgs mouseEvent;
            // Pointer events get a position prefix measured relative to the originating element,
            // with at most two decimals: X 12.5 and Y 7 give "Position: 12.5x7".
            if ((mouseEvent = eventData as PointerRoutedEventArgs) != null) {
                Point pos = mouseEvent.GetCurrentPoint(mouseEvent.OriginalSource as UIElement).Position;
                eventDataBuilder.AppendFormat(CultureInfo.InvariantCulture,
                    "Position: {0:0.##}x{1:0.##}", pos.X, pos.Y);
            }

            string value;
            // Hidden properties and values that Converters cannot turn into text are skipped. The
            // ", " separator is added only before non-first items, so output such as "Position:
            // 12.5x7, Name: value" never starts with a comma, whether or not a position was
            // written.
            foreach (PropertyDefinition prop in eventDataType.Properties) {
                if (prop.IsHidden)
                    continue;

                object eventValue = prop.GetValue(eventData);
                if (Converters.TryConvertToString(eventValue, out value)) {
                    if (eventDataBuilder.Length > 0)
                        eventDataBuilder.Append(", ");
                    eventDataBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}", prop.PropertyName, value);
                }
            }
            return eventDataBuilder.ToString();
        }

        public void Dispose() {
            // The disposed flag turns repeated calls into no-ops, so handlers are not removed
            // twice.
            if (!disposed) {
                disposed = true;

                // dispose events
                element.PointerMoved -= OnPointerMoved;
                element.GotFocus -= OnGotFocus;
                element.LostFocus -= OnLostFocus;
                element.RemoveHandler(UIElement.KeyDownEvent, keyDownHandler);

                // Each wrapper's Detach passes the same delegate that its Attach added, which
                // RemoveHandler needs in order to find it.
                foreach (EventHandler handler in eventHandlers)
                    handler.Detach(element);
            }
        }

        // Nested Types

        private class EventHandler {

            // Constructors

            private EventHandler(string typeName, string eventName, RoutedEvent routedEvent, Delegate handler) {
                // Joins type and event with a dot, e.g. "UIElement.KeyDown"; this is the same key
                // as the wrapper's filter entry.
                this.Name = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", typeName, eventName);
                this.TypeName = typeName;
                this.EventName = eventName;
                this.RoutedEvent = routedEvent;
                this.Handler = handler;
            }

            // Properties

            public string Name {
                get;
                private set;
            }

            public string TypeName {
                get;
                private set;
            }

            public string EventName {
                get;
                private set;
            }

            public RoutedEvent RoutedEvent {
                get;
                private set;
            }

            /// <summary>
            /// Typed delegate bound to this instance, kept so that Attach and Detach use the same
            /// object.
            /// </summary>
            private Delegate Handler {
                get;
                set;
            }

            // Methods

            internal void Attach(UIElement element) {
                // handledEventsToo is true, so events are reported even after app code has marked
                // them handled; the handled value sent by OnEvent shows which case applied.
                element.AddHandler(this.RoutedEvent, this.Handler, true);
            }

            internal void Detach(UIElement element) {
                element.RemoveHandler(this.RoutedEvent, this.Handler);
            }

            /// <summary>
            /// Each typed method exists only to satisfy a delegate signature, and all of them
            /// forward this wrapper's type and event names to OnEvent.
            /// </summary>
            private void DoubleTappedEventHandler(object sender, DoubleTappedRoutedEventArgs e) {
                EventMonitor.OnEvent(this.TypeName, this.EventName, sender, e);
            }

            private void DragEventHandler(object sender, DragEventArgs e) {
                EventMonitor.OnEvent(this.TypeName, this.EventName, sender, e);
            }

            private void HoldingEventHandler(object sender, HoldingRoutedEventArgs e) {
                EventMonitor.OnEvent(this.TypeName, this.EventName, sender, e);
            }

            private void KeyEventHandler(object sender, KeyRoutedEventArgs e) {
                EventMonitor.OnEvent(this.TypeName, this.EventName, sender, e);
            }

            private void ManipulationCompletedEventHandler(object sender, ManipulationCompletedRoutedEventArgs e) {
                EventMonitor.OnEvent(this.TypeName, this.EventName, sender, e);
            }

            private void ManipulationDeltaEventHandler(object sender, ManipulationDeltaRoutedEventArgs e) {
                EventMonitor.OnEvent(this.TypeName, this.EventName, sender, e);
            }

            private void ManipulationInertiaStartingEventHandler(object sender,
                ManipulationInertiaStartingRoutedEventArgs e) {
                EventMonitor.OnEvent(this.TypeName, this.EventName, sender, e);
            }

            private void ManipulationStartedEventHandler(object sender, ManipulationStartedRoutedEventArgs e) {
                EventMonitor.OnEvent(this.TypeName, this.EventName, sender, e);
            }

            private void ManipulationStartingEventHandler(object sender, ManipulationStartingRoutedEventArgs e) {
                EventMonitor.OnEvent(this.TypeName, this.EventName, sender, e);
            }

            private void PointerEventHandler(object sender, PointerRoutedEventArgs e) {
                EventMonitor.OnEvent(this.TypeName, this.EventName, sender, e);
            }

            private void RightTappedEventHandler(object sender, RightTappedRoutedEventArgs e) {
                EventMonitor.OnEvent(this.TypeName, this.EventName, sender, e);
            }

            private void TappedEventHandler(object sender, TappedRoutedEventArgs e) {
                EventMonitor.OnEvent(this.TypeName, this.EventName, sender, e);
            }

            internal static EventHandler CreateDoubleTappedEventHandler(
                string typeName, string eventName, RoutedEvent routedEvent) {
                // The delegate must target the new instance, so the object is built with a null
                // handler and the delegate is assigned once the instance exists. Every factory
                // below follows the same two steps.
                var result = new EventHandler(typeName, eventName, routedEvent, null);
                result.Handler = new Windows.UI.Xaml.Input.DoubleTappedEventHandler(result.DoubleTappedEventHandler);
                return result;
            }

            internal static EventHandler CreateDragEventHandler(
                string typeName, string eventName, RoutedEvent routedEvent) {
                var result = new EventHandler(typeName, eventName, routedEvent, null);
                result.Handler = new Windows.UI.Xaml.DragEventHandler(result.DragEventHandler);
                return result;
            }

            internal static EventHandler CreateHoldingEventHandler(
                string typeName, string eventName, RoutedEvent routedEvent) {
                var result = new EventHandler(typeName, eventName, routedEvent, null);
                result.Handler = new Windows.UI.Xaml.Input.HoldingEventHandler(result.HoldingEventHandler);
                return result;
            }

            internal static EventHandler CreateKeyEventHandler(string typeName, string eventName, RoutedEvent routedEvent) {
                var result = new EventHandler(typeName, eventName, routedEvent, null);
                result.Handler = new Windows.UI.Xaml.Input.KeyEventHandler(result.KeyEventHandler);
                return result;
            }

            internal static EventHandler CreateManipulationCompletedEventHandler(
                string typeName, string eventName, RoutedEvent routedEvent) {
                var result = new EventHandler(typeName, eventName, routedEvent, null);
                result.Handler = new Windows.UI.Xaml.Input.ManipulationCompletedEventHandler(result.ManipulationCompletedEventHandler);
                return result;
            }

            internal static EventHandler CreateManipulationDeltaEventHandler(
                string typeName, string eventName, RoutedEvent routedEvent) {
                var result = new EventHandler(typeName, eventName, routedEvent, null);
                result.Handler = new Windows.UI.Xaml.Input.ManipulationDeltaEventHandler(result.ManipulationDeltaEventHandler);
                return result;
            }

            internal static EventHandler CreateManipulationInertiaStartingEventHandler(
                string typeName, string eventName, RoutedEvent routedEvent) {
                var result = new EventHandler(typeName, eventName, routedEvent, null);
                result.Handler =
                    new Windows.UI.Xaml.Input.ManipulationInertiaStartingEventHandler(result.ManipulationInertiaStartingEventHandler);
                return result;
            }

            internal static EventHandler CreateManipulationStartedEventHandler(
                string typeName, string eventName, RoutedEvent routedEvent) {
                var result = new EventHandler(typeName, eventName, routedEvent, null);
                result.Handler = new Windows.UI.Xaml.Input.ManipulationStartedEventHandler(result.ManipulationStartedEventHandler);
                return result;
            }

            internal static EventHandler CreateManipulationStartingEventHandler(
                string typeName, string eventName, RoutedEvent routedEvent) {
                var result = new EventHandler(typeName, eventName, routedEvent, null);
                result.Handler = new Windows.UI.Xaml.Input.ManipulationStartingEventHandler(result.ManipulationStartingEventHandler);
                return result;
            }

            internal static EventHandler CreatePointerEventHandler(
                string typeName, string eventName, RoutedEvent routedEvent) {
                var result = new EventHandler(typeName, eventName, routedEvent, null);
                result.Handler = new Windows.UI.Xaml.Input.PointerEventHandler(result.PointerEventHandler);
                return result;
            }

            internal static EventHandler CreateRightTappedEventHandler(
                string typeName, string eventName, RoutedEvent routedEvent) {
                var result = new EventHandler(typeName, eventName, routedEvent, null);
                result.Handler = new Windows.UI.Xaml.Input.RightTappedEventHandler(result.RightTappedEventHandler);
                return result;
            }

            internal static EventHandler CreateTappedEventHandler(
                string typeName, string eventName, RoutedEvent routedEvent) {
                var result = new EventHandler(typeName, eventName, routedEvent, null);
                result.Handler = new Windows.UI.Xaml.Input.TappedEventHandler(result.TappedEventHandler);
                return result;
            }
        }
    }
}
