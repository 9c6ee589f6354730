/// <summary>
/// A shop entry that grants Earn of EarnType for Price of PriceType; new items start at zero, empty
/// and NONE.
/// </summary>
public class ShopItem
{
    public int  Id;
    public string Name;
    public GEnum.Currency EarnType;
    public float Earn;
    public GEnum.Currency PriceType;
    public float Price;

    public ShopItem()
    {
        Id = 0;
        Name = string.Empty;
        EarnType = GEnum.Currency.NONE;
        Earn = 0;
        PriceType = GEnum.Currency.NONE;
        Price = 0;
    }
}
