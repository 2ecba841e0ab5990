// Stand-in for the game's PHP game server: the request handlers. Each answers from the state kept in
// memory (Model.cs); replies are shaped as the client reads them (scalars as strings, flags "true"/"false",
// objects where the client reads keys, never null).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        const int AttackMinutes = 10, OnlineMinutes = 5;
        // Bank points per unit of an item put in or taken from the alliance bank.
        const double BankUnitScore = 1;
        // getBanName.php: a name containing one of these words is refused.
        public readonly List<string> BannedWords = new List<string> { "admin", "moderator", "fuck", "shit" };

        readonly List<Player> players = new List<Player>();
        readonly List<Alliance> alliances = new List<Alliance>();
        readonly Dictionary<string, List<Message>> chats = new Dictionary<string, List<Message>>();
        readonly List<Report> complaints = new List<Report>();
        readonly List<string[]> purchases = new List<string[]>(), feedback = new List<string[]>();
        int nextPlayer = 1, nextAlliance = 1;

        static long UnixNow() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        static string TimeText(DateTime t) { return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
        static int ToInt(string s, int def) { int v; return int.TryParse(s, out v) ? v : def; }
        static double ToNum(string s) { double d; return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0; }

        Player Find(string id) { return players.FirstOrDefault(p => p.Id == id) ?? new Player(id); }

        // The player for a write; an unknown id becomes a new record.
        Player Own(string id)
        {
            Player p = players.FirstOrDefault(x => x.Id == id);
            if (p == null && id != "") players.Add(p = new Player(id));
            return p ?? new Player(id);
        }

        Player Seen(string id) { Player p = Own(id); p.LastSeen = DateTime.UtcNow; return p; }
        Alliance FindAlliance(string id) { return alliances.FirstOrDefault(a => a.Id == id); }
        Alliance AllianceOf(Player p) { return FindAlliance(p.AllianceId); }
        double AllianceInfo(Alliance a) { return a.Members.Sum(m => Find(m).SumInfo); }

        static int Place<T>(List<T> ranked, Func<T, bool> match)
        {
            int i = ranked.FindIndex(x => match(x));
            return i < 0 ? 0 : i + 1;
        }

        List<Player> RankPlayers(Func<Player, double> score, string country)
        {
            return players.Where(p => country == null || p.Country == country).OrderByDescending(score).ToList();
        }

        List<Alliance> RankAlliances(string country)
        {
            return alliances.Where(a => country == null || a.Location == country).OrderByDescending(AllianceInfo).ToList();
        }

        // ---------------- start, registration, cloud save ----------------

        Reply GetStart(Req r)
        {
            Player p = Find(r["id"]);
            if (players.Contains(p)) { p.LastSeen = DateTime.UtcNow; if (r["Device"] != "") p.Device = r["Device"]; }
            string ban = p.Get("Ban");
            return Json(O("Country", p.Country, "Ban", ban != "0" && ban != "" ? "true" : "false", "Version", Version,
                "NextVersion", NextVersion, "Server", Repair ? "false" : "true", "CurrentAttack", p.UnderAttack ? "true" : "false"));
        }

        Reply CreatePlayer(Req r)
        {
            string name = r["Name"].Trim();
            if (name == "" || players.Any(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)))
                return Json(O("status", "false", "id", "-1"));
            while (players.Any(p => p.Id == nextPlayer.ToString())) nextPlayer++;
            Player n = new Player((nextPlayer++).ToString()) { Device = r["Device"], LastSeen = DateTime.UtcNow };
            n.Values["Name"] = name;
            players.Add(n);
            return Json(O("status", "true", "id", n.Id));
        }

        Reply SetSave(Req r)
        {
            byte[] data;
            Seen(r["idPlayer"]).Save = r.Files.TryGetValue("data", out data) ? data : new byte[0];
            return Json(O("status", "true"));
        }

        Reply GetSave(Req r) { return Bytes(Seen(r["idPlayer"]).Save); }

        // ---------------- profile ----------------

        Reply SetValue(Req r)
        {
            Player p = Seen(r["idPlayer"]);
            if (r.Has("NameTable")) SetColumn(p, r["NameTable"], r["Value"]);
            foreach (string part in r["Data"].Split(';'))
            {
                if (part.Length == 0) continue;
                int c = part.IndexOf(',');
                SetColumn(p, c < 0 ? part : part.Substring(0, c), c < 0 ? "" : part.Substring(c + 1));
            }
            return Json(O("true", "true"));
        }

        // A player's profile column as the server's database holds it ("" when unset), for checks of
        // columns that no endpoint reads back (e.g. "id_Push").
        public string PlayerValue(string idPlayer, string column)
        {
            lock (sync) return Find(idPlayer).Get(column, "");
        }

        static void SetColumn(Player p, string name, string value)
        {
            if (name.Equals("InvateAlliance", StringComparison.OrdinalIgnoreCase)) name = "InviteAlliance";
            if (name.Trim() != "") p.Values[name.Trim()] = value;
        }

        Dictionary<string, object> AllianceRef(Player p)
        {
            Alliance a = AllianceOf(p);
            return a == null ? O("name", "not_all", "id", "", "icon", "0", "finish_league", "0")
                : O("name", a.Name, "id", a.Id, "icon", a.Icon, "finish_league", "0");
        }

        Reply GetAllData(Req r)
        {
            Player p = Seen(r["idPlayer"]);
            List<object> attacks = p.Attacks.Select(a => (object)O("id", a.Id, "name", a.Name, "name_alliance", a.NameAlliance,
                "info", a.Info, "crypto", a.Crypto, "status", a.Status, "attack", a.Revenge)).ToList();
            List<object> room = p.Room.Select(ch => (object)(ch == '1' ? 1 : 0)).ToList();
            while (room.Count < 10) room.Add(0);
            DateTime now = DateTime.UtcNow;
            int days = ((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7;
            DateTime leagueEnd = now.Date.AddDays(days == 0 ? 7 : days);
            return Json(O(
                "gold", p.Int("Gold").ToString(), "crypto", p.Int("Crypto").ToString(), "ban", p.Int("Ban").ToString(),
                "info_encript", Player.Fmt(p.Num("InfoEncript")), "info_trans", p.Int("InfoTrans").ToString(),
                "info", Player.Fmt(p.Num("Info")), "info_locked", Player.Fmt(p.Num("InfoLocked")),
                "info_stole", p.Int("InfoStole").ToString(), "invite_alliance", p.Get("InviteAlliance"),
                "day_year", now.DayOfYear.ToString(), "utc_time", UnixNow().ToString(), "view_attack", p.Get("ViewAttack"),
                "attack", attacks, "name", p.Name, "sum_info", Player.Fmt(p.SumInfo), "alliance", AllianceRef(p),
                "place_shadow", Place(RankPlayers(x => x.Num("Shadow"), null), x => x == p).ToString(),
                "place_info", Place(RankPlayers(x => x.SumInfo, null), x => x == p).ToString(),
                "country", p.Country, "time_league", new DateTimeOffset(leagueEnd).ToUnixTimeSeconds().ToString(),
                "battle", p.Get("Batlle"), "beginner", Beginner(p), "percent_battle", BattlePercent(p),
                "place_alliance", p.Int("PlaceAlliance").ToString(), "room", room));
        }

        static string Beginner(Player p) { return p.AllianceId != "" && DateTime.UtcNow - p.JoinedAlliance < TimeSpan.FromDays(1) ? "1" : "0"; }

        // The player's share of the alliance's info, in percent (the battle score is the members' info).
        string BattlePercent(Player p)
        {
            Alliance a = AllianceOf(p);
            double total = a == null ? 0 : AllianceInfo(a);
            return total <= 0 ? "0" : Player.Fmt(p.SumInfo / total * 100);
        }

        Reply GetProfile(Req r)
        {
            Player p = Find(r["idPlayer"]);
            Alliance a = AllianceOf(p);
            return Json(O("level", p.Level.ToString(), "name_alliance", a == null ? "not_all" : a.Name, "name", p.Name,
                "sum_info", Player.Fmt(p.SumInfo), "place_info", Place(RankPlayers(x => x.SumInfo, null), x => x == p).ToString(),
                "place_shadow", Place(RankPlayers(x => x.Num("Shadow"), null), x => x == p).ToString(),
                "status", DateTime.UtcNow - p.LastSeen < TimeSpan.FromMinutes(OnlineMinutes) ? "1" : "0", "country", p.Country,
                "id_alliance", a == null ? "" : a.Id, "icon_alliance", a == null ? "0" : a.Icon, "scene", p.Scene));
        }

        Reply SetAllInfo(Req r)
        {
            Player p = Seen(r["idPlayer"]);
            double trans = p.Int("InfoTrans");
            if (trans <= 0) return Json(O("false", "false"));
            p.Set("Info", p.Num("Info") + trans);
            p.Set("InfoEncript", Math.Max(0, p.Num("InfoEncript") - trans));
            p.Set("InfoTrans", 0);
            return Json(InfoReply(p));
        }

        static Dictionary<string, object> InfoReply(Player p)
        {
            return O("info_encript", Player.Fmt(p.Num("InfoEncript")), "info_trans", p.Int("InfoTrans").ToString(),
                "info", Player.Fmt(p.Num("Info")), "info_locked", Player.Fmt(p.Num("InfoLocked")), "info_stole", p.Int("InfoStole").ToString());
        }

        Reply SetLocked(Req r)
        {
            Player p = Seen(r["idPlayer"]);
            double amount = Math.Min(Math.Max(0, ToNum(r["Info"])), p.Num("Info"));
            p.Set("Info", p.Num("Info") - amount);
            p.Set("InfoLocked", p.Num("InfoLocked") + amount);
            p.LockedData = r["Data"];
            return Json(O("info_locked", Player.Fmt(p.Num("InfoLocked")), "info", Player.Fmt(p.Num("Info"))));
        }

        Reply SetPurchase(Req r)
        {
            purchases.Add(new[] { r["idPlayer"], r["Sum"], r["idPurchase"], r["nameDiscount"] });
            return Json(O("true", "true"));
        }

        Reply SetLevelCard(Req r) { Own(r["idPlayer"]).LevelCard = r["Array"]; return Json(O("true", "true")); }

        Reply SetBan(Req r)
        {
            Player p = Own(r["idPlayer"]);
            p.Values["Ban"] = "1";
            p.BanType = r["Type"];
            return Json(O("true", "true"));
        }

        Reply SetMail(Req r) { Own(r["idPlayer"]).Mail = r["Mail"]; return Json(O("true", "true")); }

        Reply GetBanName(Req r)
        {
            string name = r["Name"].ToLowerInvariant();
            return Json(O("check", BannedWords.Any(w => w != "" && name.Contains(w.ToLowerInvariant())) ? "true" : "false"));
        }

        // ---------------- bases and attacks ----------------

        Reply SetBase(Req r, bool full)
        {
            byte[] data;
            if (!r.Files.TryGetValue("data", out data) || data.Length == 0) return Json(O("false", "false"));
            Player p = Seen(r["idPlayer"]);
            p.Base = data;
            if (full)
            {
                if (r.Has("Scene")) p.Scene = r["Scene"];
                if (r.Has("Room")) p.Room = r["Room"];
                if (r.Has("AboutBase")) p.AboutBase = r["AboutBase"];
            }
            return Json(O("true", "true"));
        }

        Reply GetBase(Req r)
        {
            Player p = Find(r["idPlayer"]);
            // attack "0": the base is loaded to be raided (or watched); it counts as under attack for a while.
            if (r["attack"] == "0" && p.Base.Length > 0 && players.Contains(p)) p.AttackedUntil = DateTime.UtcNow.AddMinutes(AttackMinutes);
            return Bytes(p.Base);
        }

        Dictionary<string, object> Summary(Player p)
        {
            Alliance a = AllianceOf(p);
            long trans = p.Int("InfoTrans");
            List<object> rooms = p.Room.Select(ch => (object)ch.ToString()).ToList();
            while (rooms.Count < 10) rooms.Add("0");
            return O("id_player", p.Id, "name", p.Name, "name_alliance", a == null ? "-1" : a.Name, "id_alliance", a == null ? "-1" : a.Id,
                "icon_alliance", a == null ? "0" : a.Icon, "level", p.Level.ToString(), "scene", p.Scene,
                "energy", (1 + p.Level / 10).ToString(), "crypto", p.Int("Crypto").ToString(), "info", trans > 0 ? trans.ToString() : "-1",
                "data_room", rooms, "about_base", p.AboutBase.Split(',').Select(s => (object)s).ToList());
        }

        Reply GetListEnemy(Req r)
        {
            Player me = Seen(r["idPlayer"]);
            List<Player> withBase = players.Where(p => p.Base.Length > 0 && p.Num("Shield") <= UnixNow()).ToList();
            List<Player> list = withBase.Where(p => p != me && !p.UnderAttack).ToList();
            if (list.Count == 0) list = withBase.Where(p => p != me).ToList();
            if (list.Count == 0) list = withBase; // a lone player can only be shown their own base
            return Json(list.OrderBy(p => Math.Abs(p.Level - me.Level)).Take(10).Select(p => (object)Summary(p)).ToList());
        }

        Reply SetAfterHacking(Req r)
        {
            Player victim = Own(r["idPlayer"]), attacker = Seen(r["Enemy"]);
            long info = Math.Max(0, ToInt(r["Info"], 0)), crypto = Math.Max(0, ToInt(r["Crypto"], 0));
            bool seen = ToInt(r["See"], 0) != 0;
            victim.Set("Crypto", Math.Max(0, victim.Int("Crypto") - crypto));
            if (info > 0 && victim.Int("InfoTrans") > 0) { victim.Set("InfoTrans", 0); victim.Values["InfoStole"] = "1"; }
            else if (info > 0) victim.Set("InfoEncript", Math.Max(0, victim.Num("InfoEncript") - info));
            Alliance a = AllianceOf(attacker);
            victim.Attacks.Add(new Attack { Id = seen ? attacker.Id : "-1", Name = seen ? attacker.Name : "-1",
                NameAlliance = seen && a != null ? a.Name : "-1", Info = info.ToString(), Crypto = crypto.ToString() });
            victim.Values["ViewAttack"] = "1";
            victim.AttackedUntil = DateTime.MinValue;
            if (r.Has("MyCrypto")) attacker.Values["Crypto"] = r["MyCrypto"];
            if (r.Has("InfoEncript")) attacker.Values["InfoEncript"] = r["InfoEncript"];
            attacker.Set("Shadow", attacker.Num("Shadow") + Math.Max(0, ToNum(r["MyShadow"])));
            return Json(O("true", "true"));
        }

        Reply SetTakeRevenge(Req r)
        {
            foreach (Attack a in Find(r["id"]).Attacks.Where(a => a.Id == r["idEnemy"])) a.Revenge = "1";
            return Json(O("true", "true"));
        }

        // ---------------- alliances ----------------

        List<object> Members(IEnumerable<string> ids)
        {
            List<Player> ranked = ids.Select(Find).OrderByDescending(p => p.SumInfo).ToList();
            return ranked.Select((p, i) => (object)O("place", (i + 1).ToString(), "name", p.Name, "info", Player.Fmt(p.SumInfo), "id", p.Id)).ToList();
        }

        Reply SetAlliance(Req r)
        {
            string name = r["nameAlliance"].Trim();
            if (alliances.Any(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase))) return Json(O("check", "false_name"));
            if (name == "" || r["idCreator"] == "") return Json(O("check", "false"));
            while (alliances.Any(x => x.Id == nextAlliance.ToString())) nextAlliance++;
            Alliance n = new Alliance { Id = (nextAlliance++).ToString(), Name = name, CreatorId = r["idCreator"] };
            Change(n, r);
            alliances.Add(n);
            Join(n, Own(r["idCreator"]));
            return Json(O("check", n.Id));
        }

        static void Change(Alliance a, Req r)
        {
            a.Description = r["description"];
            a.Icon = r["symbol"] == "" ? "0" : r["symbol"];
            a.Location = r["location"] == "" ? "ALL" : r["location"];
            a.Type = r["type"] == "" ? "open" : r["type"];
            a.MinInfo = ToInt(r["minInfo"], 0).ToString();
        }

        Reply ChangeAlliance(Req r)
        {
            Alliance a = FindAlliance(r["idAlliance"]);
            if (a != null) Change(a, r);
            return Json(O("true", "true"));
        }

        Reply GetAlliances(Req r)
        {
            string key = r["Location"];
            IEnumerable<Alliance> found = r["TableName"] == "Name"
                ? alliances.Where(a => a.Name.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0)
                : alliances.Where(a => key == "" || key == "ALL" || a.Location == key || a.Location == "ALL");
            return Json(found.Select(a => (object)O("id", a.Id, "icon", a.Icon, "name", a.Name, "count", a.Members.Count.ToString(),
                "info", Player.Fmt(AllianceInfo(a)))).ToList());
        }

        Reply GetDataAlliance(Req r)
        {
            Alliance a = FindAlliance(r["idAlliance"]);
            if (a == null)
                return Json(O("name", "", "id_creator", "", "description", "", "type", "open", "min_info", "0", "location", "ALL", "count", "0",
                    "name_creator", "", "info", "0", "icon", "0", "id_players", new List<object>()));
            return Json(O("name", a.Name, "id_creator", a.CreatorId, "description", a.Description, "type", a.Type, "min_info", a.MinInfo,
                "location", a.Location, "count", a.Members.Count.ToString(), "name_creator", Find(a.CreatorId).Name,
                "info", Player.Fmt(AllianceInfo(a)), "icon", a.Icon, "id_players", Members(a.Members)));
        }

        Reply GetListToJoin(Req r)
        {
            Alliance a = FindAlliance(r["idAlliance"]);
            return Json(O("id_players", a == null ? new List<object>() : Members(a.Requests)));
        }

        void Join(Alliance a, Player p)
        {
            if (p.AllianceId != "" && p.AllianceId != a.Id) Leave(p);
            if (!a.Members.Contains(p.Id)) { a.Members.Add(p.Id); p.JoinedAlliance = DateTime.UtcNow; }
            p.AllianceId = a.Id;
            a.Requests.Remove(p.Id);
            p.Invites.Remove(a.Id);
        }

        // Removes the membership; the member's bank deposits go to the "other" row; a creator who
        // leaves hands the alliance to the next member, and an empty alliance is deleted.
        void Leave(Player p)
        {
            Alliance a = AllianceOf(p);
            p.AllianceId = "";
            if (a == null) return;
            a.Members.Remove(p.Id);
            BankAccount acc = a.Bank.FirstOrDefault(b => b.Owner == p.Id);
            if (acc != null)
            {
                a.Bank.Remove(acc);
                if (acc.Items.Count > 0) Account(a, "other").Items.AddRange(acc.Items);
            }
            if (a.Members.Count == 0) alliances.Remove(a);
            else if (a.CreatorId == p.Id) a.CreatorId = a.Members[0];
        }

        Reply JoinAlliance(Req r)
        {
            Alliance a = FindAlliance(r["idAlliance"]);
            if (a == null) return Json(O("check", "false"));
            Join(a, Own(r["idPlayer"]));
            return Json(O("check", a.Type));
        }

        Reply LeaveAlliance(Req r, string id)
        {
            // An empty or stale alliance id is a no-op: the client may send this leave after its join.
            Player p = Find(id);
            if (r["idAlliance"] != "" && p.AllianceId == r["idAlliance"]) Leave(p);
            return Json(O("true", "true"));
        }

        Reply SetRequest(Req r)
        {
            Alliance a = FindAlliance(r["idAlliance"]);
            if (a != null)
            {
                a.Requests.Remove(r["idPlayer"]);
                if (r["invite"] == "0" && r["idPlayer"] != "") a.Requests.Add(r["idPlayer"]);
            }
            return Json(O("true", "true"));
        }

        Reply SetInvite(Req r)
        {
            Player p = Own(r["idPlayer"]);
            if (FindAlliance(r["idAlliance"]) != null && !p.Invites.Contains(r["idAlliance"])) p.Invites.Add(r["idAlliance"]);
            return Json(O("true", "true"));
        }

        Reply GetListInvite(Req r)
        {
            return Json(Find(r["id"]).Invites.Select(FindAlliance).Where(a => a != null)
                .Select(a => (object)O("id", a.Id, "icon", a.Icon, "name", a.Name)).ToList());
        }

        Reply RemoveInvite(Req r) { Find(r["id"]).Invites.Remove(r["idAlliance"]); return Json(O("true", "true")); }

        // ---------------- alliance bank ----------------

        static BankAccount Account(Alliance a, string owner)
        {
            BankAccount acc = a.Bank.FirstOrDefault(b => b.Owner == owner);
            if (acc == null) a.Bank.Add(acc = new BankAccount { Owner = owner });
            return acc;
        }

        Dictionary<string, object> BankJson(Alliance a)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            if (a == null) return d;
            foreach (BankAccount acc in a.Bank)
            {
                List<object> items = acc.Items.Select(i => (object)O("id_item", i.Id, "number", i.Number.ToString(), "score", Player.Fmt(i.Score))).ToList();
                d[acc.Owner] = acc.Owner == "other" ? O("name", "other", "items", items)
                    : O("name", Find(acc.Owner).Name, "score_take", Player.Fmt(acc.Score), "num_add", acc.NumAdd.ToString(),
                        "num_take", acc.NumTake.ToString(), "items", items);
            }
            return d;
        }

        Reply SetBank(Req r)
        {
            Alliance a = FindAlliance(r["idAlliance"]);
            int number = ToInt(r["NumItem"], 0);
            if (a == null || !a.Members.Contains(r["idPlayer"]) || number <= 0) return Json(O("not_score", "1"));
            BankAccount mine = Account(a, r["idPlayer"]);
            if (r["Take"] != "true")
            {
                mine.Items.Add(new BankItem { Id = r["idItem"], Number = number, Score = BankUnitScore });
                mine.NumAdd++;
                mine.Score += number * BankUnitScore;
                return Json(BankJson(a));
            }
            BankAccount owner = a.Bank.FirstOrDefault(b => b.Owner == r["idPlayerTake"]);
            int cell = ToInt(r["idCell"], -1);
            if (owner == null || cell < 0 || cell >= owner.Items.Count || owner.Items[cell].Id != r["idItem"]) return Json(O("not_score", "1"));
            BankItem item = owner.Items[cell];
            number = Math.Min(number, item.Number);
            if (mine.Score < number * item.Score) return Json(O("not_score", "1"));
            mine.Score -= number * item.Score;
            mine.NumTake++;
            if ((item.Number -= number) <= 0) owner.Items.RemoveAt(cell);
            return Json(BankJson(a));
        }

        // ---------------- chat and reports ----------------

        Reply SetMessage(Req r)
        {
            List<Message> room;
            if (!chats.TryGetValue(r["TableName"], out room)) chats[r["TableName"]] = room = new List<Message>();
            room.Add(new Message { IdPlayer = r["idPlayer"], Name = Find(r["idPlayer"]).Name, Text = r["Message"], Time = DateTime.UtcNow });
            return Json(O("true", "true"));
        }

        Reply GetChat(Req r)
        {
            List<Message> room;
            if (!chats.TryGetValue(r["TableName"], out room)) room = new List<Message>();
            int max = Math.Max(1, ToInt(r["Max"], 20)), current = ToInt(r["Current"], max);
            List<object> data = Enumerable.Reverse(room).Skip(Math.Max(0, current - max)).Take(max)
                .Select(m => (object)O("time", TimeText(m.Time), "message", m.Text, "name", m.Name, "id_player", m.IdPlayer)).ToList();
            return Json(O("count", room.Count.ToString(), "time", TimeText(DateTime.UtcNow), "data", data));
        }

        Reply SetComplaint(Req r)
        {
            complaints.Add(new Report { From = r["From"], Theme = r["Theme"], Message = r["Message"], Time = DateTime.UtcNow });
            return Json(O("true", "true"));
        }

        Reply SetFeedback(Req r)
        {
            feedback.Add(new[] { r["id"], r["Raiting"] });
            return Json(O("true", "true"));
        }

        // ---------------- leaderboards and league ----------------

        static List<T> Page<T>(List<T> rows, Req r, out int skip)
        {
            int max = Math.Max(1, ToInt(r["Max"], 5)), current = ToInt(r["Current"], max);
            skip = Math.Max(0, current - max);
            return rows.Skip(skip).Take(max).ToList();
        }

        Reply LeaderboardPlayers(Req r, bool shadow)
        {
            Func<Player, double> score = p => shadow ? p.Num("Shadow") : p.SumInfo;
            List<Player> rows = RankPlayers(score, r["Local"] == "true" ? r["Country"] : null);
            int skip;
            List<object> page = Page(rows, r, out skip).Select((p, i) => (object)O("place", (skip + i + 1).ToString(), "name", p.Name,
                "score", Player.Fmt(score(p)), "id", p.Id)).ToList();
            Player me = Find(r["id"]);
            return Json(O("count", rows.Count.ToString(), "id_players", page, "player_place", Place(rows, p => p.Id == me.Id).ToString(),
                "player_name", me.Name, "player_score", Player.Fmt(score(me))));
        }

        Reply LeaderboardAlliances(Req r)
        {
            List<Alliance> rows = RankAlliances(r["Local"] == "true" ? r["Country"] : null);
            int skip;
            List<object> page = Page(rows, r, out skip).Select((a, i) => (object)O("place", (skip + i + 1).ToString(), "name", a.Name,
                "score", Player.Fmt(AllianceInfo(a)), "id", a.Id, "icon", a.Icon)).ToList();
            Alliance mine = FindAlliance(r["id"]);
            return Json(O("count", rows.Count.ToString(), "id_players", page, "player_place", Place(rows, a => a == mine).ToString(),
                "player_name", mine == null ? "" : mine.Name, "player_score", mine == null ? "0" : Player.Fmt(AllianceInfo(mine)),
                "player_icon", mine == null ? "0" : mine.Icon));
        }

        // The league table. There is one league (id 0, nothing records seasons), holding every alliance
        // ranked by its members' info.
        Reply LeagueAlliance(Req r)
        {
            List<Alliance> rows = alliances.OrderByDescending(AllianceInfo).ToList();
            return Json(O("id_league", "0", "count", rows.Count.ToString(), "data", rows.Select((a, i) => (object)O("place", (i + 1).ToString(), "name", a.Name,
                "ls_info", Player.Fmt(AllianceInfo(a)), "id", a.Id, "icon", a.Icon)).ToList()));
        }

        // The current battle: alliances are paired in creation order (1st with 2nd, 3rd with 4th...);
        // each side scores its members' info. An unpaired alliance has no battle (enemy_id "0").
        Reply LeagueBattle(Req r)
        {
            Alliance mine = FindAlliance(r["idAlliance"]);
            if (mine == null)
                return Json(O("my_name", "", "enemy_name", "", "my_icon", "0", "enemy_icon", "0", "my_info", "0", "enemy_info", "0",
                    "enemy_id", "0", "my_players", new List<object>(), "list_battle", new List<object>()));
            int i = alliances.IndexOf(mine), j = i % 2 == 0 ? i + 1 : i - 1;
            Alliance enemy = j < alliances.Count ? alliances[j] : null;
            List<Player> members = mine.Members.Select(Find).OrderByDescending(p => p.SumInfo).ToList();
            return Json(O("my_name", mine.Name, "enemy_name", enemy == null ? "" : enemy.Name, "my_icon", mine.Icon,
                "enemy_icon", enemy == null ? "0" : enemy.Icon, "my_info", ((long)AllianceInfo(mine)).ToString(),
                "enemy_info", enemy == null ? "0" : ((long)AllianceInfo(enemy)).ToString(), "enemy_id", enemy == null ? "0" : enemy.Id,
                "my_players", members.Select((p, k) => (object)O("place", (k + 1).ToString(), "name", p.Name, "info", Player.Fmt(p.SumInfo),
                    "id", p.Id, "status_alliance", Beginner(p))).ToList(),
                "list_battle", new List<object>()));
        }
    }
}
