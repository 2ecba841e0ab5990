// Stand-in for the third-party OneSignal push-notification SDK (global classes OneSignal and
// OSNotificationOpenedResult), written from its only caller, src/ManagerNotifications.cs. There is
// no push service here: StartInit(..)...EndInit() records the settings of the init, and IdsAvailable
// answers with a user id generated once per process (and an empty push token) as soon as the init is
// done. No notification is ever opened, so the recorded open handler is never called.
using System;
using System.Collections.Generic;

public class OSNotificationOpenedResult
{
}

public class OneSignal
{
    public enum LOG_LEVEL { NONE, VERBOSE }

    public enum OSInFocusDisplayOption { None, Notification }

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    /// <summary>What the last completed init recorded.</summary>
    public static string appId;
    public static bool initialized;
    public static LOG_LEVEL logLevel = LOG_LEVEL.NONE;
    public static LOG_LEVEL visualLogLevel = LOG_LEVEL.NONE;
    public static OSInFocusDisplayOption inFocusDisplay = OSInFocusDisplayOption.Notification;
    public static NotificationOpened notificationOpened;

    private static string userId;
    private static readonly List<IdsAvailableCallback> waiting = new List<IdsAvailableCallback>();

    public static void SetLogLevel(LOG_LEVEL log, LOG_LEVEL visual)
    {
        logLevel = log;
        visualLogLevel = visual;
    }

    public static UnityBuilder StartInit(string appID)
    {
        return new UnityBuilder(appID);
    }

    /// <summary>Calls back with the user id now if the init is done, else when it completes.</summary>
    public static void IdsAvailable(IdsAvailableCallback callback)
    {
        if (callback == null)
            return;
        if (initialized)
            callback(userId, string.Empty);
        else
            waiting.Add(callback);
    }

    public class UnityBuilder
    {
        private readonly string appID;
        private NotificationOpened opened;
        private OSInFocusDisplayOption display = OSInFocusDisplayOption.Notification;

        public UnityBuilder(string appID)
        {
            this.appID = appID;
        }

        public UnityBuilder HandleNotificationOpened(NotificationOpened handler)
        {
            opened = handler;
            return this;
        }

        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption option)
        {
            display = option;
            return this;
        }

        public void EndInit()
        {
            appId = appID;
            notificationOpened = opened;
            inFocusDisplay = display;
            if (userId == null)
                userId = Guid.NewGuid().ToString();
            initialized = true;

            List<IdsAvailableCallback> callbacks = new List<IdsAvailableCallback>(waiting);
            waiting.Clear();
            for (int i = 0; i < callbacks.Count; i++)
                callbacks[i](userId, string.Empty);
        }
    }
}
