/// <summary>
/// One row of a level's chart. MapController reads Type1 as the main road's trap code and Type2
/// as the trap of the second line's road in a two-line section.
/// </summary>
public class CSVItem
{
    public int ID;
    public int Type1;
    public int Type2;
}
