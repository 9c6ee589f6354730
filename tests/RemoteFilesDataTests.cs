// Issue 10: RemoteFilesData's language file, updated from the server by the start as the game
// refreshes its other online data: fetched once per version, cached, read by LoadLanguageData.
using System.IO;
using Xunit;

public class RemoteFilesDataTests : GameTest
{
    [Fact]
    public void LanguageFile_UpdatedFromTheServer_OncePerVersion()
    {
        StartToHome();
        Assert.Equal(File.ReadAllText(Served("DancingSky/Localization.csv")), File.ReadAllText(Saved("Data/Localization.csv")));
        Assert.Equal(RemoteVariables.LanguageVersion, PlayerData.GetLanguageVersion());
        File.WriteAllText(Saved("Data/Localization.csv"), File.ReadAllText(Saved("Data/Localization.csv")).Replace("SHOP,Shop,", "SHOP,Cached shop,"));
        StartToHome();
        Assert.Equal("Cached shop", TextOf("Home/HomeUI/1.BottomUI/1.Shop/Label"));
    }
}
