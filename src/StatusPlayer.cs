/// <summary>
/// Session-wide player flags. inizializeNotifications starts true so the first ManagerNotifications
/// of the session sets up push notifications, and it clears it.
/// </summary>
public static class StatusPlayer
{
    public static bool inizializeNotifications = true;
}
