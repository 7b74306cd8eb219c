// Stand-in for Com.OneSignal, which no registry here serves: it keeps the handlers the app
// registers, and the Host delivers a notification to them with Receive; nothing is sent out.
using System;
using System.Collections.Generic;
using Com.OneSignal.Abstractions;

namespace Com.OneSignal.Abstractions
{
    public class OSNotificationPayload
    {
        public Dictionary<string, object> additionalData;
    }

    public class OSNotification
    {
        public OSNotificationPayload payload;
    }

    public class OSNotificationOpenedResult
    {
        public OSNotification notification;
    }
}

namespace Com.OneSignal
{
    public class OneSignal
    {
        public static OneSignal Current { get; } = new OneSignal();

        Action<OSNotification> notificationReceived;
        Action<OSNotificationOpenedResult> notificationOpened;

        public Builder StartInit(string appId) => new Builder(this);

        public void IdsAvailable(Action<string, string> idsAvailable)
        {
        }

        public void RegisterForPushNotifications()
        {
        }

        /// <summary>
        /// Delivers a push to the app's handlers, as the service would.
        /// </summary>
        public void Receive(OSNotification notification)
        {
            notificationReceived?.Invoke(notification);
        }

        public class Builder
        {
            readonly OneSignal oneSignal;
            Action<OSNotification> received;
            Action<OSNotificationOpenedResult> opened;

            internal Builder(OneSignal oneSignal) => this.oneSignal = oneSignal;

            public Builder HandleNotificationReceived(Action<OSNotification> handler)
            {
                received = handler;
                return this;
            }

            public Builder HandleNotificationOpened(Action<OSNotificationOpenedResult> handler)
            {
                opened = handler;
                return this;
            }

            public void EndInit()
            {
                oneSignal.notificationReceived = received;
                oneSignal.notificationOpened = opened;
            }
        }
    }
}
