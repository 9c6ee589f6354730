/*
 * Holds game-wide tuning values, the selected level and styles, and the local and online copies of
 * the song, shop, gift and free-item lists, all as static fields. Init assigns every tuning value
 * and resets the selection and the autoplay flag; the lists are left for the loaders and
 * FileDownloader to fill.
 */
using System.Collections.Generic;

public class GSetting
{
    #region Game

    /// <summary>
    /// FileDownloader appends these names to RemoteVariables.DataPath. FreeItemData, GiftData and
    /// ShopData spell the same names as literals for their local files, so the two must be changed
    /// together.
    /// </summary>
    public const string SONG_CONFIG_FILE = "song_config.json";
    public const string SHOP_CONFIG_FILE = "shop_config.json";
    public const string GIFT_CONFIG_FILE = "gift_config.json";
    public const string FREE_CONFIG_FILE = "free_config.json";

    /// <summary>
    /// Until Init runs, these static values keep their defaults of zero or false.
    /// </summary>
    public static float MapScaleRate;
    public static int StartNote;
    public static float BackgroundScale;
    public static float BackgroundHeight;
    public static float BackgroundStartY;
    public static float GenerateMaxX;
    public static int NumberPreloadRoad;
    public static int NumberPreloadBG;
    public static float HoleLength;
    public static float PlayerCollider;
    public static float StraightLineHeight;
    public static float TurnLineHeight;
    public static float StraightCornerHeight;
    public static float TurnCornerHeight;
    public static float Turn90CornerHeight_1;
    public static float Turn90CornerHeight_2;
    public static float StraightWallX;
    public static float TurnWallX;
    public static float StraightShadowY;
    public static float TurnShadowY;
    public static float ShadowWidth;
    public static float ShadowStartDeltaWidth;
    public static float ShadowStartWidth;
    public static float TeleportYDistance;
    public static float StraightHoldRoadDistance;
    public static float TurnHoldRoadDistance;

    public static float BigEnviItemWidth;
    public static float BigEnviItemHeight;
    public static float SmallEnviItemHeight;
    public static float SmallEnviItemWidth;

    /// <summary>
    /// Init resets these to 0, 0 and 1, so calling Init again discards any earlier selection.
    /// </summary>
    public static int SelectedLevel;
    public static int BackgroundId;
    public static int RoadStyleId;

    public static float GameSpeed;

    public static float PerfectDistance;

    public static float StartGameCameraZoom;
    public static float DefaultCameraZoom;
    public static float TwoLineCameraZoom;

    public static bool IsAutoPlay;

    public static int CheckPointCountDownTime;

    public static List<Song> ListSong;
    /// <summary>
    /// The shop, gift and free-item lists are assigned by their loaders from the persistent JSON
    /// files. FileDownloader later replaces their contents with the server's items.
    /// </summary>
    public static List<ShopItem> ListShopItem;
    public static List<Gift> ListGift;
    public static List<FreeItem> ListFreeItem;

    /// <summary>
    /// GetOnlineConfigFile empties these lists, and each one is filled as its download completes.
    /// </summary>
    public static List<Song> ListSongOnline;
    public static List<ShopItem> ListShopItemOnline;
    public static List<Gift> ListGiftOnline;
    public static List<FreeItem> ListFreeItemOnline;

    /// <summary>
    /// Init does not touch the lists, so loaded items survive a reset of the tuning values.
    /// </summary>
    public static void Init()
    {
        MapScaleRate = 10;
        StartNote = 0;
        BackgroundScale = 3;
        BackgroundHeight = 5.15f;
        BackgroundStartY = -14.0f;

        GenerateMaxX = 7.5f;

        NumberPreloadRoad = 10;
        NumberPreloadBG = 8;

        HoleLength = 2.5f;

        PlayerCollider = 0.7f;

        StraightLineHeight = 2.175f;
        TurnLineHeight = 1.88f;

        StraightCornerHeight = .385f;
        TurnCornerHeight = .66927f;
        Turn90CornerHeight_1 = 1.333f;
        Turn90CornerHeight_2 = 0.937f;

        StraightWallX = 1.7f;
        TurnWallX = 1.3f;

        StraightShadowY = .6f;
        TurnShadowY = .6f;

        ShadowWidth = 1.447f;
        ShadowStartDeltaWidth = .4f;
        ShadowStartWidth = .415f;

        TeleportYDistance = 5.0f;

        StraightHoldRoadDistance = 0.4f;
        TurnHoldRoadDistance = 0.4f;

        BigEnviItemWidth = 6f;
        BigEnviItemHeight = 7f;
        SmallEnviItemHeight = 3f;
        SmallEnviItemWidth = 4.5f;

        SelectedLevel = 0;
        BackgroundId = 0;
        RoadStyleId = 1;

        GameSpeed = 1f;

        PerfectDistance = 0.5f;

        StartGameCameraZoom = 24.0f;
        DefaultCameraZoom = 14f;
        TwoLineCameraZoom = 20f;

        CheckPointCountDownTime = 5;
        IsAutoPlay = true;
    }

    #endregion Game
}
