// Stand-in for the game's PHP game server: the records it keeps in memory (players, bases, alliances,
// bank, chat, reports). The PHP server kept these in its database.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
    sealed class Player
    {
        public readonly string Id;
        // Profile columns written through setValue.php ("Gold", "Crypto", "Name", "Level", "Country",
        // "InfoEncript", "InfoTrans", "InfoStole", "ViewAttack", "Ban", "InviteAlliance", "Batlle",
        // "PlaceAlliance", ...) plus the ones the server itself keeps ("Info", "InfoLocked", "Shadow").
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string Device = "", Mail = "", LevelCard = "", LockedData = "", BanType = "";
        public byte[] Base = new byte[0];
        public byte[] Save;
        public string Scene = "0", Room = "1000000000", AboutBase = "0,0,0,0,0,0";
        public string AllianceId = "";
        public DateTime JoinedAlliance, LastSeen, AttackedUntil;
        public readonly List<Attack> Attacks = new List<Attack>();
        public readonly List<string> Invites = new List<string>();

        public Player(string id) { Id = id; }

        public string Get(string key, string def = "0")
        {
            string v;
            return Values.TryGetValue(key, out v) && v != null ? v : def;
        }

        public double Num(string key)
        {
            double d;
            string v = Get(key);
            if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
            if (double.TryParse(v, NumberStyles.Float, CultureInfo.CurrentCulture, out d)) return d;
            return 0;
        }

        public long Int(string key) { return (long)Math.Floor(Num(key)); }
        public void Set(string key, double value) { Values[key] = Fmt(value); }
        public string Name { get { return Get("Name", ""); } }
        public string Country { get { return Get("Country", "US"); } }
        public long Level { get { return Math.Max(1, Int("Level")); } }
        public double SumInfo { get { return Num("Info") + Num("InfoLocked"); } }
        public bool UnderAttack { get { return AttackedUntil > DateTime.UtcNow; } }

        public static string Fmt(double d) { return d.ToString("0.##", CultureInfo.InvariantCulture); }
    }

    sealed class Attack
    {
        public string Id, Name, NameAlliance, Info, Crypto, Status = "0", Revenge = "0";
    }

    sealed class Alliance
    {
        public string Id, Name, CreatorId, Description, Icon, Location, Type, MinInfo;
        public readonly List<string> Members = new List<string>();
        public readonly List<string> Requests = new List<string>();
        public readonly List<BankAccount> Bank = new List<BankAccount>();
    }

    // One bank row: a member's deposits and points, or Owner "other" for the deposits of players who left.
    sealed class BankAccount
    {
        public string Owner;
        public double Score;
        public int NumAdd, NumTake;
        public readonly List<BankItem> Items = new List<BankItem>();
    }

    sealed class BankItem
    {
        public string Id;
        public int Number;
        public double Score;
    }

    sealed class Message
    {
        public string IdPlayer, Name, Text;
        public DateTime Time;
    }

    sealed class Report
    {
        public string From, Theme, Message;
        public DateTime Time;
    }
}
