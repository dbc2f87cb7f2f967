using System;

namespace FirstFloor.XamlSpy.Presentation {
    public class Notification {
        public Notification(int id, NotificationStatus status, string message){
            this.Id = id;
            this.Status = status;
            this.Message = message;
            // Local time of creation; among queued notifications of equal status the newest is
            // shown first.
            this.Timestamp = DateTime.Now;
        }

        /// <summary>
        /// Gets the id of the notification's source (<see cref="NotificationIds"/>): a source has at
        /// most one notification at a time.
        /// </summary>
        public int Id {
            get;
            private set;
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
