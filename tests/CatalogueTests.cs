// Issue 5: each bundled catalogue loads through its own loader.
using System.IO;
using System.Linq;
using Xunit;

public class CatalogueTests : GameTest
{
    [Fact]
    public void EachBundledCatalogue_LoadsThroughItsOwnLoader()
    {
        Host.Start();
        // The start has refreshed the lists from the server; without a saved copy each loader
        // copies its bundled file into the save folder again and reads it.
        foreach (string file in new[] { "song_config.json", "shop_config.json", "gift_config.json", "free_config.json" })
            File.Delete(Saved(file));
        SongData.Instance.LoadData();
        ShopData.Instance.LoadData();
        GiftData.Instance.LoadData();
        FreeItemData.Instance.LoadData();
        Do("wait 1");

        Assert.Equal(new[] { "First Light", "Two Roads", "Night Run" }, GSetting.ListSong.Select(s => s.Name));
        Assert.Equal(new[] { 1, 1, 1 }, GSetting.ListSong.Select(s => s.Version));
        Assert.Equal(GEnum.Currency.DIAMON, GSetting.ListSong[2].PriceType);
        Assert.Equal(100, GSetting.ListSong[2].Price);
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6 }, GSetting.ListShopItem.Select(s => s.Id));
        Assert.Equal("50 Diamonds", GSetting.ListShopItem[2].Name);          // the server says 60
        Assert.Equal(GEnum.Currency.LIVE24h, GSetting.ListShopItem[6].EarnType);
        Assert.Equal(GEnum.Currency.USD, GSetting.ListShopItem[6].PriceType);
        Assert.Equal(new[] { 1f, 5, 2, 10, 20 }, GSetting.ListGift.Select(g => g.Earn));   // the server's last is 30
        Assert.Equal(new[] { "3 Lives", "10 Diamonds" }, GSetting.ListFreeItem.Select(f => f.Name));
        Assert.All(GSetting.ListFreeItem, f => Assert.Equal(GEnum.Currency.ADS, f.PriceType));
    }
}
