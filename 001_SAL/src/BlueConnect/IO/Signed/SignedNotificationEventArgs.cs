/*
 * Event data that carries one parsed signed notification, set at construction and read-only
 * outside the class.
 */
using System;

namespace SAL.BlueConnect.IO.Signed {
    class SignedNotificationEventArgs : EventArgs {
        public SignedNotificationBase Notification { get; private set; }

        public SignedNotificationEventArgs( SignedNotificationBase notification ) : base() {
            this.Notification = notification;
        }

    }
}
