// Issue 4: the rules the missing classes and the mends rest on (MidiReader's seconds, PlayerData's
// own keys), and the player profile's rules: lives refill with time, a new day unlocks a gift.
using System;
using System.Collections.Generic;
using System.Linq;
using MinoniaMusicNote;
using Xunit;

public class ProfileAndMidiTests : GameTest
{
    // A Standard MIDI File, 480 ticks a quarter note, two tracks: the tempo track goes from the
    // default 120 bpm to 60 bpm at tick 960 and holds a note at 1200; the other track has notes at
    // 480, 960 and 1440 and a note-on of velocity 0 (a note-off) at 960.
    static byte[] Midi()
    {
        List<byte> file = new List<byte> { 0x4D, 0x54, 0x68, 0x64, 0, 0, 0, 6, 0, 1, 0, 2, 0x01, 0xE0 };
        Track(file, 0x87, 0x40, 0xFF, 0x51, 0x03, 0x0F, 0x42, 0x40, 0x81, 0x70, 0x90, 60, 100);
        Track(file, 0x83, 0x60, 0x90, 64, 100, 0x83, 0x60, 0x90, 64, 0, 0x00, 0x90, 65, 100, 0x83, 0x60, 0x90, 66, 100);
        return file.ToArray();
    }

    static void Track(List<byte> file, params byte[] events)
    {
        byte[] body = events.Concat(new byte[] { 0x00, 0xFF, 0x2F, 0x00 }).ToArray();
        file.AddRange(new byte[] { 0x4D, 0x54, 0x72, 0x6B, 0, 0, (byte)(body.Length >> 8), (byte)body.Length });
        file.AddRange(body);
    }

    [Fact]
    public void MidiReader_GivesSecondsAcrossATempoChange_OverAllTracks_WithoutNoteOffs()
    {
        List<MidiNote> notes = MidiReader.Read(Midi());
        Assert.Equal(new[] { 0.5f, 1f, 1.5f, 2f }, notes.Select(n => (float)Math.Round(n.time, 4)));
    }

    [Fact]
    public void ChosenLanguage_AndSavedScore_BothSurviveAReload()
    {
        Host.Start();
        PlayerData.Instance.SetLanguage(GEnum.Language.German);
        PlayerData.Instance.SetSongScore(1, 2, 900);
        Host.Start();
        Assert.Equal(GEnum.Language.German, PlayerData.Instance.Language);
        Assert.Equal(2, PlayerData.Instance.GetSongStar(1));
        Assert.Equal(900, PlayerData.Instance.GetSongBestScore(1));
    }

    [Theory]
    [InlineData(6, 1, 7)]   // a life per recovery period gone by, past the 5 of a first run
    [InlineData(20, 9, 25)] // no more than MaxLive
    public void Lives_RefillWithTime_UpToMaxLive(int lives, int periods, int expected)
    {
        StartToHome();
        PlayerData player = PlayerData.Instance;
        player.SetIntValue(PlayerData.LIVE_KEY, lives);
        double now = PlayerData.DTimeToUTime(DateTime.Now);
        player.SetStringValue(PlayerData.LAST_TIME_ADD_LIVE_KEY, (now - periods * RemoteVariables.LiveRecoveryMinutes * 60 - 5).ToString());
        Do("wait 10");
        Assert.Equal(expected, player.Live);
        Assert.Equal(expected.ToString(), TextOf(Top + "1.LifeBar/Value"));
    }

    [Fact]
    public void NewDay_UnlocksTheNextGift_AndThePopupOpens()
    {
        Host.Start();
        Do("click " + Gift + "4.BtnClaim");
        string yesterday = PlayerData.DTimeToUTime(DateTime.Today.AddDays(-1)).ToString();
        PlayerData.Instance.SetStringValue(PlayerData.CHECK_DAILY_GIFT_TIME, yesterday);
        Host.Start();
        Assert.Equal(1, PlayerData.Instance.DailyGiftUnlocked);
        Assert.True(Shown(Gift + "4.BtnClaim"));
    }
}
