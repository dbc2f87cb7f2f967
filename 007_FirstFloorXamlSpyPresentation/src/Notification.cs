using System;

namespace FirstFloor.XamlSpy.Presentation {
    public class Notification {
        public Notification(NotificationStatus status, string message){
            this.Status = status;
            this.Message = message;
            // Local time of creation; among queued notifications of equal status the newest is
            // shown first.
            this.Timestamp = DateTime.Now;
        }

        public DateTime Timestamp {
            get;
            private set;
        }

        public NotificationStatus Status {
            get;
            private set;
        }

        public string Message {
            get;
            private set;
        }
    }
}
