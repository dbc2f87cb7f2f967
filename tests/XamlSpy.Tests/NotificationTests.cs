using FirstFloor.XamlSpy.Presentation;
using Xunit;

namespace FirstFloor.XamlSpy.Tests
{
    /// <summary>
    /// The notification bar (007): one notification per source id, the highest status in view,
    /// the others queued.
    /// </summary>
    public class NotificationTests
    {
        [Fact]
        public void TheBarShowsTheHighestStatusAndEachSourceKeepsOneNotification()
        {
            var bar = new NotificationViewModel();
            Assert.False(bar.IsVisible);

            bar.AddNotification(NotificationIds.FileSystemError, NotificationStatus.Warning, "Could not open {0}.", "a.txt");
            Assert.Equal("Could not open a.txt.", bar.Notification.Message);
            Assert.True(bar.HasClearNotificationButton);

            // a higher status takes the bar, a lower one waits
            bar.AddNotification(NotificationIds.AppError, NotificationStatus.Error, "The app failed.");
            bar.ShowExpressEditionLimitation("Not in this edition.");
            Assert.Equal(NotificationIds.AppError, bar.Notification.Id);

            // the same source replaces its notification, wherever it is
            bar.AddNotification(NotificationIds.FileSystemError, NotificationStatus.Warning, "Could not open {0}.", "b.txt");
            bar.ClearNotification(NotificationIds.AppError);
            Assert.Equal("Could not open b.txt.", bar.Notification.Message);
            bar.ClearNotification(NotificationIds.FileSystemError);
            Assert.Equal(NotificationIds.ExpressEdition, bar.Notification.Id);
            bar.ClearNotification(NotificationIds.FileSystemError);
            Assert.Equal(NotificationIds.ExpressEdition, bar.Notification.Id);

            // a critical one can't be dismissed, and a second critical one is dropped
            bar.AddNotification(NotificationIds.ConnectionError, NotificationStatus.Critical, "No service.");
            bar.AddNotification(NotificationIds.MiscError, NotificationStatus.Critical, "Other.");
            Assert.Equal("No service.", bar.Notification.Message);
            Assert.False(bar.HasClearNotificationButton);
            bar.ClearNotification(NotificationIds.ConnectionError);
            Assert.Equal(NotificationIds.ExpressEdition, bar.Notification.Id);

            // dismissing the one in view shows the next queued one
            bar.AddNotification(NotificationIds.AppError, NotificationStatus.Warning, "The app failed.");
            bar.ClearNotification();
            Assert.Equal(NotificationIds.ExpressEdition, bar.Notification.Id);
            bar.ClearNotification();
            Assert.False(bar.IsVisible);
        }
    }
}
