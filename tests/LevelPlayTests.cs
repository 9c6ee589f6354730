// Issue 7: a level plays through on the engine stand-in, driven by typed commands as a player would.
using System;
using System.IO;
using System.Linq;
using JavaStandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelPlayTests : GameTest
{
    // The game up to Home on a fresh save, auto play set through the Settings popup, level 0 loaded.
    static GameController StartLevel0(bool autoPlay)
    {
        StartToHome();
        if (autoPlay)
            Do("click Home/HomeUI/1.BottomUI/2.Setting", "wait 1", "click " + Settings + "7.AutoPlay",
               "click Popups/Setting/Window/0.BtnClose", "wait 1");
        Do("click " + Levels + "0", "wait 3");
        Assert.Equal("Game", Application.loadedLevelName);
        return GameController.Instance;
    }

    static float Music() { return SuperpoweredSDK.Instance.GetPosition(); }
    static bool MusicOn() { return SuperpoweredSDK.Instance.IsPlaying(); }
    static float Zoom() { return Host.Find("Main Camera").GetComponent<Camera>().orthographicSize; }
    static int Logged(string line) { return EngineHost.Log.Count(l => l == line); }

    // Runs frames until the condition holds (at most the given simulated seconds).
    static void Until(Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++)
            EngineHost.Frame();
        Assert.True(condition(), "timed out");
    }

    // Jobs 1, 5 (Next, Home) and 7: auto play through level 0, Next into level 1 with its two-line sections, Home.
    [Fact]
    public void AutoPlay_TakesLevel0ToLevelUp_NextPlaysLevel1ThroughTwoLines_HomeLeaves()
    {
        GameController game = StartLevel0(true);
        MapController map = MapController.Instance;
        Assert.Equal(24f, Zoom());
        Assert.All(map.allItems.Select(item => item.transform.Find("17.text")).Where(hint => hint.gameObject.activeSelf),
                   hint => Assert.Equal("TAP", hint.GetComponent<TextMesh>().text));   // the first roads' hints
        Do("tap", "wait 22");                                              // past the first jump
        Assert.Single(game.MainPlayer.transform.Cast<Transform>(), t => t.name == "Tale");
        Until(() => Shown("Popups/LevelUp/Window"), 25);

        Assert.Equal(map.allRoads.Count - 1, map.loadedRoadId);            // roads spawned ahead to the last
        Assert.True(map.allItems.Count < map.allRoads.Count / 2);          // and went back to their pools behind
        Assert.Equal(1f, Host.Find("GameUI/RoadPercent/Fill").GetComponent<Image>().fillAmount);
        Assert.Equal(200f, Host.Find("GameUI/RoadPercent/Pin").transform.localPosition.y);
        Assert.Equal(14f, Zoom());
        Assert.Equal(3, game.stars);
        Assert.True(PlayerData.Instance.Diamon > 0);
        Assert.True(game.scores > 0);
        Assert.Equal(game.scores.ToString(), TextOf("Popups/LevelUp/Window/3.Score"));
        Assert.Equal(game.scores, PlayerData.Instance.GetSongBestScore(0));
        Assert.Equal(3, PlayerData.Instance.GetSongStar(0));
        Assert.Contains(1, PlayerData.Instance.UnlockedLevel);
        Assert.False(MusicOn());
        Do("click Popups/LevelUp/Window/6.Button/2.BtnShare");
        Assert.True(File.Exists(Saved("ScreenShot.png")));
        Assert.Equal(Saved("ScreenShot.png"), UnityPlayerActivity.StartedIntents.Last().Extras["android.intent.extra.STREAM"]);

        Do("click Popups/LevelUp/Window/6.Button/1.BtnNext", "wait 4");
        Assert.Equal(1, GSetting.SelectedLevel);
        Assert.Equal(4, PlayerData.Instance.Live);
        game = GameController.Instance;
        Assert.True(game.InitDone);
        Do("tap");
        int runners = 0;
        float zoom = 0;
        for (int i = 0; i < 45 * 60 && !Shown("Popups/LevelUp/Window"); i++)
        {
            EngineHost.Frame();
            runners = Math.Max(runners, game.ListPlayer.Count);
            zoom = Math.Max(zoom, Zoom());
        }
        Assert.True(Shown("Popups/LevelUp/Window"));
        Assert.Equal(2, runners);
        Assert.True(zoom > 19.5f);
        Assert.Equal(3, PlayerData.Instance.GetSongStar(1));

        Do("click Popups/LevelUp/Window/6.Button/0.BtnHome", "wait 1");
        Assert.Equal("Home", Application.loadedLevelName);
        Assert.Equal(0, EngineHost.Errors);
    }

    // Jobs 2, 4 and 8: no tap runs off the road (no star: game over); play again costs a life, none in the
    // 24 h window, and says so with no life left; the song plays from the first tap, fades at the death, rewinds.
    [Fact]
    public void NoTap_RunsOffTheRoad_GameOver_PlayAgainSpendsLives()
    {
        GameController game = StartLevel0(false);
        Assert.Equal(0, SuperpoweredSDK.Instance.LoadMusicResult());
        Assert.True(SuperpoweredSDK.Instance.GetCurrentLength() > 0);
        Assert.False(MusicOn());
        Do("tap", "wait 0.5");
        Assert.True(game.isPlaying);
        Assert.True(MusicOn());
        Assert.InRange(Music(), 400f, 600f);

        Until(() => !game.isPlaying, 5);
        Assert.Equal(1, Logged("EnterWall"));
        Assert.Equal("Die By Out Of Road!!!", TextOf("GameUI/EndGame/DieResult/LbDieResult"));
        Assert.True(Shown("Popups/GameOver/Window"));
        Assert.False(Shown("Popups/CheckPoint"));
        Do("wait 0.25");
        Assert.True(MusicOn());
        Assert.InRange(SuperpoweredSDK.Instance.GetVolume(), 0.01f, 0.99f);     // fading out
        Do("wait 0.5");
        Assert.False(MusicOn());

        Do("click Popups/GameOver/Window/6.Button/1.BtnReplay");
        Assert.Equal(4, PlayerData.Instance.Live);
        Assert.Equal(0f, Music());
        Do("wait 1", "tap", "wait 0.5");
        Assert.True(game.isPlaying);
        Until(() => Shown("Popups/GameOver/Window"), 5);

        PlayerData.Instance.SetIntValue(PlayerData.LIVE_KEY, 0);
        Do("click Popups/GameOver/Window/6.Button/1.BtnReplay");
        Assert.Equal("Not enough lives", TextOf("Popups/NoticeMessage/Window/2.Message"));
        Assert.True(Shown("Popups/GameOver/Window"));

        Do("click Popups/NoticeMessage/Window/0.BtnClose", "wait 1");
        PlayerData.Instance.SetInfinite24hLive();
        Do("click Popups/GameOver/Window/6.Button/1.BtnReplay", "wait 1");
        Assert.False(Shown("Popups/GameOver/Window"));
        Assert.Equal(0, PlayerData.Instance.Live);
        Do("tap", "wait 0.5");
        Assert.True(game.isPlaying);
        Assert.Equal(0, EngineHost.Errors);
    }

    // Jobs 2 (hole), 3 and 8: after the first star a missed jump falls in a hole; the checkpoint popup
    // says when diamonds are short, an ad continues from the checkpoint, and the next death counts down to game over.
    [Fact]
    public void AfterAStar_HoleOpensCheckPoint_AdContinues_CountdownEndsInGameOver()
    {
        GameController game = StartLevel0(true);
        Do("tap");
        Until(() => game.MainPlayer.currMoveId == 31, 30);      // the road before level 0's first hole
        Assert.Equal(1, game.stars);
        PlayerData.Instance.SetAutoPlayOn(false);
        Until(() => !game.isPlaying, 3);
        Assert.Equal(1, Logged("EnterHole"));
        Assert.Equal("Die By Enter Hole!!!", TextOf("GameUI/EndGame/DieResult/LbDieResult"));
        Assert.False(Shown("Popups/GameOver/Window"));
        Do("wait 2.1");
        Assert.True(Shown("Popups/CheckPoint"));
        Assert.Equal("5", TextOf("Popups/CheckPoint/Window/2.LbCountDown"));

        int diamonds = PlayerData.Instance.Diamon;
        Assert.True(diamonds < RemoteVariables.ContinueDiamons);
        Do("click Popups/CheckPoint/Window/3.BtnDiamon");
        Assert.Equal("Not enough diamonds", TextOf("Popups/NoticeMessage/Window/2.Message"));
        Assert.Equal(diamonds, PlayerData.Instance.Diamon);
        Do("click Popups/NoticeMessage/Window/0.BtnClose", "click Popups/CheckPoint/Window/4.BtnAds", "wait 0.5");
        Assert.False(Shown("Popups/CheckPoint"));
        int checkpoint = MapController.Instance.stars[0];
        Assert.Equal(checkpoint, game.lastDoneRoadId);
        Assert.False(game.MainPlayer.isDie);
        Assert.Equal(MapController.Instance.allRoads[checkpoint].LastObjectPos, game.MainPlayer.transform.position);
        Assert.Equal(MapController.Instance.allRoads[checkpoint - 1].Time * 1000f, Music());
        Do("tap", "wait 0.5");
        Assert.True(game.isPlaying);
        Assert.True(MusicOn());
        Assert.Equal(1, game.stars);

        Until(() => !game.isPlaying, 5);                          // the next turn, no tap
        Do("wait 2.1");
        Assert.True(Shown("Popups/CheckPoint"));
        Do("wait 3");
        Assert.Equal("2", TextOf("Popups/CheckPoint/Window/2.LbCountDown"));
        Assert.False(Shown("Popups/GameOver/Window"));
        Do("wait 3");
        Assert.False(Shown("Popups/CheckPoint"));
        Assert.True(Shown("Popups/GameOver/Window"));
    }

    // Jobs 2 (wrong hold) and 3: a release inside a hold kills; diamonds continue from the checkpoint, each time for
    // ContinueDiamons.
    [Fact]
    public void WrongHold_OpensCheckPoint_DiamondsContinueForTheirPriceEachTime()
    {
        GameController game = StartLevel0(true);
        Do("tap");
        Until(() => game.MainPlayer.currMoveId == 19, 20);      // inside level 0's hold
        Assert.True(game.isHolding);
        PlayerData.Instance.SetAutoPlayOn(false);
        Do("release");
        Assert.Equal(1, Logged("WrongHold"));
        Assert.Equal("Die By Wrong Hold!!!", TextOf("GameUI/EndGame/DieResult/LbDieResult"));
        Do("wait 2.1");
        Assert.True(Shown("Popups/CheckPoint"));

        int price = RemoteVariables.ContinueDiamons;
        PlayerData.Instance.SetIntValue(PlayerData.DIAMON_KEY, 3 * price);
        Do("click Popups/CheckPoint/Window/3.BtnDiamon", "wait 0.5");
        Assert.Equal(2 * price, PlayerData.Instance.Diamon);
        Assert.False(Shown("Popups/CheckPoint"));
        Assert.Equal(MapController.Instance.allRoads[game.lastDoneRoadId].LastObjectPos, game.MainPlayer.transform.position);
        Do("tap", "wait 0.5");
        Assert.True(game.isPlaying);

        Until(() => !game.isPlaying, 5);
        Do("wait 2.1");
        Do("click Popups/CheckPoint/Window/3.BtnDiamon", "wait 0.5");
        Assert.Equal(price, PlayerData.Instance.Diamon);
        Assert.Single(game.ListPlayer);
        Do("tap", "wait 0.5");
        Assert.True(game.isPlaying);
    }

    // Job 3 beside a second runner: a chart with a hold in level 1's teleport two-line section; a wrong hold there
    // leaves the other runner, the continue keeps only the new one, and its death opens the checkpoint again.
    [Fact]
    public void WrongHoldBesideASecondRunner_ContinueKeepsOneRunner_NextDeathEndsTheRunAgain()
    {
        StartToHome();
        PlayerData.Instance.UnlockLevel(1);
        PlayerData.Instance.SetAutoPlayOn(true);
        Do("click " + Levels + "1", "wait 3", "click GameUI/BtnPause", "click Popups/PauseGame/Window/2.BtnExit", "wait 1");
        string[] chart = File.ReadAllLines(Saved("Data/1.csv"));
        chart[32] = "32,2,0";
        chart[33] = "33,2,0";
        File.WriteAllLines(Saved("Data/1.csv"), chart);
        Do("click " + Levels + "1", "wait 3", "tap");
        GameController game = GameController.Instance;
        Until(() => game.isHolding && game.ListPlayer.Count == 2, 25);
        PlayerData.Instance.SetAutoPlayOn(false);
        Do("release", "wait 2.1");
        Assert.True(Shown("Popups/CheckPoint"));

        PlayerData.Instance.SetIntValue(PlayerData.DIAMON_KEY, RemoteVariables.ContinueDiamons);
        Do("click Popups/CheckPoint/Window/3.BtnDiamon", "wait 0.5");
        Assert.Single(game.ListPlayer);
        Do("tap");
        Until(() => !game.isPlaying, 5);
        Do("wait 2.1");
        Assert.True(Shown("Popups/CheckPoint"));
    }

    // Job 6: pause stops the runner and the song, Resume carries on, Exit goes Home.
    [Fact]
    public void Pause_StopsTheRun_ResumeContinues_ExitGoesHome()
    {
        GameController game = StartLevel0(true);
        Do("tap", "wait 2", "click GameUI/BtnPause");
        Assert.True(Shown("Popups/PauseGame/Window"));
        Assert.False(Shown("Popups/PauseGame/Window/0.BtnClose"));       // left only through Resume or Exit
        Assert.False(game.isPlaying);
        Assert.False(MusicOn());
        Vector3 at = game.MainPlayer.transform.position;
        float music = Music();
        Do("wait 1");
        Assert.Equal(at, game.MainPlayer.transform.position);
        Assert.Equal(music, Music());

        Do("click Popups/PauseGame/Window/1.BtnResume", "wait 1");
        Assert.True(game.isPlaying);
        Assert.True(MusicOn());
        Assert.NotEqual(at, game.MainPlayer.transform.position);
        Assert.False(Shown("Popups/PauseGame/Window"));
        Do("click GameUI/BtnPause");
        int channel = SoundManager.instance.channel;
        Do("click Popups/PauseGame/Window/1.BtnResume", "wait 0.1");       // the second pause closes once too
        Assert.Equal((channel + 1) % 4, SoundManager.instance.channel);
        Assert.True(game.isPlaying);

        Do("click GameUI/BtnPause", "click Popups/PauseGame/Window/2.BtnExit", "wait 1");
        Assert.Equal("Home", Application.loadedLevelName);
        Assert.Equal(0, EngineHost.Errors);
    }
}
