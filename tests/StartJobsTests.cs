// Issue 6: the jobs of the Init and Home scenes as the example registers them, driven by typed
// commands; state read through the game's own objects, the scene's texts and the save folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test gets the fresh save folder and server port set up by GameTest, starts the game with
/// Host.Start or StartToHome, drives it with typed commands through Do, and then reads the result
/// from the game's objects, the texts shown on screen and the files in the save folder.
/// </summary>
public class StartJobsTests : GameTest
{
    /// <summary>
    /// The four catalogue files that a first start must leave in the save folder.
    /// </summary>
    static readonly string[] Catalogues = { "song_config.json", "shop_config.json", "gift_config.json", "free_config.json" };

    /// <summary>
    /// Gives the tint of a level button on the Home map. The tests read white as unlocked and any
    /// other colour as locked, as levels 0 and 1 show on a first run.
    /// </summary>
    static Color LevelColor(int level)
    {
        return Host.Find(Levels + level).GetComponent<Image>().color;
    }

    /// <summary>
    /// The save folder starts empty, so this run covers copying the bundled catalogues, loading
    /// them and refreshing them from the server in one start.
    /// </summary>
    [Fact]
    public void FirstStart_CopiesLoadsAndRefreshesCatalogues_HomeShowsFirstRunProfile()
    {
        Host.Start();
        Assert.Equal("Home", Application.loadedLevelName);
        Assert.All(Catalogues, file => Assert.True(File.Exists(Saved(file)), file));
        Assert.Equal(3, GSetting.ListSongOnline.Count);
        Assert.Equal(7, GSetting.ListShopItemOnline.Count);
        Assert.Equal(5, GSetting.ListGiftOnline.Count);
        Assert.Equal(3, GSetting.ListFreeItem.Count);                     // the server's, not the bundled two
        // The bundled shop file names this item "50 Diamonds", so this name shows the server's
        // refresh replaced the loaded list.
        Assert.Equal("60 Diamonds", GSetting.ListShopItem[2].Name);

        PlayerData player = PlayerData.Instance;
        // A first run's profile: no diamonds and five lives.
        Assert.Equal("0", TextOf(Top + "0.DiamonBar/Value"));
        Assert.Equal("5", TextOf(Top + "1.LifeBar/Value"));
        Assert.Equal(new[] { 0 }, player.UnlockedLevel);
        Assert.True(player.isSoundOn && player.isMusicOn && player.isAdsOn && !player.isAutoPlayOn);
        Assert.Equal(GEnum.Language.English, player.Language);
        Assert.Equal(new[] { "First Light", "Two Roads", "Night Run" }, Enumerable.Range(0, 3).Select(i => TextOf(Levels + i + "/song/name")));
        Assert.Equal(Color.white, LevelColor(0));
        Assert.NotEqual(Color.white, LevelColor(1));
        Assert.Equal(0, EngineHost.Errors);
    }

    /// <summary>
    /// The second Host.Start reuses this test's save folder, so anything written before it must be
    /// read back from disk.
    /// </summary>
    [Fact]
    public void SecondStart_KeepsWhatTheFirstSaved()
    {
        Host.Start();
        // Claiming the first day's gift adds one life to the first run's five, which is where the
        // "6" below comes from.
        Do("click " + Gift + "4.BtnClaim");
        PlayerData.Instance.SetIntValue(PlayerData.DIAMON_KEY, 42);
        PlayerData.Instance.UnlockLevel(1);
        Host.Start();
        Assert.Equal("42", TextOf(Top + "0.DiamonBar/Value"));
        Assert.Equal("6", TextOf(Top + "1.LifeBar/Value"));
        Assert.Equal(Color.white, LevelColor(1));
        Assert.NotEqual(Color.white, LevelColor(2));
        Assert.False(Shown("Popups/DailyGift"));                          // today's gift is claimed
    }

