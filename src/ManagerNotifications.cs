/*
 * Initializes OneSignal push notifications only while StatusPlayer.inizializeNotifications is
 * true, then clears the flag. When AgeOneSignal is 0, it also sends the device's push user ID to
 * the player profile.
 */
using UnityEngine;
using NetworkAsync.Profile;

public class ManagerNotifications : MonoBehaviour
{
    private static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
    }

    void Start()
    {
        if (StatusPlayer.inizializeNotifications == false)
        {
            return;
        }
        // set the level of debugging to verbose
        OneSignal.SetLogLevel(OneSignal.LOG_LEVEL.VERBOSE, OneSignal.LOG_LEVEL.NONE);

        // initialize onesignal
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")
                            .HandleNotificationOpened(HandleNotificationOpened)
                            .InFocusDisplaying(OneSignal.OSInFocusDisplayOption.Notification)
                            .EndInit();

        // Clearing the flag right after initialization stops another instance of this component
        // from initializing OneSignal again.
        StatusPlayer.inizializeNotifications = false;
        if (PlayerSave.GetInt("AgeOneSignal") == 0)
        {
            // The ID arrives in a callback, so the profile update happens later, whenever
            // OneSignal reports it.
            OneSignal.IdsAvailable((userId, pushToken) =>
            {
                ProfilePlayer.Set("id_Push", userId);
            });
        }
    }
}
