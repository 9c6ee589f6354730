/*
 * Holds one level's saved record; its Version is compared with the server's entry to decide
 * whether the level's files are fetched again.
 */
using System;

public class Song
{
    public string Level;
    public string Name;
    public int StarPass;
    public int Star;
    public GEnum.Currency PriceType;
    public int Price;
    public int Version;

    public Song()
    {
        Level = "1";
        Name = string.Empty;
        StarPass = 3;
        Star = 0;
        PriceType = GEnum.Currency.NONE;
        Price = 0;
        Version = 0;
    }
}
