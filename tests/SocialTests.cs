/*
 * Checks the leaderboard and league screens against the local server: page counts and paging,
 * loading images that clear when a request fails, and crypto rewards chosen by a league's place
 * thresholds. Fresh gives each test a reset host, a new save folder loaded into PlayerSave and a
 * LocalizationManager, and Field reads private fields through TestScene.Any. Both tests end by
 * asserting that Host.Errors is empty, so any error logged along the way fails them.
 */
using System.Collections.Generic;
using System.Net.Http;
using NetworkAsync.Leaderboard;
using NetworkAsync.League;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Rules of the leaderboard and the league screens: paging, failed requests and league rewards.</summary>
public class SocialTests
{
    /// <summary>
    /// A single client is shared by every request in the class.
    /// </summary>
    static readonly HttpClient http = new HttpClient();

    static void Fresh()
    {
        Host.Reset();
        TestScene.NewDataFolder();
        PlayerSaveFile.LoadFile();
        new GameObject("Lang").AddComponent<LocalizationManager>();
    }

    static T Field<T>(object target, string field)
    {
        // A misspelled field name makes GetField return null, and calling GetValue on it then
        // throws NullReferenceException.
        return (T)target.GetType().GetField(field, TestScene.Any).GetValue(target);
    }

    [Fact]
    public void LeaderboardPagesBackToAFullPageAndEndsLoadingWhenARequestFails()
    {
        Fresh();
        TestScene.Add<NetworkAsync.Leaderboard.Leaderboard>("Leaderboard");
        LeaderboardUI board = TestScene.Add<LeaderboardUI>("LeaderboardUI");
        TestScene.SetField(board, "prefabPanel", TestScene.Add<PanelRank>("PanelRank").gameObject);
        Host.Fill(Field<PanelRank>(board, "panelPlayer"));
        Text count = Field<Text>(board, "textCount");
        GameObject loading = Field<GameObject>(board, "imgLoad");
        using (GameServer.Server server = TestScene.StartServer())
        {
            // Seven players are created directly through the server's endpoint, giving a first
            // page of 5 and a second page of 2.
            for (int i = 1; i <= 7; i++)
                http.PostAsync(server.Url + "/Server/ProfilePlayer/createPlayer.php", new FormUrlEncodedContent(new Dictionary<string, string> { { "Name", "P" + i }, { "Device", "Android" } })).Wait();
            // DefaultLenght runs before Open so that the first count reads 5 / 7.
            board.DefaultLenght();
            board.Open(false);
            // The count reads shown over total: 5 / 7 on the first page and 7 / 7 after Next.
            Assert.True(Host.RunUntil(() => count.text == "5 / 7"));
            board.Next();
            Assert.True(Host.RunUntil(() => count.text == "7 / 7"));
            board.Back();
            // The count is checked only after loading ends, since the page is being fetched in
            // between; going back from the short last page must show a full 5 again.
            Assert.True(Host.RunUntil(() => !loading.activeSelf));
            Assert.Equal("5 / 7", count.text);
        }

        // The server is gone: each table's request fails and its loading image goes.
        board.Open(false);
        // Leaving the using block disposed the server, so each of the three opens below has to
        // clear its loading image after a failed request.
        Assert.True(Host.RunUntil(() => !loading.activeSelf));
        board.OpenAlliance(false);
        Assert.True(Host.RunUntil(() => !loading.activeSelf));
        board.OpenShadow(false);
        Assert.True(Host.RunUntil(() => !loading.activeSelf));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LeaguePlayerTabPagesAfterTheAllianceTabAndPaysByTheLeaguesThresholds()
    {
        Fresh();
        TestScene.Add<League>("League");
        LeagueUI league = TestScene.Add<LeagueUI>("LeagueUI");
        // A disabled LeagueUI gets no Start or Update from Unity, so the test drives it only
        // through calls.
        league.enabled = false;
        GameObject loading = Field<GameObject>(league, "imgLoad");
        TestScene.SetField(league, "buttons", new[] { TestScene.Add<Button>("Tab0"), TestScene.Add<Button>("Tab1"), TestScene.Add<Button>("Tab2") });
        // The server is started and disposed at once, leaving the host pointed at an address with
        // nothing behind it, so every league request fails.
        using (TestScene.StartServer()) { }

        // The alliance tab (its request fails here and its loading image goes), then back to the player tab: paging refetches the players.
        league.DefaultLenght();
        league.OpenAlliance();
        Assert.True(Host.RunUntil(() => !loading.activeSelf));
        league.Open();
        Assert.True(Host.RunUntil(() => !loading.activeSelf));
        league.Next();
        // The loading image is checked right after Next, before any frame runs, to show that
        // paging began a new fetch at once.
        Assert.True(loading.activeSelf);
        Assert.True(Host.RunUntil(() => !loading.activeSelf));

        // The first league pays places up to 3 first, the others only place 1.
        TestScene.SetField(league, "_typeLeague", new[] {
            new LeagueUI.TypeLeague { num = { 3, 10 } }, new LeagueUI.TypeLeague { num = { 1, 5 } }, new LeagueUI.TypeLeague { num = { 1, 5 } } });
        TestScene.SetField(league, "_awardPlayer", new[] {
            new LeagueUI.AwardPlayer { crypto_1 = 100, crypto_2 = 50 }, new LeagueUI.AwardPlayer { crypto_1 = 200, crypto_2 = 80 } });
        EncriptValue.SetInt("Crypto", 0);
        // The expected 80 is the second award's crypto_2, and the Crypto balance must rise from 0
        // by exactly that amount.
        league.UpdateLeague(2, 2);
        Assert.Equal("80", Field<Text>(league, "cryptoAward").text);
        Assert.Equal(80, EncriptValue.GetInt("Crypto"));
        Assert.Empty(Host.Errors);
    }
}
