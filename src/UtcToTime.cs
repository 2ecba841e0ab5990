/// <summary>
/// Time spans as text in the game's units (the localised "d", "h", "m", "s"): 45 seconds give
/// "45s", 303 give "5m 3s", 7500 give "2h 5m". With days set, spans of a day or more also show
/// days ("1d 2h 5m"); without it hours go on counting ("26h 5m"). A negative span keeps its minus
/// sign ("-5s"), which callers read as "no time left".
/// </summary>
public static class UtcToTime
{
    public static string Seconds(int seconds, bool days)
    {
        long s = seconds;
        string sign = s < 0 ? "-" : string.Empty;
        if (s < 0) s = -s;
        if (s < 60)
            return sign + s + Word("s");
        if (s < 3600)
            return sign + (s / 60) + Word("m") + " " + (s % 60) + Word("s");
        return sign + Minutes(s / 60, days);
    }

    public static string Minute(int minutes, bool days)
    {
        long m = minutes;
        string sign = m < 0 ? "-" : string.Empty;
        return sign + Minutes(m < 0 ? -m : m, days);
    }

    static string Minutes(long m, bool days)
    {
        if (m < 60)
            return m + Word("m");
        long h = m / 60;
        if (days && h >= 24)
            return (h / 24) + Word("d") + " " + (h % 24) + Word("h") + " " + (m % 60) + Word("m");
        return h + Word("h") + " " + (m % 60) + Word("m");
    }

    // Unit words come from the loaded language; without a LocalizationManager the key is the unit.
    static string Word(string key)
    {
        return LocalizationManager.instance != null ? LocalizationManager.GetWord(key) : key;
    }
}
