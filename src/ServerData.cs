/// <summary>
/// Where the game server is: every request goes to typeHost + hosts[valueHost] + "/Server/...",
/// and the leaderboard and league requests to typeHost + hostLeaderboard. LoadGame calls SetHost
/// with the fastest host of the master config; when it skips that (LoadGame.localhost) the
/// defaults below are used. Host entries are bare "host[:port]" names, as the master config lists
/// them.
/// </summary>
public static class ServerData
{
    public static string typeHost = "http://";

    public static string[] hosts = new string[] { "eu1.gameserver.example" };

    public static int valueHost = 0;

    public static string hostLeaderboard = "eu1.gameserver.example";

    public static void SetHost(string gameHost, string leaderboardHost)
    {
        valueHost = 0;
        hosts[valueHost] = gameHost;
        hostLeaderboard = leaderboardHost;
    }
}
