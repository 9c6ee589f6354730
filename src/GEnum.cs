/// <summary>
/// Groups the game's enums: tile sprites, rotation, player actions, play modes, road directions,
/// trap and note kinds, languages and currencies.
/// </summary>
public class GEnum
{
    #region Game

    public enum TileSprite
    {
        // Default value
        NONE,

        ROAD,
        HOLE
    }

    public enum RotateType
    {
        LEFT,
        RIGHT
    }

    public enum PlayerAction
    {
        MOVE_UP,
        TURN_RIGHT,
        TURN_LEFT,
        JUMP
    }

    public enum PlayType
    {
        // Default value
        NONE,
        NORMAL,
        CONTINUE,
        PLAY_AGAIN
    }

    public enum RoadType
    {
        BOTTOM_UP,
        /// <summary>
        /// UP shares the value 0 with BOTTOM_UP, so both names parse to the same member.
        /// </summary>
        UP = BOTTOM_UP,
        UP_RIGHT,
        UP_LEFT
    }

    public enum TrapType
    {
        NONE,
        TAP,
        HOLE,
        TELEPORT,
        TELEPORT_TWO_LINE_START,
        TELEPORT_TWO_LINE_END,
        TWO_LINE_START,
        TWO_LINE_END,
        HOLD,
    }

    public enum TrapNote
    {
        NONE,
        BASIC,
        HOLD,
        TELEPORT,
        TELEPORT_TWO_LINE,
        HARD_EASY,
        CHECK_POINT,
        DIAMON
    }

    public enum Language
    {
        English,
        Spanish,
        French,
        German,
        Korean,
        Russia,
        Japanese,
        Portuguese,
        Vietnamese,
        Indonesian,
        ChineseSimplified,
        ChineseTraditional
    };

    /// <summary>
    /// Enum.Parse matches these member names against the earn_type and price_type strings in the
    /// shop, gift and free-item configs, so renaming a member breaks those files.
    /// </summary>
    public enum Currency
    {
        // Default value
        NONE,
        LIVE,
        DIAMON,
        ADS,
        USD,
        LIVE24h,
        THEME,
        LEVEL,
        CHARACTER,
    }

    #endregion Game
}