    /// <summary>
    /// Host.Start is used here rather than StartToHome so that the gift popup stays open for the
    /// claim.
    /// </summary>
    [Fact]
    public void DailyGift_OpensWhenAGiftWaits_ClaimCredits_ClockCountsDownToMidnight()
    {
        Host.Start();
        Assert.True(Shown(Gift + "4.BtnClaim"));
        Do("click " + Gift + "4.BtnClaim", "wait 1.5");
        Assert.Equal(6, PlayerData.Instance.Live);
        Assert.Equal("6", TextOf(Top + "1.LifeBar/Value"));
        Assert.False(Shown(Gift + "4.BtnClaim"));

        // Reads the on-screen timer as a number of seconds, for example 05:30:10 gives 19810.
        Func<int> clock = () => int.Parse(TextOf(Gift + "2.Timer/Hour")) * 3600 + int.Parse(TextOf(Gift + "2.Timer/Min")) * 60 + int.Parse(TextOf(Gift + "2.Timer/Sec"));
        int first = clock();
        // The lower bound is the real time left until midnight, less five seconds of slack for the
        // time the test has taken so far.
        Assert.InRange(first, (DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds - 5, 86400);
        Do("wait 3");
        // After three simulated seconds the timer must have dropped by two or three, which allows
        // for where the seconds display rounds.
        Assert.InRange(first - clock(), 2, 3);
    }

    [Fact]
    public void Shop_ListsEachItem_AdRowCreditsAfterTheVideo_StoreRowStaysUnpaid()
    {
        StartToHome();
        Do("click Home/HomeUI/1.BottomUI/1.Shop", "wait 1");
        List<ShopItem> items = GSetting.ListShopItem;
        // Row i is the object shop_i, and each row shows its item's name in upper case.
        Assert.Equal(items.Select(i => i.Name.ToUpper()), items.Select((_, i) => TextOf(Shop + "shop_" + i + "/1.Name")));
        // No row beyond the last item means the shop built exactly one row per item.
        Assert.Null(Host.Find(Shop + "shop_" + items.Count));

        // StartToHome closes the gift popup without claiming it, so the 5 lives of a first run
        // plus the 5 from the ad give 10.
        Do("click " + Shop + "shop_0");                                   // ad row: 5 lives
        Assert.Equal(10, PlayerData.Instance.Live);
        Assert.Equal("10", TextOf(Top + "1.LifeBar/Value"));
        // No purchase has been approved for these store rows, so neither lives nor diamonds
        // change.
        Do("click " + Shop + "shop_1", "click " + Shop + "shop_2", "wait 1");   // store rows: unpaid
        Assert.Equal(10, PlayerData.Instance.Live);
        Assert.Equal(0, PlayerData.Instance.Diamon);
    }

    [Fact]
    public void PaidStoreRow_Grants24hLives_KeptAfterARestart()
    {
        StartToHome();
        Do("click Home/HomeUI/1.BottomUI/1.Shop", "wait 1");
        // Approves only the purchase that comes next, which must therefore be set before the
        // click.
        StoreController.ApproveNextPurchaseForTest();
        Do("click " + Shop + "shop_6");
        Host.Start();
        // The 24 h window is measured in the same seconds that PlayerData.DTimeToUTime gives.
        // Reading it after a restart shows the window was saved to disk.
        double left = PlayerData.Instance.Infinite24hLive - PlayerData.DTimeToUTime(DateTime.Now);
        Assert.InRange(left, 86400 - 60, 86400);
    }

    [Fact]
    public void FreeItem_CreditsAfterItsVideo()
    {
        StartToHome();
        Do("click " + Top + "2.FreeItem", "wait 1", "click Popups/FreeItemShop/Window/2.ScrollShop/Viewport/Content/free_1");
        // The balance starts at zero, so all 10 diamonds come from the free item.
        Assert.Equal(10, PlayerData.Instance.Diamon);
        Assert.Equal("10", TextOf(Top + "0.DiamonBar/Value"));
    }

    [Fact]
    public void Settings_SoundMusicAndAutoPlaySwitch_AndStaySwitchedAfterARestart()
    {
        // One click on each row flips the first run's defaults (sound on, music on, auto play off)
        // to Off, Off, On.
        string[] rows = { Settings + "0.Sound", Settings + "1.Music", Settings + "7.AutoPlay" };
        StartToHome();
        Do("click Home/HomeUI/1.BottomUI/2.Setting", "wait 1");
        // After one second the popup has finished sliding and sits at its resting local position.
        Assert.Equal(Vector3.zero, Host.Find("Popups/Setting/Window").transform.localPosition);    // slid in from the top
        Do(rows.Select(r => "click " + r).ToArray());
        StartToHome();
        Do("click Home/HomeUI/1.BottomUI/2.Setting", "wait 1");
        Assert.Equal(new[] { "Off", "Off", "On" }, rows.Select(r => TextOf(r + "/2.description")));
        PlayerData player = PlayerData.Instance;
        Assert.True(!player.isSoundOn && !player.isMusicOn && player.isAutoPlayOn);
    }

    [Fact]
    public void LanguageFlag_SavesTheLanguage_AndChangesLocalizedTexts()
    {
        StartToHome();
        Do("click Home/HomeUI/1.BottomUI/2.Setting", "wait 1", "click " + Settings + "3.Language", "wait 1",
           "click Popups/MultiLanguage/Window/3.Flag/1");
        Assert.Equal(GEnum.Language.Spanish, PlayerData.Instance.GetLanguage());
        Assert.Equal("Tienda", TextOf("Home/HomeUI/1.BottomUI/1.Shop/Label"));
    }

    [Fact]
    public void HelpAndCredit_OpenAndClose_RateUsOpensTheStorePage()
    {
        StartToHome();
        Do("click Home/HomeUI/1.BottomUI/0.Help", "wait 1");
        Assert.True(Shown("Popups/Tutorial/Window"));
        Do("click Popups/Tutorial/Window/0.BtnClose", "wait 1");
        Assert.False(Shown("Popups/Tutorial/Window"));
        Do("click Home/HomeUI/1.BottomUI/2.Setting", "wait 1", "click " + Settings + "6.Credit", "wait 1");
        Assert.True(Shown("Popups/Credit/Window"));
        Do("click Popups/Credit/Window/0.BtnClose", "wait 1");
        Assert.False(Shown("Popups/Credit/Window"));
        Do("click " + Settings + "4.RateUs");
        // The store page request shows up only as the last line of the engine's log, and it is
        // built from Application.identifier.
        Assert.Equal("Open URL market://details?id=" + Application.identifier, EngineHost.Log.Last());
    }

    [Theory]
    [InlineData(1, "Finish the previous level to unlock this one")]   // locked
    [InlineData(3, "Coming soon")]                                    // past the last
    public void LevelNotPlayable_GivesItsNotice(int level, string notice)
    {
        StartToHome();
        // Level 1 starts locked on a first run, and level 3 lies past the three songs in the
        // catalogue.
        Do("click " + Levels + level, "wait 1");
        Assert.Equal(notice, TextOf("Popups/NoticeMessage/Window/2.Message"));
        Assert.Equal("Home", Application.loadedLevelName);

        Do("click Popups/NoticeMessage/Window/0.BtnClose", "wait 1", "click " + Levels + level, "wait 1");
        // SoundManager's channel moves on by one for each step and wraps at 4, so a single step
        // after the click shows that the close acted only once.
        int channel = SoundManager.instance.channel;
        Do("click Popups/NoticeMessage/Window/0.BtnClose", "wait 1");                // shown again, closed once
        Assert.Equal((channel + 1) % 4, SoundManager.instance.channel);
        Assert.False(Shown("Popups/NoticeMessage"));
    }

    [Fact]
    public void Level0_DownloadsItsFiles_ThenTheGameLoads()
    {
        StartToHome();
        // With the server stopped, the level's files cannot be fetched. The game then stays on
        // Home, removes its loading cover and keeps the song at its bundled version 1.
        GameServer.Stop();                                                // the network is down
        Do("click " + Levels + "0", "wait 2");
        Assert.Equal("Home", Application.loadedLevelName);
        Assert.False(Shown("UISupport/LoadingCover"));
        Assert.Equal(1, GSetting.ListSong[0].Version);

        GameServer.Start();
        Do("click " + Levels + "0", "wait 2");
        // Once the server is back, each of the level's three files is saved byte for byte as the
        // server holds it.
        foreach (string ext in new[] { ".mp3", ".csv", ".mid" })
            Assert.Equal(File.ReadAllBytes(Served("Songs/0" + ext)), File.ReadAllBytes(Saved("Data/0" + ext)));
        Assert.Equal("Game", Application.loadedLevelName);
    }

    [Fact]
    public void LevelFiles_FetchedAgainWhenOutdated_KeptWhenCurrent()
    {
        StartToHome();
        foreach (string ext in new[] { ".mp3", ".csv", ".mid" })
            File.WriteAllText(Saved("Data/0" + ext), "old");
        Do("click " + Levels + "0", "wait 2");                           // bundled version 1, the server's 2
        Assert.Equal(File.ReadAllText(Served("Songs/0.csv")), File.ReadAllText(Saved("Data/0.csv")));
        Assert.Equal(2, GSetting.ListSong[0].Version);

        StartToHome();
        DateTime old = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // Appends rows "100,1,0" through "179,1,0". The old timestamp then shows whether the file
        // was written again.
        File.AppendAllText(Saved("Data/0.csv"), string.Concat(Enumerable.Range(100, 80).Select(i => i + ",1,0\n")));
        File.SetLastWriteTimeUtc(Saved("Data/0.csv"), old);              // a chart longer than the song's notes
        Do("click " + Levels + "0", "wait 2");                           // both at version 2
        // Both sides are at version 2, so the file is left untouched and its timestamp is
        // unchanged.
        Assert.Equal(old, File.GetLastWriteTimeUtc(Saved("Data/0.csv")));
        Assert.Equal("Game", Application.loadedLevelName);
        Do("wait 1");
        // The game must still finish its setup without errors when the chart is longer than the
        // song's notes.
        Assert.True(GameController.Instance.InitDone);
        Assert.Equal(0, EngineHost.Errors);
    }

    [Fact]
    public void PushMessage_ReachesAnalytics_AndTheTapstreamSessionIsRecorded()
    {
        // Sessions is a static list that outlives each test, so it is cleared first so that the
        // one session from this start can be counted.
        Tapstream.Sessions.Clear();
        Host.Start();
        Assert.Single(Tapstream.Sessions);
        // Cleared after the start so that only the push's own event is left to check.
        Analytics.Events.Clear();
        Do("push msg-7");
        KeyValuePair<string, IDictionary<string, object>> e = Assert.Single(Analytics.Events);
        Assert.Equal("notification_received", e.Key);
        Assert.Equal("msg-7", e.Value["message_id"]);
    }
}
