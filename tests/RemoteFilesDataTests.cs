// Issue 6: RemoteFilesData, held by the Init scene's object, called as a caller would: version and
// modified-date checks, download, cached load, Resources fallback, language file update.
using System.IO;
using UnityEngine;
using Xunit;

public class RemoteFilesDataTests : GameTest
{
    static readonly string[] Exts = { ".mp3", ".csv", ".mid" };

    [Fact]
    public void MissingLevel_Downloads_ThenIsCurrent_AndLoadsFromTheCache()
    {
        StartToHome();
        RemoteFilesData data = RemoteFilesData.Instance;
        Assert.True(data.CheckVersion(0));                                // nothing cached
        data.PrepareData(0, true);
        Do("wait 0.5");
        foreach (string ext in Exts)
            Assert.Equal(File.ReadAllBytes(Served("Data/0" + ext)), File.ReadAllBytes(Saved("Data/0" + ext)));
        Assert.False(data.CheckVersion(0));                               // cached at the current version
        PlayerData.SetLevelDataVersion("0", RemoteVariables.DefaultDataVersion);
        Assert.True(data.CheckVersion(0));                                // cached at an older version

        File.WriteAllText(Saved("Data/0.csv"), "ID,Type1,Type2\n0,1,0");
        data.LoadOldData(0);
        Do("wait 0.1");
        Assert.True(data.IsReady(0));
        Assert.Equal("ID,Type1,Type2\n0,1,0", data.LoadingCSV(0));
    }

    [Fact]
    public void ModifiedCheck_FetchesOnlyTheChangedFile_TheOthersFallBackToResources()
    {
        StartToHome();
        RemoteFilesData data = RemoteFilesData.Instance;
        Assert.False(data.CheckModified(0));                              // the first check records the dates
        Assert.False(data.CheckModified(0));
        PlayerPrefs.SetString("Last-Modified0.csv", "Sat, 01 Jan 2000 00:00:00 GMT");
        Assert.True(data.CheckModified(0));
        data.PrepareData(0, true);
        Do("wait 0.5");
        Assert.True(File.Exists(Saved("Data/0.csv")));
        Assert.False(File.Exists(Saved("Data/0.mid")));
        Assert.Equal(File.ReadAllBytes(Path.Combine(EngineHost.ProjectRoot, "Assets/Resources/Audio/midi/0.bytes")), data.LoadingMidi(0));
        Assert.NotNull(data.LoadingMp3(0));
    }

    [Fact]
    public void LanguageFile_UpdatedFromTheServer_OncePerVersion()
    {
        StartToHome();
        RemoteFilesData.Instance.UpdateLanguage();
        Do("wait 0.1");
        Assert.Equal(File.ReadAllText(Served("DancingSky/Localization.csv")), File.ReadAllText(Saved("Data/Localization.csv")));
        Assert.Equal(RemoteVariables.LanguageVersion, PlayerData.GetLanguageVersion());
        File.Delete(Saved("Data/Localization.csv"));
        RemoteFilesData.Instance.UpdateLanguage();
        Do("wait 0.1");
        Assert.False(File.Exists(Saved("Data/Localization.csv")));
    }
}
