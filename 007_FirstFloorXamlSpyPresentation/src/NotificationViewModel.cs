/*
 * Shows one notification at a time and queues the rest, keeping at most one per source id across
 * the shown and queued ones. AddNotification first drops the source's previous notification. It
 * then shows the new one when nothing is shown or its status compares higher than the shown one's,
 * moving the displaced one back into the queue; otherwise it queues it. Clearing promotes the
 * queued notification with the highest status, the newest first on ties. Setting Notification
 * raises change events for itself and for StatusIcon, IsVisible and HasClearNotificationButton,
 * which all derive from it.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Input;
using System.Windows.Media;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.XamlSpy.ApplicationServices;
using FirstFloor.XamlSpy.Presentation.Media;
using FirstFloor.XamlSpy.Presentation.Mui;
using FirstFloor.XamlSpy.Text;
using System.Linq;

namespace FirstFloor.XamlSpy.Presentation
{
    [Export]
    public class NotificationViewModel : NotifyPropertyChanged
    {
        Notification _currentNotification;
        /// <summary>
        /// Queue of waiting notifications; the shown one is never kept here, because promotion
        /// removes it from the list.
        /// </summary>
        readonly List<Notification> _notifations = new List<Notification>();

        public NotificationViewModel()
        {
            // The command ignores its parameter and always runs the parameterless overload.
            ClearNotificationCommand = new RelayCommand(d => ClearNotification());
        }

        public ICommand ClearNotificationCommand
        {
            get;
            private set;
        }
        
        [Import(typeof(IconCache))]
        IIconProvider IconProvider
        {
            get;
            set;
        }

        [Import]
        public ComposableLinkNavigator LinkNavigator
        {
            get;
            private set;
        }

        public Notification Notification
        {
            get { return _currentNotification; }
            private set {
                if (_currentNotification != value)
                {
                    _currentNotification = value;

                    OnPropertyChanged(Vars.Notification);
                    OnPropertyChanged(Vars.StatusIcon);
                    OnPropertyChanged(Vars.IsVisible);
                    OnPropertyChanged(Vars.HasClearNotificationButton);
                }
            }
        }

        public ImageSource StatusIcon
        {
            get
            {
                // With nothing shown the status counts as None, which matches no branch below and
                // yields no icon.
                var status = Notification != null ? Notification.Status : NotificationStatus.None;

                string name = null;
                // Critical and Error share one icon.
                if (status == NotificationStatus.Critical || status == NotificationStatus.Error)
                {
                    name = Vars.FCritical;
                }
                else if (status == NotificationStatus.Info)
                {
                    name = Vars.FInfo;
                }
                else if (status == NotificationStatus.Warning)
                {
                    name = Vars.FWarning;
                }

                return name != null
                           ? IconProvider.GetIcon(name)
                           : null;
            }
        }

        public bool IsVisible
        {
            get { return _currentNotification != null; }
        }

        //whether the clear notification button should be shown. 
        //If the critical notification cannot be dismissed, the clear button should neve show
        public bool HasClearNotificationButton
        {
            // A shown Critical notification has no clear button; it leaves only through
            // ClearNotification(id), the parameterless clear, or promotion.
            get { return _currentNotification != null && _currentNotification.Status != NotificationStatus.Critical; }
        }

        /// <summary>
        /// Drops the current notification and shows the next queued one, if any.
        /// </summary>
        public void ClearNotification()
        {
            // Clearing first and then promoting means that an empty queue leaves nothing shown.
            Notification = null;
            RemoveHighestPriorityNotification();
        }

        void RemoveHighestPriorityNotification()
        {
            // Example: with two queued Error notifications from different sources, the
            // later-created one is shown first, and the other waits for the next clear.
            Notification = _notifations.OrderByDescending(d => d.Status)
                                       .ThenByDescending(d => d.Timestamp)
                                       .FirstOrDefault();

            if (Notification != null)
            {
                // Taking the promoted notification out of the queue stops it from being shown a
                // second time.
                _notifations.Remove(Notification);
            }
        }

        /// <summary>
        /// Drops the notification of the source with this id, shown or queued; when it was shown,
        /// the next queued one takes its place.
        /// </summary>
        public void ClearNotification(int id)
        {
            // Only queued entries are removed here; the shown one is handled below.
            _notifations.RemoveAll(d => d.Id == id);
            // When the shown notification belongs to this source, the best queued one replaces it,
            // or nothing is shown if the queue is empty.
            if (_currentNotification != null && _currentNotification.Id == id)
            {
                RemoveHighestPriorityNotification();
            }
        }

        /// <summary>
        /// Tells that a feature is not part of this edition.
        /// </summary>
        public void ShowExpressEditionLimitation(string message)
        {
            AddNotification(NotificationIds.ExpressEdition, NotificationStatus.Info, message);
        }

        /// <summary>
        /// Shows or queues a notification; it replaces the one its source (the id) has.
        /// </summary>
        public void AddNotification(int id, NotificationStatus status, string message, params object[] o)
        {
            // Removes this source's earlier notification, shown or queued, so the source keeps at
            // most one.
            ClearNotification(id);
            // When a Critical notification from another source is already shown, a new Critical
            // one is neither shown nor queued.
            if (status == NotificationStatus.Critical && _currentNotification != null && _currentNotification.Status == status){
                return;
            }
            // The message is filled with the optional arguments through TextFormatter before it is
            // stored.
            var notification = new Notification(id, status, TextFormatter.Format(message, o));
            if (_currentNotification == null)
            {
                Notification = notification;
            }
            else if (_currentNotification.Status < status)
            {
                // The displaced notification goes back into the queue, so it returns once the new
                // one is cleared.
                _notifations.Add(Notification); 
                Notification = notification;
            }
            else
            {
                _notifations.Add(notification);
            }
        }
    }
}
