/*
 * Builds a rhythm-game map from a list of MIDI notes and a CSV chart, then streams that map into
 * the scene through object pools. ReadMidiFile and ReadCSVFile fill midiNotes and allCSVItems, and
 * each raises a flag when it finishes. Update waits for both flags, sets GSetting.StartNote and
 * starts GenerateMapFromMidi. That coroutine turns each note into a RoadInfo in allRoads, plus
 * second-lane RoadInfo lists in allSecondRoads, each with a direction, start, end and centre. When
 * generation raises isGenerateMapDone, Update preloads the first roads and background tiles. The
 * public Load and Remove methods then spawn and recycle pieces, using loadedRoadId, loadedEnviId,
 * loadedBGId and the all* lists as shared cursors and ownership lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MinoniaMusicNote;
using Spine.Unity;
using DG.Tweening;

/// <summary>
/// Awake reads the prefab fields to create pools and sets up the runtime lists. Fields hidden from
/// the inspector are filled later by Awake, by generation or by ReadRoadSprite, not by the scene.
/// </summary>
public class MapController : MonoBehaviour
{
    /// <summary>
    /// Set by the first MapController whose Awake runs. Later instances leave it unchanged, so
    /// Instance keeps pointing at the first one while any others keep their own state.
    /// </summary>
    public static MapController Instance;
    /// <summary>
    /// Notes left after time filtering in _ReadMidiFile. During generation, note i is the source of
    /// road i - GSetting.StartNote, so this list and allRoads are offset by StartNote.
    /// </summary>
    List<MidiNote> midiNotes;
    /// <summary>
    /// Raw notes as returned by MidiReader.Read, before duplicates and notes closer than 0.05 s are
    /// dropped.
    /// </summary>
    List<MidiNote> midiNotesNotFilter;
    /// <summary>
    /// Set when _ReadMidiFile succeeds. Update starts generation only when this flag and
    /// isLoadCSVDone are both true, then clears both, so each pair of loads starts generation once.
    /// </summary>
    bool isLoadMidiDone;
    bool isLoadCSVDone;
    /// <summary>
    /// Chart rows parsed by ReadCSVFile, without the header line. Row r sets the trap of road r:
    /// Type1 drives the main lane and Type2 drives the second lane inside a two-line section.
    /// </summary>
    public List<CSVItem> allCSVItems; 
    #region Road
    /// <summary>
    /// Every MapObject currently spawned, for both the main lane and second lanes, in spawn order.
    /// RemoveRoadItem recycles from the front, so the oldest piece goes first.
    /// </summary>
    [HideInInspector]
    public List<MapObject> allItems;
    /// <summary>
    /// One RoadInfo per main-lane road. Id is set to the list count when a road is added, so Id
    /// equals its index as long as the list starts empty. Several passes index allRoads by Id and
    /// depend on this.
    /// </summary>
    [HideInInspector]
    public List<RoadInfo> allRoads;
    /// <summary>
    /// Index of the last road spawned by LoadRoadItem, where -1 means none. ClearRoadDraw and
    /// generation reset it, so the next spawn is road 0.
    /// </summary>
    [HideInInspector]
    public int loadedRoadId = -1;
    
    /// <summary>
    /// Pooled prefab used for both main-lane and second-lane road pieces.
    /// </summary>
    public MapObject itemPrefab;

    /// <summary>
    /// Each inner list is one two-line or teleport-two-line section. Each entry shares Id, Time and
    /// RoadLength with the main road it runs beside. A section is added only when its closing chart
    /// row is reached.
    /// </summary>
    [HideInInspector]
    public List<List<RoadInfo>> allSecondRoads;
    /// <summary>
    /// Working list for the teleport-two-line section being built. It is replaced at each opening
    /// row and handed to allSecondRoads at the closing row.
    /// </summary>
    List<RoadInfo> teleportTwoLine;
    /// <summary>
    /// Working list for the plain two-line section being built, handled the same way as
    /// teleportTwoLine.
    /// </summary>
    List<RoadInfo> twoLine;
    #endregion
    /// <summary>
    /// Hold pieces spawned by LoadHoldRoadItem. ClearRoadDraw returns them to their pool.
    /// </summary>
    [HideInInspector]
    public List<HoldRoadItem> allHoldRoadItems;
    public HoldRoadItem holdItemPrefab;

    public bool holdRoadFlag;
    /// <summary>
    /// Filled during generation with the road index of the first row in each run of consecutive
    /// HOLD rows.
    /// </summary>
    public List<int> holdRoadStartIds; // Các đường khởi động giữ bàn phím

    #region Effect
    [HideInInspector]
    public List<GameObject> allEffects;
    //
    public AutoDestroyObject exWavePrefab_0;
    public AutoDestroyObject exWavePrefab_1;
    public AutoDestroyObject exWavePrefab_2;

    /// <summary>
    /// Trail prefab that AddTale places under the player. RemoveTale later moves it to FXParent.
    /// </summary>
    public GameObject trailTale;
    /// <summary>
    /// Parent for spawned wave effects and for trails released by RemoveTale.
    /// </summary>
    public Transform FXParent;
    #endregion

    #region background
    /// <summary>
    /// Background tiles in spawn order, stacked upward. RemoveBGItem drops the one at the front,
    /// which is the lowest tile.
    /// </summary>
    [HideInInspector]
    public List<BGObject> allBackgrounds;
    /// <summary>
    /// Index of the last background tile spawned. LoadBGItem turns it into the tile's height, and
    /// ClearBGDraw resets it to -1.
    /// </summary>
    [HideInInspector]
    public int loadedBGId = -1;
    public BGObject bgPrefab;
    public Transform BackgroundParent;
    [HideInInspector]
    public Sprite backgroundSprite;
    #endregion
    [HideInInspector]
    public const float playerCollider = 0.7f;

    /// <summary>
    /// Unit directions for the three road types, set in Awake: straight up, and up tilted 55
    /// degrees to the right or to the left. An UP_RIGHT road of length L moves about 0.82L in x and
    /// 0.57L in y.
    /// </summary>
    Vector3 dirBottomUp;
    Vector3 dirUpRight;
    Vector3 dirUpLeft;

    /// <summary>
    /// Road indices of star rows in chart order. After the first pass the last road's index is
    /// appended as well.
    /// </summary>
    [HideInInspector]
    public List<int> stars;
    /// <summary>
    /// Road indices of diamond rows, which are chart rows with Type1 7.
    /// </summary>
    [HideInInspector]
    public List<int> diamons;

    #region road_sprite
    /// <summary>
    /// Road sprites for the current style, loaded by name in ReadRoadSprite. In the code shown,
    /// only road_7 and road_8 are read, by LoadHoldRoadItem.
    /// </summary>
    [HideInInspector]
    public Sprite road_1;
    [HideInInspector]
    public Sprite road_2;
    [HideInInspector]
    public Sprite road_3;
    [HideInInspector]
    public Sprite road_4;
    [HideInInspector]
    public Sprite road_5;
    [HideInInspector]
    public Sprite road_6;
    [HideInInspector]
    public Sprite road_7;
    [HideInInspector]
    public Sprite road_8;

    /// <summary>
    /// Shadow sprites for the current style, also loaded by ReadRoadSprite.
    /// </summary>
    [HideInInspector]
    public Sprite shadow_1;
    [HideInInspector]
    public Sprite shadow_2;
    [HideInInspector]
    public Sprite shadow_3;
    //
    [HideInInspector]
    public Color roadDefaultColor;
    [HideInInspector]
    public Color roadShadowColor;
    [HideInInspector]
    public Color roadHoldColor;
    [HideInInspector]
    public Color backgroundColor;
    #endregion

    #region Envi
    /// <summary>
    /// Index of the last road around which decorations were handled. LoadEnviItem measures free
    /// height from the road after it, and ClearRoadDraw resets it to -1.
    /// </summary>
    [HideInInspector]
    public int loadedEnviId = -1;

    /// <summary>
    /// Parent transform for every decoration spawned here.
    /// </summary>
    public Transform EnviParent;
    //
    [HideInInspector]
    public List<SmallEnviItem> allSmallEnviItems;
    /// <summary>
    /// Pooled prefab for static small decorations. allSmallEnviItems holds the live ones, and
    /// ClearRoadDraw recycles them.
    /// </summary>
    public SmallEnviItem smallEnviPrefab;
    /// <summary>
    /// Sprites that LoadSmallEnviItem picks from at random. Each ReadRoadSprite call appends six
    /// more.
    /// </summary>
    [HideInInspector]
    public List<Sprite> smallEnviSprs;
    //
    [HideInInspector]
    public List<BigEnviItem> allBigEnviItems;
    /// <summary>
    /// Pooled prefab for big static decorations. allBigEnviItems holds the live ones.
    /// </summary>
    public BigEnviItem bigEnviPrefab;
    /// <summary>
    /// Sprites for LoadBigEnviItem. Each ReadRoadSprite call appends two more.
    /// </summary>
    [HideInInspector]
    public List<Sprite> bigEnviSprs;
    //
    public List<GameObject> allExceptionItems;
    public List<GameObject> superBigEnvi;
    //
    public List<LotusItem> lotusPrefabs;
    /// <summary>
    /// Lotus instances currently spawned from lotusPrefabs. ClearRoadDraw returns them to their own
    /// prefab pools.
    /// </summary>
    public List<LotusItem> allLotusItems;
    //
    public List<BigObjItem> bigObjPrefabs;
    /// <summary>
    /// Big animated instances spawned from bigObjPrefabs, recycled by ClearRoadDraw like the lotus
    /// items.
    /// </summary>
    public List<BigObjItem> allBigObjItems;
    #endregion

    /// <summary>
    /// Raised at the end of GenerateMapFromMidi and consumed by the next Update, which then
    /// preloads the map.
    /// </summary>
    bool isGenerateMapDone;

    /// <summary>
    /// When true, Update still computes StartNote from both loads but does not start generation.
    /// </summary>
    public bool IsTest;

    /// <summary>
    /// Runs before any spawn or load method. Pools and lists must exist before the loaders and
    /// generation write into them. The numbers passed to CreatePool are per-prefab pool sizes.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        // Pools are keyed by prefab. Each Spawn and Recycle call below passes the same prefab or
        // instance type that was registered here.
        ObjectPoolExtensions.CreatePool<MapObject>(itemPrefab, 10);
        ObjectPoolExtensions.CreatePool<AutoDestroyObject>(exWavePrefab_1, 4);
        ObjectPoolExtensions.CreatePool<AutoDestroyObject>(exWavePrefab_2, 4);
        ObjectPoolExtensions.CreatePool<BGObject>(bgPrefab, 10);
        ObjectPoolExtensions.CreatePool<HoldRoadItem>(holdItemPrefab, 50);
        ObjectPoolExtensions.CreatePool<SmallEnviItem>(smallEnviPrefab, 10);
        ObjectPoolExtensions.CreatePool<BigEnviItem>(bigEnviPrefab, 5);
        //
        for (int i = 0; i < lotusPrefabs.Count; i++)
        {
            // One pool per lotus prefab, so each variant can be spawned by its own prefab
            // reference.
            ObjectPoolExtensions.CreatePool<LotusItem>(lotusPrefabs[i], 10);
        }
        //
        for (int i = 0; i < bigObjPrefabs.Count; i++)
        {
            ObjectPoolExtensions.CreatePool<BigObjItem>(bigObjPrefabs[i], 10);
        }
        //
        allBackgrounds = new List<BGObject>();
        //
        dirBottomUp = Vector3.up;
        // Rotating up by -55 degrees about z tilts it toward +x, giving about (0.82, 0.57). The
        // +55 rotation gives the mirror image, about (-0.82, 0.57).
        dirUpRight = (Quaternion.Euler(0f, 0f, -55f) * Vector3.up).normalized;
        dirUpLeft = (Quaternion.Euler(0f, 0f, 55f) * Vector3.up).normalized;

        allItems = new List<MapObject>();
        allRoads = new List<RoadInfo>();
        //
        allSecondRoads = new List<List<RoadInfo>>();
        //
        allHoldRoadItems = new List<HoldRoadItem>();
        //
        stars = new List<int>();
        diamons = new List<int>();
        holdRoadStartIds = new List<int>();
        //
        allSmallEnviItems = new List<SmallEnviItem>();
        smallEnviSprs = new List<Sprite>();
        //
        allBigEnviItems = new List<BigEnviItem>();
        bigEnviSprs = new List<Sprite>();
        //
        allExceptionItems = new List<GameObject>();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Generation ends inside a coroutine, so preloading is handed over here on a later frame.
        // The flag is cleared first so preloading runs once per generation.
        if (isGenerateMapDone)
        {
            isGenerateMapDone = false;
            // PreLoadItem clears any spawned roads and decorations, then spawns the first
            // GSetting.NumberPreloadRoad roads, so allRoads must already be filled.
            PreLoadItem(GSetting.NumberPreloadRoad);
            PreLoadBG(GSetting.NumberPreloadBG);
            // Tells GameController that the map data exists and its first part is in the scene.
            GameController.Instance.isLoadMapDone = true;
        }
        //
        if (isLoadMidiDone && isLoadCSVDone)
        {
            // Both loads must finish, in either order, before StartNote can be computed from their
            // counts. The flags are cleared so a later pair of loads triggers a new start.
            isLoadMidiDone = false;
            isLoadCSVDone = false;
            // The chart has fewer rows than the filtered MIDI has notes, so the first StartNote
            // notes get no chart row; road index r maps to MIDI note StartNote + r and chart row
            // r. If the chart has more rows than notes it starts at 0 and the extra rows are
            // left unused.
            GSetting.StartNote = Mathf.Max(0, midiNotes.Count - allCSVItems.Count);
            Debug.Log("Start Note: " + GSetting.StartNote.ToString());
            //
            if (!IsTest)
            {
                // Generation starts only here, after StartNote is set. GenerateMapFromMidi relies
                // on that value for every index it computes.
                StartCoroutine(GenerateMapFromMidi());
            }
        }
    }

    /// <summary>
    /// Builds allRoads and allSecondRoads in four passes. The first reads the chart into traps, the
    /// second sets each road's direction and coordinates, the third turns straight TAPs into HOLEs,
    /// and the fourth mirrors teleport-section second lanes. Road r always comes from MIDI note
    /// StartNote + r. midiNotes must not be empty. The lists written here are created only in
    /// Awake, so a second run appends a second map after the first.
    /// </summary>
    IEnumerator GenerateMapFromMidi()
    {
        // Waits one frame before the heavy work. The rest runs with no further yields, so the
        // whole map is built within a single frame.
        yield return true;
        Debug.Log("Generate Map");

        // Times at one third, two thirds and the end of the last note.
        float[] starTimer = new float[3];
        starTimer[2] = midiNotes[midiNotes.Count - 1].time;
        starTimer[1] = midiNotes[midiNotes.Count - 1].time / 3f * 2f;
        starTimer[0] = midiNotes[midiNotes.Count - 1].time / 3f;

        // Resets the spawn cursor so LoadRoadItem starts again from road 0.
        loadedRoadId = -1;

        // lastAction carries the previous road's direction from one iteration to the next in the
        // second pass.
        GEnum.RoadType lastAction = GEnum.RoadType.BOTTOM_UP;
        GEnum.RoadType action = GEnum.RoadType.BOTTOM_UP;

        // lastTrap carries the previous road's trap through the first pass, and trap holds the
        // current one. Because trap is declared outside the loop, it is not reset between rows.
        GEnum.TrapType lastTrap = GEnum.TrapType.NONE;
        GEnum.TrapType trap = GEnum.TrapType.NONE;

        // End point of the previous road, which is also the start of the current one. The map
        // starts at the origin.
        Vector3 lastPosition = Vector3.zero;

        // Candidate end points of the current road: straight up, up-right and up-left.
        Vector3 nextPosition_1 = Vector3.zero;
        Vector3 nextPosition_2 = Vector3.zero;
        Vector3 nextPosition_3 = Vector3.zero;

        // Midpoints of the same three candidates. One of them becomes RoadCenter.
        Vector3 nextCenter_1 = Vector3.zero;
        Vector3 nextCenter_2 = Vector3.zero;
        Vector3 nextCenter_3 = Vector3.zero;

        //
        bool isTeleportTwoLine = false;
        // State of the open teleport-two-line section: whether one is open, how many of its roads
        // have been seen, and how many rows lie between its markers.
        int countTeleportTwoLine = 0;
        int maxTeleportTwoLine = 0;

        //
        bool isTwoLine = false;
        // State of the open plain two-line section. At the section's first road the second pass
        // also stores here the turn offsets and the length difference used to lay the section out.
        int countTwoLine = 0;
        int maxTwoLine = 0;
        int firstTurnTwoLine = 0;
        int lastTurnTwoLine = 0;
        float deltaLongTwoLine = 0f;

        // True while inside a run of HOLD rows, so only the first row of each run is recorded in
        // holdRoadStartIds.
        bool isHold = false;

        // First pass: one RoadInfo per note from StartNote onward. Its length comes from the time
        // gap and its traps from the matching chart row.
        for (int i = GSetting.StartNote; i < midiNotes.Count; i++)
        {
            RoadInfo road = new RoadInfo();
            road.Time = midiNotes[i].time;
            road.IsMainRoad = true;
            road.Id = allRoads.Count;
            float distance = 0f;
            //
            if (i == GSetting.StartNote)
            {
                // The first road spans from time zero to its note. Example: notes at 1.0 s and 1.5
                // s with MapScaleRate 10 give lengths 10 and 5.
                distance = midiNotes[i].time * GSetting.MapScaleRate;
            }
            else
            {
                distance = (midiNotes[i].time - midiNotes[i - 1].time) * GSetting.MapScaleRate;
            }

            road.RoadLength = distance;

            // Each road records the previous road's trap. Later passes use this pair, together
            // with the directions, to decide turns and holes.
            road.LastTrap = lastTrap;

            // Chart row r = i - StartNote. With StartNote as computed in Update, r stays below
            // allCSVItems.Count.
            if (i - GSetting.StartNote < allCSVItems.Count)
            {
                //Xac dinh teleport two line
                if (isTeleportTwoLine)
                {
                    // Runs before this row's Type1 is read. So the row that opens a section gets
                    // no second-lane entry, while the closing row does get one, and that closing
                    // entry is retagged TELEPORT_TWO_LINE_END below.
                    countTeleportTwoLine++;
                    road.NumberInTwoLine = countTeleportTwoLine;
                    road.MaxNumberInTwoLine = maxTeleportTwoLine;
                    //
                    RoadInfo nextRoad = new RoadInfo();
                    // The second-lane copy shares Id, Time and RoadLength with the main road. Its
                    // own trap comes from Type2, where 0 is none, 1 is tap and 2 is hold.
                    nextRoad.Id = road.Id;
                    nextRoad.Time = road.Time;
                    nextRoad.RoadLength = road.RoadLength;
                    //
                    if (teleportTwoLine.Count == 0)
                    {
                        // The first entry of a section gets the section start as its LastTrap.
                        // Later passes read entry 0's LastTrap to tell teleport sections from
                        // plain ones.
                        nextRoad.LastTrap = GEnum.TrapType.TELEPORT_TWO_LINE_START;
                    }
                    else
                    {
                        nextRoad.LastTrap = teleportTwoLine[teleportTwoLine.Count - 1].CurrTrap;
                    }
                    //
                    if (allCSVItems[i - GSetting.StartNote].Type2 == 0)
                    {
                        nextRoad.CurrTrap = GEnum.TrapType.NONE;
                    }
                    else if (allCSVItems[i - GSetting.StartNote].Type2 == 1)
                    {
                        nextRoad.CurrTrap = GEnum.TrapType.TAP;
                    }
                    else if (allCSVItems[i - GSetting.StartNote].Type2 == 2)
                    {
                        nextRoad.CurrTrap = GEnum.TrapType.HOLD;
                    }
                    //
                    teleportTwoLine.Add(nextRoad);
                }
                //
                if (isTwoLine)
                {
                    // Same bookkeeping for plain two-line sections. Here entry 0 gets
                    // TWO_LINE_START as its LastTrap, which marks the section as plain.
                    countTwoLine++;
                    // Every main road inside a plain two-line section is tagged, including the
                    // road carrying the closing marker.
                    road.TwoLineTrap = GEnum.TrapType.TWO_LINE_START;
                    road.NumberInTwoLine = countTwoLine;
                    //
                    RoadInfo nextRoad = new RoadInfo();
                    nextRoad.Id = road.Id;
                    nextRoad.Time = road.Time;
                    nextRoad.RoadLength = road.RoadLength;
                    //
                    if (twoLine.Count == 0)
                    {
                        nextRoad.LastTrap = GEnum.TrapType.TWO_LINE_START;
                    }
                    else
                    {
                        nextRoad.LastTrap = twoLine[twoLine.Count - 1].CurrTrap;
                    }
                    //
                    if (allCSVItems[i - GSetting.StartNote].Type2 == 0)
                    {
                        nextRoad.CurrTrap = GEnum.TrapType.NONE;
                    }
                    else if (allCSVItems[i - GSetting.StartNote].Type2 == 1)
                    {
                        nextRoad.CurrTrap = GEnum.TrapType.TAP;
                    }
                    else if (allCSVItems[i - GSetting.StartNote].Type2 == 2)
                    {
                        nextRoad.CurrTrap = GEnum.TrapType.HOLD;
                    }
                    //
                    twoLine.Add(nextRoad);
                }

                // Type1 codes: 0 none, 1 tap, 2 hold, 3 teleport, 4 teleport-two-line marker, 5
                // two-line marker, 6 star, 7 diamond. Any other value leaves trap as it was for
                // the previous row.
                if (allCSVItems[i - GSetting.StartNote].Type1 == 0)
                {
                    trap = GEnum.TrapType.NONE;
                }
                else if (allCSVItems[i - GSetting.StartNote].Type1 == 1)
                {
                    trap = GEnum.TrapType.TAP;
                }
                else if (allCSVItems[i - GSetting.StartNote].Type1 == 2)
                {
                    trap = GEnum.TrapType.HOLD;
                    // Records only the first row of a hold run. Example: rows 5, 6 and 7 are HOLD
                    // and row 8 is TAP, so only 5 is added.
                    if (!isHold)
                    {
                        isHold = true;
                        holdRoadStartIds.Add(i - GSetting.StartNote);
                    }
                }
                else if (allCSVItems[i - GSetting.StartNote].Type1 == 3)
                {
                    trap = GEnum.TrapType.TELEPORT;
                }
                //
                else if (allCSVItems[i - GSetting.StartNote].Type1 == 4)
                {
                    // Type1 4 toggles: the first occurrence opens a teleport-two-line section and
                    // the next one closes it.
                    if (!isTeleportTwoLine)
                    {
                        //Count
                        int countRoad = 0;
                        // Counts the rows strictly between this marker and the next Type1 4 row.
                        // Example: markers at rows 10 and 13 give 2. If no closing row exists, it
                        // counts to the end of the chart.
                        for (int j = i - GSetting.StartNote + 1; j < allCSVItems.Count; j++)
                        {
                            if (allCSVItems[j].Type1 == 4)
                            {
                                break;
                            }
                            countRoad++;
                        }

                        trap = GEnum.TrapType.TELEPORT_TWO_LINE_START;
                        teleportTwoLine = new List<RoadInfo>();
                        //
                        maxTeleportTwoLine = countRoad;
                        road.MaxNumberInTwoLine = countRoad;
                        isTeleportTwoLine = true;
                    }
                    else
                    {
                        trap = GEnum.TrapType.TELEPORT_TWO_LINE_END;
                        isTeleportTwoLine = false;
                        // Retags the closing row's entry so the section end can be found. The
                        // finished list becomes one entry of allSecondRoads.
                        teleportTwoLine[teleportTwoLine.Count - 1].CurrTrap = GEnum.TrapType.TELEPORT_TWO_LINE_END;
                        allSecondRoads.Add(teleportTwoLine);
                    }
                }
                else if (allCSVItems[i - GSetting.StartNote].Type1 == 5)
                {
                    // Type1 5 toggles a plain two-line section the same way. A section that is
                    // never closed is never added to allSecondRoads.
                    if (isTwoLine)
                    {
                        trap = GEnum.TrapType.TWO_LINE_END;
                        isTwoLine = false;
                        twoLine[twoLine.Count - 1].CurrTrap = GEnum.TrapType.TWO_LINE_END;
                        allSecondRoads.Add(twoLine);
                    }
                    else
                    {
                        trap = GEnum.TrapType.TWO_LINE_START;
                        isTwoLine = true;
                        twoLine = new List<RoadInfo>();
                    }
                }
                else if (allCSVItems[i - GSetting.StartNote].Type1 == 6)
                {
                    //Star
                    if (stars.Count != 2)
                    {
                        // Star rows become taps, except a star found when two are already
                        // recorded, which gets no trap. Every star row is still recorded in stars.
                        trap = GEnum.TrapType.TAP;
                    }
                    else
                    {
                        trap = GEnum.TrapType.NONE;
                    }
                    //
                    stars.Add(i - GSetting.StartNote);
                }
                else if (allCSVItems[i - GSetting.StartNote].Type1 == 7)
                {
                    //Diamon
                    trap = GEnum.TrapType.TAP;
                    // Diamond rows are taps, and their road index is recorded.
                    diamons.Add(i - GSetting.StartNote);
                }
                //LongPress
                if (isHold)
                {
                    // Ends the hold run as soon as a row is not HOLD, so the next HOLD row starts
                    // a new run and is recorded again.
                    if (allCSVItems[i - GSetting.StartNote].Type1 != 2)
                    {
                        isHold = false;
                    }
                }
            }
            else
            {
                trap = GEnum.TrapType.TAP;
            }
            road.CurrTrap = trap;
            lastTrap = trap;
            //
            allRoads.Add(road);
        }
        // Appends the final road index, so stars always ends with the last road.
        stars.Add(allRoads.Count - 1);

        //Cap nhat vi tri o va huong di chuyen o tu 2 toi max
        for (int i = GSetting.StartNote; i < midiNotes.Count; i++)
        {
            // Second pass. For each road it computes three candidate ends from lastPosition, picks
            // a direction, and stores LastObjectPos, LastAction, CurrAction, LastRoadPos and
            // RoadCenter. isLastRoad guards every read or write of road r + 1.
            bool isLastRoad = true;
            if (i - GSetting.StartNote + 1 < allRoads.Count)
            {
                isLastRoad = false;
            }
            //
            bool isTwoLine_1 = false;
            // Finds this road's second-lane entry by linear search: the section index and the
            // position inside it. A road matches only the first section holding its Id.
            int twoLineId = -1;
            int twoLineSubId = -1;
            for (int j = 0; j < allSecondRoads.Count; j++)
            {
                for (int k = 0; k < allSecondRoads[j].Count; k++)
                {
                    if (allSecondRoads[j][k].Id == i - GSetting.StartNote)
                    {
                        twoLineId = j;
                        twoLineSubId = k;
                        isTwoLine_1 = true;
                        break;
                    }
                }
                if (isTwoLine_1)
                {
                    break;
                }
            }
            //
            if (i == GSetting.StartNote)
            {
                // Road 0 starts at the origin. Every other road starts where the previous road's
                // chosen end was.
                allRoads[i - GSetting.StartNote].LastObjectPos = Vector3.zero;
            }
            else
            {
                allRoads[i - GSetting.StartNote].LastObjectPos = lastPosition;
            }
            allRoads[i - GSetting.StartNote].LastAction = lastAction;
            //
            nextPosition_1 = dirBottomUp * allRoads[i - GSetting.StartNote].RoadLength + lastPosition;
            nextPosition_2 = dirUpRight * allRoads[i - GSetting.StartNote].RoadLength + lastPosition;
            nextPosition_3 = dirUpLeft * allRoads[i - GSetting.StartNote].RoadLength + lastPosition;
            //
            nextCenter_1 = dirBottomUp * (allRoads[i - GSetting.StartNote].RoadLength / 2f) + lastPosition;
            nextCenter_2 = dirUpRight * (allRoads[i - GSetting.StartNote].RoadLength / 2f) + lastPosition;
            nextCenter_3 = dirUpLeft * (allRoads[i - GSetting.StartNote].RoadLength / 2f) + lastPosition;

            //One line and two line
            //
            if (isTwoLine_1)
            {
                // Roads with a second-lane entry. When isContinue is set here, the regular
                // direction choice further down is skipped.
                bool isContinue = false;
                // Lookahead inside teleport sections. When one lane's next road is NONE right
                // after a trap and the other lane's next road is not, the length of the NONE run
                // is counted across both lanes.
                if (twoLineSubId + 1 < allSecondRoads[twoLineId].Count)
                {
                    // Entry 0's LastTrap TELEPORT_TWO_LINE_START marks a teleport section. The
                    // first half holds when the main lane's next road is NONE after a trap while
                    // the second lane's next entry is not NONE. The second half is the same with
                    // the lanes swapped.
                    if ((allRoads[i - GSetting.StartNote + 1].CurrTrap == GEnum.TrapType.NONE && allSecondRoads[twoLineId][0].LastTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START
                         && allRoads[i - GSetting.StartNote + 1].LastTrap != GEnum.TrapType.NONE && allSecondRoads[twoLineId][twoLineSubId + 1].CurrTrap != GEnum.TrapType.NONE)
                       ||
                       (allSecondRoads[twoLineId][twoLineSubId + 1].CurrTrap == GEnum.TrapType.NONE && allSecondRoads[twoLineId][0].LastTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START
                         && allSecondRoads[twoLineId][twoLineSubId + 1].LastTrap != GEnum.TrapType.NONE && allRoads[i - GSetting.StartNote + 1].CurrTrap != GEnum.TrapType.NONE))
                    {
                        //Tính tổng số noneCount
                        int noneCount = 0;
                        
                        // Counts NONE roads in the main lane from r + 1. It then keeps counting
                        // NONE entries in the second lane from the position just past that run, so
                        // the total can span both lanes.
                        if (allRoads[i - GSetting.StartNote + 1].CurrTrap == GEnum.TrapType.NONE)
                        {
                            for (int k = i - GSetting.StartNote + 1; k < allRoads.Count; k++)
                            {
                                if (allRoads[k].CurrTrap == GEnum.TrapType.NONE)
                                {
                                    noneCount++;
                                }
                                else
                                {
                                    break;
                                }
                            }

                            // The second-lane count starts at twoLineSubId + noneCount + 1, which
                            // is the second-lane position matching the end of the main-lane run.
                            if (twoLineSubId + noneCount + 1 < allSecondRoads[twoLineId].Count)
                            {
                                for (int k = twoLineSubId + noneCount + 1; k < allSecondRoads[twoLineId].Count; k++)
                                {
                                    if (allSecondRoads[twoLineId][k].CurrTrap == GEnum.TrapType.NONE)
                                    {
                                        noneCount++;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }

                            Debug.Log((i - GSetting.StartNote) + " noneCount = " + noneCount);
                        }
                        else if (allSecondRoads[twoLineId][twoLineSubId + 1].CurrTrap == GEnum.TrapType.NONE)
                        {
                            // Mirror case: count NONE entries in the second lane first, then
                            // continue in the main lane.
                            for (int k = twoLineSubId + 1; k < allSecondRoads[twoLineId].Count; k++)
                            {
                                if (allSecondRoads[twoLineId][k].CurrTrap == GEnum.TrapType.NONE)
                                {
                                    noneCount++;
                                }
                                else
                                {
                                    break;
                                }
                            }

                            if (i - GSetting.StartNote + noneCount + 1 < allRoads.Count)
                            {
                                for (int k = i - GSetting.StartNote + noneCount + 1; k < allRoads.Count; k++)
                                {
                                    if (allRoads[k].CurrTrap == GEnum.TrapType.NONE)
                                    {
                                        noneCount++;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }

                            Debug.Log((i - GSetting.StartNote) + " noneCount = " + noneCount);
                        }
                        //
                        if ((noneCount > 1 && allRoads[i - GSetting.StartNote].CurrTrap != GEnum.TrapType.NONE)
                           ||
                           (noneCount > 1 && allSecondRoads[twoLineId][twoLineSubId].CurrTrap != GEnum.TrapType.NONE))
                        {
                            // A NONE run longer than one, following a trap on this road in either
                            // lane, keeps this road straight.
                            Debug.Log((i - GSetting.StartNote) + " noneCount = " + noneCount);
                            //
                            isContinue = true;
                            lastPosition = nextPosition_1;
                            action = GEnum.RoadType.BOTTOM_UP;
                        }
                        else if(noneCount == 1)
                        {
                            // With a single NONE, tests turning now and continuing the same
                            // diagonal for road r + 1. If either diagonal would end within
                            // StraightLineHeight of the centre or beyond GenerateMaxX, this road
                            // goes straight instead.
                            Vector3 middlePos_1 = nextPosition_2 + (ConvertDistanceToVector(allRoads[i - GSetting.StartNote + 1].RoadLength, GEnum.RoadType.UP_RIGHT));
                            Vector3 middlePos_2 = nextPosition_3 + (ConvertDistanceToVector(allRoads[i - GSetting.StartNote + 1].RoadLength, GEnum.RoadType.UP_LEFT));
                            //
                            if (Mathf.Abs(middlePos_1.x) < GSetting.StraightLineHeight
                                || Mathf.Abs(middlePos_2.x) < GSetting.StraightLineHeight
                                || Mathf.Abs(middlePos_1.x) > GSetting.GenerateMaxX
                                || Mathf.Abs(middlePos_2.x) > GSetting.GenerateMaxX)
                            {
                                isContinue = true;
                                lastPosition = nextPosition_1;
                                action = GEnum.RoadType.BOTTOM_UP;
                            }
                        }
                    }
                    else if ((allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.NONE && allSecondRoads[twoLineId][0].LastTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START)
                          || (allSecondRoads[twoLineId][twoLineSubId].CurrTrap == GEnum.TrapType.NONE && allSecondRoads[twoLineId][0].LastTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START))
                    {
                        // A NONE road in either lane of a teleport section keeps the previous
                        // direction and end choice.
                        isContinue = true;
                        action = lastAction;
                        if (action == GEnum.RoadType.BOTTOM_UP)
                        {
                            lastPosition = nextPosition_1;
                        }
                        else if (action == GEnum.RoadType.UP_RIGHT)
                        {
                            lastPosition = nextPosition_2;
                        }
                        else if (action == GEnum.RoadType.UP_LEFT)
                        {
                            lastPosition = nextPosition_3;
                        }
                    }
                }
                else if ((allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.NONE && allSecondRoads[twoLineId][0].LastTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START)
                      || (allSecondRoads[twoLineId][twoLineSubId].CurrTrap == GEnum.TrapType.NONE && allSecondRoads[twoLineId][0].LastTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START))
                {
                    // Same rule for the last entry of a section, which has no next entry to look
                    // ahead to.
                    isContinue = true;
                    action = lastAction;
                    if (action == GEnum.RoadType.BOTTOM_UP)
                    {
                        lastPosition = nextPosition_1;
                    }
                    else if (action == GEnum.RoadType.UP_RIGHT)
                    {
                        lastPosition = nextPosition_2;
                    }
                    else if (action == GEnum.RoadType.UP_LEFT)
                    {
                        lastPosition = nextPosition_3;
                    }
                }
                //
                if (!isContinue)
                {
                    // Regular choice when no rule above fixed the direction. NONE keeps the
                    // previous direction. TAP and TELEPORT_TWO_LINE_END choose a new direction
                    // using the bounds checks below. Other traps leave action and lastPosition
                    // from the previous road.
                    if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.NONE)
                    {
                        action = lastAction;
                        if (action == GEnum.RoadType.BOTTOM_UP)
                        {
                            lastPosition = nextPosition_1;
                        }
                        else if (action == GEnum.RoadType.UP_RIGHT)
                        {
                            lastPosition = nextPosition_2;
                        }
                        else if (action == GEnum.RoadType.UP_LEFT)
                        {
                            lastPosition = nextPosition_3;
                        }
                    }
                    //
                    else if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.TAP
                                || allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END)
                    {
                        // From a straight road: if both diagonals leave ±GenerateMaxX, go
                        // straight. If one side leaves, only the other diagonal is allowed, and
                        // not when its end lies near or exactly at x 0. Otherwise the roll gives
                        // 40% up-right (0–39), 40% up-left (40–79) and 20% straight.
                        if (lastAction == GEnum.RoadType.BOTTOM_UP)
                        {
                            if (nextPosition_2.x > GSetting.GenerateMaxX && nextPosition_3.x < -GSetting.GenerateMaxX)
                            {
                                lastPosition = nextPosition_1;
                                action = GEnum.RoadType.BOTTOM_UP;
                            }
                            else if (nextPosition_2.x > GSetting.GenerateMaxX)
                            {
                                // Mathf.Abs(x * 2) < StraightLineHeight * 2 is the same test as
                                // |x| < StraightLineHeight. It refuses a diagonal that would end
                                // close to the centre line.
                                if (Mathf.Abs(nextPosition_3.x * 2f) < GSetting.StraightLineHeight * 2f && nextPosition_3.x != 0f)
                                {
                                    lastPosition = nextPosition_1;
                                    action = GEnum.RoadType.BOTTOM_UP;
                                }
                                else if (nextPosition_3.x == 0f)
                                {
                                    lastPosition = nextPosition_1;
                                    action = GEnum.RoadType.BOTTOM_UP;
                                }
                                else
                                {
                                    bool isLeft = RandomByPercent(50);
                                    if (isLeft)
                                    {
                                        lastPosition = nextPosition_3;
                                        action = GEnum.RoadType.UP_LEFT;
                                    }
                                    else
                                    {
                                        lastPosition = nextPosition_1;
                                        action = GEnum.RoadType.BOTTOM_UP;
                                    }
                                }
                            }
                            else if (nextPosition_3.x < -GSetting.GenerateMaxX)
                            {
                                if (Mathf.Abs(nextPosition_2.x * 2f) < GSetting.StraightLineHeight * 2f && nextPosition_2.x != 0f)
                                {
                                    lastPosition = nextPosition_1;
                                    action = GEnum.RoadType.BOTTOM_UP;
                                }
                                else if (nextPosition_2.x == 0f)
                                {
                                    lastPosition = nextPosition_1;
                                    action = GEnum.RoadType.BOTTOM_UP;
                                }
                                else
                                {
                                    bool isRight = RandomByPercent(50);
                                    if (isRight)
                                    {
                                        lastPosition = nextPosition_2;
                                        action = GEnum.RoadType.UP_RIGHT;
                                    }
                                    else
                                    {
                                        lastPosition = nextPosition_1;
                                        action = GEnum.RoadType.BOTTOM_UP;
                                    }
                                }
                            }
                            else if (nextPosition_2.x == 0f)
                            {
                                lastPosition = nextPosition_1;
                                action = GEnum.RoadType.BOTTOM_UP;
                            }
                            else if (nextPosition_3.x == 0f)
                            {
                                lastPosition = nextPosition_1;
                                action = GEnum.RoadType.BOTTOM_UP;
                            }
                            else if (Mathf.Abs(nextPosition_2.x * 2f) < GSetting.StraightLineHeight * 2f && nextPosition_2.x != 0f)
                            {
                                // The up-right end would land near the centre, so the road takes
                                // up-left or straight, 50/50.
                                bool isLeft = RandomByPercent(50);
                                if (isLeft)
                                {
                                    lastPosition = nextPosition_3;
                                    action = GEnum.RoadType.UP_LEFT;
                                }
                                else
                                {
                                    lastPosition = nextPosition_1;
                                    action = GEnum.RoadType.BOTTOM_UP;
                                }
                            }
                            else if (Mathf.Abs(nextPosition_3.x * 2f) < GSetting.StraightLineHeight * 2f && nextPosition_3.x != 0f)
                            {
                                bool isRight = RandomByPercent(50);
                                if (isRight)
                                {
                                    lastPosition = nextPosition_2;
                                    action = GEnum.RoadType.UP_RIGHT;
                                }
                                else
                                {
                                    lastPosition = nextPosition_1;
                                    action = GEnum.RoadType.BOTTOM_UP;
                                }
                            }
                            else
                            {
                                int rd = UnityEngine.Random.RandomRange(0, 100);
                                if (rd < 40)
                                {
                                    lastPosition = nextPosition_2;
                                    action = GEnum.RoadType.UP_RIGHT;
                                }
                                else if (rd >= 40 && rd < 80)
                                {
                                    lastPosition = nextPosition_3;
                                    action = GEnum.RoadType.UP_LEFT;
                                }
                                else
                                {
                                    lastPosition = nextPosition_1;
                                    action = GEnum.RoadType.BOTTOM_UP;
                                }
                            }
                        }
                        //
                        else if (lastAction == GEnum.RoadType.UP_RIGHT || lastAction == GEnum.RoadType.UP_LEFT)
                        {
                            // From a diagonal road the same checks apply. The difference: when one
                            // side is out of bounds, the opposite diagonal is taken 70% of the
                            // time instead of 50%.
                            if (nextPosition_2.x > GSetting.GenerateMaxX && nextPosition_3.x < -GSetting.GenerateMaxX)
                            {
                                lastPosition = nextPosition_1;
                                action = GEnum.RoadType.BOTTOM_UP;
                            }
                            else if (nextPosition_2.x > GSetting.GenerateMaxX)
                            {
                                if (Mathf.Abs(nextPosition_3.x * 2f) < GSetting.StraightLineHeight * 2f && nextPosition_3.x != 0f)
                                {
                                    lastPosition = nextPosition_1;
                                    action = GEnum.RoadType.BOTTOM_UP;
                                }
                                else if (nextPosition_3.x == 0f)
                                {
                                    lastPosition = nextPosition_1;
                                    action = GEnum.RoadType.BOTTOM_UP;
                                }
                                else
                                {
                                    bool isLeft = RandomByPercent(70);
                                    if (isLeft)
                                    {
                                        lastPosition = nextPosition_3;
                                        action = GEnum.RoadType.UP_LEFT;
                                    }
                                    else
                                    {
                                        lastPosition = nextPosition_1;
                                        action = GEnum.RoadType.BOTTOM_UP;
                                    }
                                }
                            }
                            else if (nextPosition_3.x < -GSetting.GenerateMaxX)
                            {
                                if (Mathf.Abs(nextPosition_2.x * 2f) < GSetting.StraightLineHeight * 2f && nextPosition_2.x != 0f)
                                {
                                    lastPosition = nextPosition_1;
                                    action = GEnum.RoadType.BOTTOM_UP;
                                }
                                else if (nextPosition_2.x == 0f)
                                {
                                    lastPosition = nextPosition_1;
                                    action = GEnum.RoadType.BOTTOM_UP;
                                }
                                else
                                {
                                    bool isRight = RandomByPercent(70);
                                    if (isRight)
                                    {
                                        lastPosition = nextPosition_2;
                                        action = GEnum.RoadType.UP_RIGHT;
                                    }
                                    else
                                    {
                                        lastPosition = nextPosition_1;
                                        action = GEnum.RoadType.BOTTOM_UP;
                                    }
                                }
                            }
                            else if (nextPosition_2.x == 0f)
                            {
                                lastPosition = nextPosition_1;
                                action = GEnum.RoadType.BOTTOM_UP;
                            }
                            else if (nextPosition_3.x == 0f)
                            {
                                lastPosition = nextPosition_1;
                                action = GEnum.RoadType.BOTTOM_UP;
                            }
                            else if (Mathf.Abs(nextPosition_2.x * 2f) < GSetting.StraightLineHeight * 2f && nextPosition_2.x != 0f)
                            {
                                bool isLeft = RandomByPercent(50);
                                if (isLeft)
                                {
                                    lastPosition = nextPosition_3;
                                    action = GEnum.RoadType.UP_LEFT;
                                }
                                else
                                {
                                    lastPosition = nextPosition_1;
                                    action = GEnum.RoadType.BOTTOM_UP;
                                }
                            }
                            else if (Mathf.Abs(nextPosition_3.x * 2f) < GSetting.StraightLineHeight * 2f && nextPosition_3.x != 0f)
                            {
                                bool isRight = RandomByPercent(50);
                                if (isRight)
                                {
                                    lastPosition = nextPosition_2;
                                    action = GEnum.RoadType.UP_RIGHT;
                                }
                                else
                                {
                                    lastPosition = nextPosition_1;
                                    action = GEnum.RoadType.BOTTOM_UP;
                                }
                            }
                            else
                            {
                                int rd = UnityEngine.Random.RandomRange(0, 100);
                                if (rd < 40)
                                {
                                    lastPosition = nextPosition_2;
                                    action = GEnum.RoadType.UP_RIGHT;
                                }
                                else if (rd >= 40 && rd < 80)
                                {
                                    lastPosition = nextPosition_3;
                                    action = GEnum.RoadType.UP_LEFT;
                                }
                                else
                                {
                                    lastPosition = nextPosition_1;
                                    action = GEnum.RoadType.BOTTOM_UP;
                                }
                            }
                            //
                            if (lastAction == action && allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.TAP)
                            {
                                // A TAP that keeps its previous direction becomes a HOLE. The next
                                // road is told its predecessor is a HOLE, because later rules read
                                // LastTrap.
                                allRoads[i - GSetting.StartNote].CurrTrap = GEnum.TrapType.HOLE;
                                //
                                if (!isLastRoad)
                                {
                                    allRoads[i - GSetting.StartNote + 1].LastTrap = GEnum.TrapType.HOLE;
                                }
                            }
                        }
                        else
                        {
                            Debug.Log("Con xot ko?");
                        }
                        //
                        if (action != GEnum.RoadType.BOTTOM_UP && action == allRoads[i - GSetting.StartNote].LastAction && Mathf.Abs(lastPosition.x) < GSetting.HoleLength)
                        {
                            // Undoes repeating a diagonal whose end x lies within HoleLength of
                            // the centre. The road goes straight instead.
                            lastPosition = nextPosition_1;
                            action = GEnum.RoadType.BOTTOM_UP;
                        }
                    }
                }
                //
                if (allRoads[i - GSetting.StartNote].LastTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START)
                {
                    // First road inside a teleport section: its start jumps to a new place.
                    // teleportPos begins as the road's current start.
                    Vector3 teleportPos = allRoads[i - GSetting.StartNote].LastObjectPos;
                    // A TAP road, or one whose diagonal would leave the bounds, is placed at a
                    // random x between -2 and -GenerateMaxX. Otherwise it is placed at x 0.
                    bool isSideTeleport = allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.TAP
                        || nextPosition_2.x > GSetting.GenerateMaxX
                        || nextPosition_3.x < -GSetting.GenerateMaxX;
                    if (isSideTeleport)
                    {
                        teleportPos.x = UnityEngine.Random.RandomRange(-2f, -GSetting.GenerateMaxX);
                    }
                    else
                    {
                        teleportPos.x = 0f;
                    }
                    // Raises the start by TeleportYDistance. Each candidate is then shifted by
                    // (teleportPos − old start), which keeps its offset, so the three choices stay
                    // valid from the new start.
                    teleportPos.y += GSetting.TeleportYDistance;
                    //
                    nextPosition_1 = nextPosition_1 - allRoads[i - GSetting.StartNote].LastObjectPos + teleportPos;
                    nextPosition_2 = nextPosition_2 - allRoads[i - GSetting.StartNote].LastObjectPos + teleportPos;
                    nextPosition_3 = nextPosition_3 - allRoads[i - GSetting.StartNote].LastObjectPos + teleportPos;

                    nextCenter_1 = nextCenter_1 - allRoads[i - GSetting.StartNote].LastObjectPos + teleportPos;
                    nextCenter_2 = nextCenter_2 - allRoads[i - GSetting.StartNote].LastObjectPos + teleportPos;
                    nextCenter_3 = nextCenter_3 - allRoads[i - GSetting.StartNote].LastObjectPos + teleportPos;
                    //
                    allRoads[i - GSetting.StartNote].LastObjectPos = teleportPos;
                    //
                    if (isSideTeleport)
                    {
                        // After a side teleport the road goes straight. After a centre teleport it
                        // goes up-left.
                        lastPosition = nextPosition_1;
                        action = GEnum.RoadType.BOTTOM_UP;
                    }
                    else
                    {
                        lastPosition = nextPosition_3;
                        action = GEnum.RoadType.UP_LEFT;
                    }
                    //
                    if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.HOLE)
                    {
                        // A HOLE chosen earlier for this road turns back into a TAP after the
                        // teleport.
                        allRoads[i - GSetting.StartNote].CurrTrap = GEnum.TrapType.TAP;
                    }
                }
                else if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END)
                {
                    // The closing road of a teleport section, and the first road after a plain
                    // two-line start, go straight.
                    lastPosition = nextPosition_1;
                    action = GEnum.RoadType.BOTTOM_UP;
                }
                else if (allRoads[i - GSetting.StartNote].LastTrap == GEnum.TrapType.TWO_LINE_START)
                {
                    lastPosition = nextPosition_1;
                    action = GEnum.RoadType.BOTTOM_UP;
                }

                //Two line: second road beside the main road
                if (allSecondRoads[twoLineId][0].LastTrap == GEnum.TrapType.TWO_LINE_START)
                {
                    // Plain two-line layout. While the main lane runs straight, the second lane
                    // leaves on a diagonal until the first TAP. Both then run straight. From the
                    // last TAP on, the main lane takes the diagonal the second lane started with.
                    List<RoadInfo> secondLine = allSecondRoads[twoLineId];
                    // At the first entry, firstTurnTwoLine is set to the offset of the section's
                    // first TAP road and lastTurnTwoLine to the offset of its last, each with the
                    // summed length from that section edge to it. allRoads is indexed by Id here.
                    // Example: Ids 20–25 of length 2 with TAPs at 22 and 24 give offsets 2 and 4,
                    // lengths 6 and 4.
                    if (twoLineSubId == 0)
                    {
                        int firstId = secondLine[0].Id;
                        int lastId = secondLine[secondLine.Count - 1].Id;
                        //First turn
                        firstTurnTwoLine = 0;
                        float firstTurnLength = 0f;
                        for (int k = firstId; k <= lastId; k++)
                        {
                            firstTurnLength += allRoads[k].RoadLength;
                            if (allRoads[k].CurrTrap == GEnum.TrapType.TAP)
                            {
                                firstTurnTwoLine = k - firstId;
                                break;
                            }
                        }
                        //Last turn
                        lastTurnTwoLine = lastId - firstId;
                        float lastTurnLength = 0f;
                        for (int k = lastId; k >= firstId; k--)
                        {
                            lastTurnLength += allRoads[k].RoadLength;
                            if (allRoads[k].CurrTrap == GEnum.TrapType.TAP)
                            {
                                lastTurnTwoLine = k - firstId;
                                break;
                            }
                        }
                        // Difference of the two edge lengths; in the example above it is 2. If the
                        // section has no TAP, both lengths cover the whole section and the
                        // difference is 0.
                        deltaLongTwoLine = firstTurnLength - lastTurnLength;
                    }
                    //
                    RoadInfo secondRoad = secondLine[twoLineSubId];
                    // At the first entry the main lane goes straight. The second lane starts at
                    // the same point on whichever diagonal stays inside GenerateMaxX, chosen 50/50
                    // when both fit.
                    if (allRoads[i - GSetting.StartNote].Id == secondLine[0].Id)
                    {
                        lastPosition = nextPosition_1;
                        action = GEnum.RoadType.BOTTOM_UP;
                        secondLine[0].LastObjectPos = allRoads[i - GSetting.StartNote].LastObjectPos;
                        secondLine[0].LastAction = allRoads[i - GSetting.StartNote].LastAction;
                        if (nextPosition_2.x > GSetting.GenerateMaxX)
                        {
                            secondLine[0].LastRoadPos = nextPosition_3;
                            secondLine[0].CurrAction = GEnum.RoadType.UP_LEFT;
                        }
                        else if (nextPosition_3.x < -GSetting.GenerateMaxX)
                        {
                            secondLine[0].LastRoadPos = nextPosition_2;
                            secondLine[0].CurrAction = GEnum.RoadType.UP_RIGHT;
                        }
                        else
                        {
                            bool isRight = RandomByPercent(50);
                            if (isRight)
                            {
                                secondLine[0].LastRoadPos = nextPosition_2;
                                secondLine[0].CurrAction = GEnum.RoadType.UP_RIGHT;
                            }
                            else
                            {
                                secondLine[0].LastRoadPos = nextPosition_3;
                                secondLine[0].CurrAction = GEnum.RoadType.UP_LEFT;
                            }
                        }
                        //
                        if (secondLine[0].LastRoadPos == nextPosition_2)
                        {
                            // The centre is found by comparing the stored end with the candidate
                            // it was copied from.
                            secondLine[0].RoadCenter = nextCenter_2;
                        }
                        else if (secondLine[0].LastRoadPos == nextPosition_3)
                        {
                            secondLine[0].RoadCenter = nextCenter_3;
                        }
                    }
                    else if (twoLineSubId < firstTurnTwoLine)
                    {
                        // Before the first TAP, the second lane keeps its diagonal from the
                        // previous entry's end, and the main lane stays straight.
                        action = GEnum.RoadType.BOTTOM_UP;
                        lastPosition = nextPosition_1;
                        secondRoad.LastObjectPos = secondLine[twoLineSubId - 1].LastRoadPos;
                        secondRoad.LastAction = secondLine[twoLineSubId - 1].CurrAction;
                        secondRoad.CurrAction = secondLine[twoLineSubId - 1].CurrAction;
                        if (secondRoad.CurrAction == GEnum.RoadType.UP_RIGHT)
                        {
                            secondRoad.LastRoadPos = secondRoad.LastObjectPos + secondRoad.RoadLength * dirUpRight;
                            secondRoad.RoadCenter = secondRoad.LastObjectPos + secondRoad.RoadLength / 2f * dirUpRight;
                        }
                        else if (secondRoad.CurrAction == GEnum.RoadType.UP_LEFT)
                        {
                            secondRoad.LastRoadPos = secondRoad.LastObjectPos + secondRoad.RoadLength * dirUpLeft;
                            secondRoad.RoadCenter = secondRoad.LastObjectPos + secondRoad.RoadLength / 2f * dirUpLeft;
                        }
                    }
                    else if (twoLineSubId == lastTurnTwoLine - 1)
                    {
                        // On the road just before the last TAP, the main lane is shortened by
                        // deltaLongTwoLine, and its time moves back by delta / MapScaleRate. The
                        // second lane turns straight here.
                        action = GEnum.RoadType.BOTTOM_UP;
                        allRoads[i - GSetting.StartNote].RoadLength = allRoads[i - GSetting.StartNote].RoadLength - deltaLongTwoLine;
                        allRoads[i - GSetting.StartNote].Time = allRoads[i - GSetting.StartNote].Time - deltaLongTwoLine / GSetting.MapScaleRate;
                        nextPosition_1 -= deltaLongTwoLine * dirBottomUp;
                        nextCenter_1 -= deltaLongTwoLine * dirBottomUp / 2f;
                        lastPosition = nextPosition_1;
                        //
                        secondRoad.LastObjectPos = secondLine[twoLineSubId - 1].LastRoadPos;
                        secondRoad.LastAction = secondLine[twoLineSubId - 1].CurrAction;
                        secondRoad.CurrAction = GEnum.RoadType.BOTTOM_UP;
                        secondRoad.LastRoadPos = secondRoad.LastObjectPos + secondRoad.RoadLength * dirBottomUp;
                        secondRoad.RoadCenter = secondRoad.LastObjectPos + secondRoad.RoadLength / 2f * dirBottomUp;
                    }
                    else if (twoLineSubId >= lastTurnTwoLine)
                    {
                        // From the last TAP on, the main lane takes the second lane's starting
                        // diagonal. The final entry gets deltaLongTwoLine added back, so the
                        // section's total main-lane length is unchanged.
                        action = secondLine[0].CurrAction;
                        if (twoLineSubId == secondLine.Count - 1)
                        {
                            allRoads[i - GSetting.StartNote].RoadLength = allRoads[i - GSetting.StartNote].RoadLength + deltaLongTwoLine;
                            allRoads[i - GSetting.StartNote].Time = allRoads[i - GSetting.StartNote].Time + deltaLongTwoLine / GSetting.MapScaleRate;
                            if (action == GEnum.RoadType.UP_RIGHT)
                            {
                                nextPosition_2 += deltaLongTwoLine * dirUpRight;
                                nextCenter_2 += deltaLongTwoLine * dirUpRight / 2f;
                                lastPosition = nextPosition_2;
                            }
                            else if (action == GEnum.RoadType.UP_LEFT)
                            {
                                nextPosition_3 += deltaLongTwoLine * dirUpLeft;
                                nextCenter_3 += deltaLongTwoLine * dirUpLeft / 2f;
                                lastPosition = nextPosition_3;
                            }
                        }
                        else
                        {
                            if (action == GEnum.RoadType.UP_RIGHT)
                            {
                                lastPosition = nextPosition_2;
                            }
                            else if (action == GEnum.RoadType.UP_LEFT)
                            {
                                lastPosition = nextPosition_3;
                            }
                        }
                        //
                        secondRoad.LastObjectPos = secondLine[twoLineSubId - 1].LastRoadPos;
                        secondRoad.LastAction = secondLine[twoLineSubId - 1].CurrAction;
                        secondRoad.CurrAction = GEnum.RoadType.BOTTOM_UP;
                        secondRoad.LastRoadPos = secondRoad.LastObjectPos + secondRoad.RoadLength * dirBottomUp;
                        secondRoad.RoadCenter = secondRoad.LastObjectPos + secondRoad.RoadLength / 2f * dirBottomUp;
                    }
                    else
                    {
                        // Between the turns, both lanes run straight.
                        lastPosition = nextPosition_1;
                        action = GEnum.RoadType.BOTTOM_UP;
                        //
                        secondRoad.LastObjectPos = secondLine[twoLineSubId - 1].LastRoadPos;
                        secondRoad.LastAction = secondLine[twoLineSubId - 1].CurrAction;
                        secondRoad.CurrAction = GEnum.RoadType.BOTTOM_UP;
                        secondRoad.LastRoadPos = secondRoad.LastObjectPos + secondRoad.RoadLength * dirBottomUp;
                        secondRoad.RoadCenter = secondRoad.LastObjectPos + secondRoad.RoadLength / 2f * dirBottomUp;
                    }
                    //
                    if (secondRoad.CurrAction == secondRoad.LastAction && secondRoad.CurrTrap == GEnum.TrapType.TAP && twoLineSubId != 0)
                    {
                        // Same HOLE rule applied to the second lane: a TAP entry that keeps its
                        // direction becomes a HOLE, except for the first entry.
                        secondRoad.CurrTrap = GEnum.TrapType.HOLE;
                        if (twoLineSubId + 1 < secondLine.Count)
                        {
                            secondLine[twoLineSubId + 1].LastTrap = GEnum.TrapType.HOLE;
                        }
                    }
                }
            }
            else
            {
                // Roads outside any section.
                if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.NONE)
                {
                    //Count none roads from here
                    int noneCount = 0;
                    // Counts this NONE road and the NONE roads directly after it.
                    for (int k = i - GSetting.StartNote; k < allRoads.Count; k++)
                    {
                        if (allRoads[k].CurrTrap == GEnum.TrapType.NONE)
                        {
                            noneCount++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    //
                    if (noneCount > 1 && allRoads[i - GSetting.StartNote].LastTrap != GEnum.TrapType.NONE)
                    {
                        // At the start of a NONE run longer than one, the direction is chosen for
                        // the whole run; later NONE roads just continue it. Road 0's LastTrap is
                        // always NONE, so r − 1 is valid here.
                        int lastNoneId = i - GSetting.StartNote + noneCount - 1;
                        Debug.Log("startNone = " + (i - GSetting.StartNote).ToString() + " - lastNone = " + lastNoneId.ToString());
                        // Length of the whole run: from the previous road's time to the last NONE
                        // road's time. Example: 4.0 s to 5.0 s with MapScaleRate 10 tests the
                        // diagonals at length 10.
                        float noneLength = (allRoads[lastNoneId].Time - allRoads[i - GSetting.StartNote - 1].Time) * GSetting.MapScaleRate;
                        Vector3 noneEnd_2 = dirUpRight * noneLength + lastPosition;
                        Vector3 noneEnd_3 = dirUpLeft * noneLength + lastPosition;
                        //
                        if (noneEnd_2.x > GSetting.GenerateMaxX && noneEnd_3.x < -GSetting.GenerateMaxX)
                        {
                            lastPosition = nextPosition_1;
                            action = GEnum.RoadType.BOTTOM_UP;
                        }
                        else if (noneEnd_2.x > GSetting.GenerateMaxX)
                        {
                            bool isLeft = RandomByPercent(50);
                            if (isLeft)
                            {
                                lastPosition = nextPosition_3;
                                action = GEnum.RoadType.UP_LEFT;
                            }
                            else
                            {
                                lastPosition = nextPosition_1;
                                action = GEnum.RoadType.BOTTOM_UP;
                            }
                        }
                        else if (noneEnd_3.x < -GSetting.GenerateMaxX)
                        {
                            bool isRight = RandomByPercent(50);
                            if (isRight)
                            {
                                lastPosition = nextPosition_2;
                                action = GEnum.RoadType.UP_RIGHT;
                            }
                            else
                            {
                                lastPosition = nextPosition_1;
                                action = GEnum.RoadType.BOTTOM_UP;
                            }
                        }
                        else
                        {
                            int rd = UnityEngine.Random.RandomRange(0, 100);
                            if (rd < 40)
                            {
                                lastPosition = nextPosition_2;
                                action = GEnum.RoadType.UP_RIGHT;
                            }
                            else if (rd >= 40 && rd < 80)
                            {
                                lastPosition = nextPosition_3;
                                action = GEnum.RoadType.UP_LEFT;
                            }
                            else
                            {
                                lastPosition = nextPosition_1;
                                action = GEnum.RoadType.BOTTOM_UP;
                            }
                        }
                    }
                    else if (i == GSetting.StartNote)
                    {
                        lastPosition = nextPosition_1;
                        action = GEnum.RoadType.BOTTOM_UP;
                    }
                    else
                    {
                        action = lastAction;
                        if (action == GEnum.RoadType.BOTTOM_UP)
                        {
                            lastPosition = nextPosition_1;
                        }
                        else if (action == GEnum.RoadType.UP_RIGHT)
                        {
                            lastPosition = nextPosition_2;
                        }
                        else if (action == GEnum.RoadType.UP_LEFT)
                        {
                            lastPosition = nextPosition_3;
                        }
                    }
                }
                //
                else if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.TAP)
                {
                    // Short TAP roads, shorter than HoleLength + 2 × Turn90CornerHeight_1. After a
                    // straight road they must turn, to whichever side fits or 50/50. After a
                    // diagonal road they go straight.
                    if (allRoads[i - GSetting.StartNote].RoadLength < GSetting.HoleLength + GSetting.Turn90CornerHeight_1 * 2f)
                    {
                        //Short road
                        if (lastAction == GEnum.RoadType.BOTTOM_UP)
                        {
                            if (nextPosition_2.x > GSetting.GenerateMaxX && nextPosition_3.x < -GSetting.GenerateMaxX)
                            {
                                lastPosition = nextPosition_1;
                                action = GEnum.RoadType.BOTTOM_UP;
                                // Neither diagonal fits, so the road goes straight and is marked
                                // as a HOLE.
                                allRoads[i - GSetting.StartNote].CurrTrap = GEnum.TrapType.HOLE;
                            }
                            else if (nextPosition_2.x > GSetting.GenerateMaxX)
                            {
                                lastPosition = nextPosition_3;
                                action = GEnum.RoadType.UP_LEFT;
                            }
                            else if (nextPosition_3.x < -GSetting.GenerateMaxX)
                            {
                                lastPosition = nextPosition_2;
                                action = GEnum.RoadType.UP_RIGHT;
                            }
                            else
                            {
                                bool isRight = RandomByPercent(50);
                                if (isRight)
                                {
                                    lastPosition = nextPosition_2;
                                    action = GEnum.RoadType.UP_RIGHT;
                                }
                                else
                                {
                                    lastPosition = nextPosition_3;
                                    action = GEnum.RoadType.UP_LEFT;
                                }
                            }
                        }
                        else if (lastAction == GEnum.RoadType.UP_RIGHT)
                        {
                            lastPosition = nextPosition_1;
                            action = GEnum.RoadType.BOTTOM_UP;
                        }
                        else if (lastAction == GEnum.RoadType.UP_LEFT)
                        {
                            lastPosition = nextPosition_1;
                            action = GEnum.RoadType.BOTTOM_UP;
                        }
                    }
                    else if (lastAction == GEnum.RoadType.BOTTOM_UP)
                    {
                        // Longer TAP roads use the same bounds rules as inside sections. The
                        // choice is 50% from a straight road and 70% from a diagonal one when one
                        // side is out, otherwise 40/40/20.
                        if (nextPosition_2.x > GSetting.GenerateMaxX && nextPosition_3.x < -GSetting.GenerateMaxX)
                        {
                            lastPosition = nextPosition_1;
                            action = GEnum.RoadType.BOTTOM_UP;
                        }
                        else if (nextPosition_2.x > GSetting.GenerateMaxX)
                        {
                            bool isLeft = RandomByPercent(50);
                            if (isLeft)
                            {
                                lastPosition = nextPosition_3;
                                action = GEnum.RoadType.UP_LEFT;
                            }
                            else
                            {
                                lastPosition = nextPosition_1;
                                action = GEnum.RoadType.BOTTOM_UP;
                            }
                        }
                        else if (nextPosition_3.x < -GSetting.GenerateMaxX)
                        {
                            bool isRight = RandomByPercent(50);
                            if (isRight)
                            {
                                lastPosition = nextPosition_2;
                                action = GEnum.RoadType.UP_RIGHT;
                            }
                            else
                            {
                                lastPosition = nextPosition_1;
                                action = GEnum.RoadType.BOTTOM_UP;
                            }
                        }
                        else
                        {
                            int rd = UnityEngine.Random.RandomRange(0, 100);
                            if (rd < 40)
                            {
                                lastPosition = nextPosition_2;
                                action = GEnum.RoadType.UP_RIGHT;
                            }
                            else if (rd >= 40 && rd < 80)
                            {
                                lastPosition = nextPosition_3;
                                action = GEnum.RoadType.UP_LEFT;
                            }
                            else
                            {
                                lastPosition = nextPosition_1;
                                action = GEnum.RoadType.BOTTOM_UP;
                            }
                        }
                    }
                    else if (lastAction == GEnum.RoadType.UP_RIGHT || lastAction == GEnum.RoadType.UP_LEFT)
                    {
                        if (nextPosition_2.x > GSetting.GenerateMaxX && nextPosition_3.x < -GSetting.GenerateMaxX)
                        {
                            lastPosition = nextPosition_1;
                            action = GEnum.RoadType.BOTTOM_UP;
                        }
                        else if (nextPosition_2.x > GSetting.GenerateMaxX)
                        {
                            bool isLeft = RandomByPercent(70);
                            if (isLeft)
                            {
                                lastPosition = nextPosition_3;
                                action = GEnum.RoadType.UP_LEFT;
                            }
                            else
                            {
                                lastPosition = nextPosition_1;
                                action = GEnum.RoadType.BOTTOM_UP;
                            }
                        }
                        else if (nextPosition_3.x < -GSetting.GenerateMaxX)
                        {
                            bool isRight = RandomByPercent(70);
                            if (isRight)
                            {
                                lastPosition = nextPosition_2;
                                action = GEnum.RoadType.UP_RIGHT;
                            }
                            else
                            {
                                lastPosition = nextPosition_1;
                                action = GEnum.RoadType.BOTTOM_UP;
                            }
                        }
                        else
                        {
                            int rd = UnityEngine.Random.RandomRange(0, 100);
                            if (rd < 40)
                            {
                                lastPosition = nextPosition_2;
                                action = GEnum.RoadType.UP_RIGHT;
                            }
                            else if (rd >= 40 && rd < 80)
                            {
                                lastPosition = nextPosition_3;
                                action = GEnum.RoadType.UP_LEFT;
                            }
                            else
                            {
                                lastPosition = nextPosition_1;
                                action = GEnum.RoadType.BOTTOM_UP;
                            }
                        }
                    }
                    else
                    {
                        Debug.Log("Con xot ko?");
                    }
                    //Go straight before a none road
                    if (!isLastRoad)
                    {
                        // A TAP followed by a NONE road goes straight, which overrides the choice
                        // above.
                        if (allRoads[i - GSetting.StartNote + 1].CurrTrap == GEnum.TrapType.NONE)
                        {
                            lastPosition = nextPosition_1;
                            action = GEnum.RoadType.BOTTOM_UP;
                        }
                    }
                }
                //
                else if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.HOLE)
                {
                    // A HOLE road keeps the previous direction.
                    action = lastAction;
                    if (action == GEnum.RoadType.BOTTOM_UP)
                    {
                        lastPosition = nextPosition_1;
                    }
                    else if (action == GEnum.RoadType.UP_RIGHT)
                    {
                        lastPosition = nextPosition_2;
                    }
                    else if (action == GEnum.RoadType.UP_LEFT)
                    {
                        lastPosition = nextPosition_3;
                    }
                }
                else if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.TELEPORT)
                {
                    if ((allRoads[i - GSetting.StartNote].CurrAction == GEnum.RoadType.UP_RIGHT && allRoads[i - GSetting.StartNote].LastAction == GEnum.RoadType.UP_LEFT)
                        || (allRoads[i - GSetting.StartNote].CurrAction == GEnum.RoadType.UP_LEFT && allRoads[i - GSetting.StartNote].LastAction == GEnum.RoadType.UP_RIGHT))
                    {
                        if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.HOLE)
                        {
                            allRoads[i - GSetting.StartNote].CurrTrap = GEnum.TrapType.TAP;
                        }
                    }
                    //
                    if (allRoads[i - GSetting.StartNote].LastObjectPos.x > 0 && nextCenter_2.x < GSetting.GenerateMaxX
                        && allRoads[i - GSetting.StartNote - 1].CurrAction != GEnum.RoadType.UP_RIGHT)
                    {
                        // Teleport road: it goes up-right from a start right of centre if that
                        // midpoint stays inside GenerateMaxX and the previous road was not
                        // up-right. It mirrors this on the left, and otherwise goes straight. It
                        // reads road r − 1, so a road must come before it.
                        lastPosition = nextPosition_2;
                        action = GEnum.RoadType.UP_RIGHT;
                    }
                    else if (allRoads[i - GSetting.StartNote].LastObjectPos.x < 0 && nextCenter_3.x > -GSetting.GenerateMaxX
                        && allRoads[i - GSetting.StartNote - 1].CurrAction != GEnum.RoadType.UP_LEFT)
                    {
                        lastPosition = nextPosition_3;
                        action = GEnum.RoadType.UP_LEFT;
                    }
                    else
                    {
                        lastPosition = nextPosition_1;
                        action = GEnum.RoadType.BOTTOM_UP;
                    }
                }
                //
                else if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START)
                {
                    // Section marker roads, both at the start and at the end, go straight.
                    lastPosition = nextPosition_1;
                    action = GEnum.RoadType.BOTTOM_UP;
                }
                else if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.TWO_LINE_START)
                {
                    if (lastTrap != GEnum.TrapType.TELEPORT)
                    {
                        lastPosition = nextPosition_1;
                        action = GEnum.RoadType.BOTTOM_UP;
                    }
                    else
                    {
                        action = lastAction;
                        if (action == GEnum.RoadType.BOTTOM_UP)
                        {
                            lastPosition = nextPosition_1;
                        }
                        else if (action == GEnum.RoadType.UP_RIGHT)
                        {
                            lastPosition = nextPosition_2;
                        }
                        else if (action == GEnum.RoadType.UP_LEFT)
                        {
                            lastPosition = nextPosition_3;
                        }
                    }
                }
                else if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.TWO_LINE_END)
                {
                    lastPosition = nextPosition_1;
                    action = GEnum.RoadType.BOTTOM_UP;
                }
                else if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.HOLD)
                {
                    // The first road of a hold run goes straight, and later hold roads keep the
                    // previous direction, so a whole run lies on one straight line.
                    if (allRoads[i - GSetting.StartNote].LastTrap != GEnum.TrapType.HOLD)
                    {
                        action = GEnum.RoadType.BOTTOM_UP;
                        lastPosition = nextPosition_1;
                    }
                    else
                    {
                        action = lastAction;
                        if (action == GEnum.RoadType.BOTTOM_UP)
                        {
                            lastPosition = nextPosition_1;
                        }
                        else if (action == GEnum.RoadType.UP_RIGHT)
                        {
                            lastPosition = nextPosition_2;
                        }
                        else if (action == GEnum.RoadType.UP_LEFT)
                        {
                            lastPosition = nextPosition_3;
                        }
                    }
                }
                //
                if (allRoads[i - GSetting.StartNote].LastTrap == GEnum.TrapType.TELEPORT)
                {
                    // Road after a teleport: its start jumps up by TeleportYDistance and sideways.
                    // It lands at x 0 if this road is also a teleport, otherwise GenerateMaxX to
                    // the left.
                    Vector3 teleportPos = allRoads[i - GSetting.StartNote].LastObjectPos;
                    if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.TELEPORT)
                    {
                        //Teleport ngang zero
                        teleportPos.x = 0f;
                    }
                    else
                    {
                        teleportPos.x = teleportPos.x - GSetting.GenerateMaxX;
                        // Clamp to the left edge. Example with GenerateMaxX 3 and
                        // StraightLineHeight 0.5: x 1.5 becomes -1.5, while x -1 would become -4
                        // and is clamped to -2.5.
                        if (teleportPos.x < -GSetting.GenerateMaxX + GSetting.StraightLineHeight)
                        {
                            teleportPos.x = -GSetting.GenerateMaxX + GSetting.StraightLineHeight;
                        }
                    }
                    teleportPos.y += GSetting.TeleportYDistance;
                    //
                    nextPosition_1 = nextPosition_1 - allRoads[i - GSetting.StartNote].LastObjectPos + teleportPos;
                    nextPosition_2 = nextPosition_2 - allRoads[i - GSetting.StartNote].LastObjectPos + teleportPos;
                    nextPosition_3 = nextPosition_3 - allRoads[i - GSetting.StartNote].LastObjectPos + teleportPos;

                    nextCenter_1 = nextCenter_1 - allRoads[i - GSetting.StartNote].LastObjectPos + teleportPos;
                    nextCenter_2 = nextCenter_2 - allRoads[i - GSetting.StartNote].LastObjectPos + teleportPos;
                    nextCenter_3 = nextCenter_3 - allRoads[i - GSetting.StartNote].LastObjectPos + teleportPos;
                    //
                    allRoads[i - GSetting.StartNote].LastObjectPos = teleportPos;
                    //
                    if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.TELEPORT)
                    {
                        // After the shift, lastPosition is reassigned from the moved candidates.
                        // Teleport-after-teleport, or both diagonals out of bounds, goes straight;
                        // otherwise the previous direction is kept.
                        action = GEnum.RoadType.BOTTOM_UP;
                        lastPosition = nextPosition_1;
                    }
                    else if (nextPosition_2.x > GSetting.GenerateMaxX && nextPosition_3.x < -GSetting.GenerateMaxX)
                    {
                        action = GEnum.RoadType.BOTTOM_UP;
                        lastPosition = nextPosition_1;
                    }
                    else
                    {
                        action = lastAction;
                        if (action == GEnum.RoadType.BOTTOM_UP)
                        {
                            lastPosition = nextPosition_1;
                        }
                        else if (action == GEnum.RoadType.UP_RIGHT)
                        {
                            lastPosition = nextPosition_2;
                        }
                        else if (action == GEnum.RoadType.UP_LEFT)
                        {
                            lastPosition = nextPosition_3;
                        }
                    }
                    //
                    if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.HOLE)
                    {
                        // A HOLE right after a teleport becomes a TAP, and the next road's
                        // LastTrap is updated to match.
                        allRoads[i - GSetting.StartNote].CurrTrap = GEnum.TrapType.TAP;
                        if (!isLastRoad)
                        {
                            allRoads[i - GSetting.StartNote + 1].LastTrap = GEnum.TrapType.TAP;
                        }
                    }
                }
                else if (allRoads[i - GSetting.StartNote].LastTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END)
                {
                    // After a teleport section closes, the next road restarts at x 0, one
                    // TeleportYDistance higher, going straight.
                    Vector3 teleportPos = allRoads[i - GSetting.StartNote].LastObjectPos;
                    teleportPos.x = 0f;
                    teleportPos.y += GSetting.TeleportYDistance;
                    //
                    nextPosition_1 = nextPosition_1 - allRoads[i - GSetting.StartNote].LastObjectPos + teleportPos;
                    nextPosition_2 = nextPosition_2 - allRoads[i - GSetting.StartNote].LastObjectPos + teleportPos;
                    nextPosition_3 = nextPosition_3 - allRoads[i - GSetting.StartNote].LastObjectPos + teleportPos;

                    nextCenter_1 = nextCenter_1 - allRoads[i - GSetting.StartNote].LastObjectPos + teleportPos;
                    nextCenter_2 = nextCenter_2 - allRoads[i - GSetting.StartNote].LastObjectPos + teleportPos;
                    nextCenter_3 = nextCenter_3 - allRoads[i - GSetting.StartNote].LastObjectPos + teleportPos;
                    //
                    allRoads[i - GSetting.StartNote].LastObjectPos = teleportPos;
                    //
                    lastPosition = nextPosition_1;
                    action = GEnum.RoadType.BOTTOM_UP;
                    //
                    if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.HOLE)
                    {
                        allRoads[i - GSetting.StartNote].CurrTrap = GEnum.TrapType.TAP;
                        if (!isLastRoad)
                        {
                            allRoads[i - GSetting.StartNote + 1].LastTrap = GEnum.TrapType.TAP;
                        }
                    }
                }
                else if (allRoads[i - GSetting.StartNote].LastTrap == GEnum.TrapType.HOLD)
                {
                    // The road after a hold keeps the hold's direction, which overrides the
                    // choices made above.
                    action = lastAction;
                    if (action == GEnum.RoadType.BOTTOM_UP)
                    {
                        lastPosition = nextPosition_1;
                    }
                    else if (action == GEnum.RoadType.UP_RIGHT)
                    {
                        lastPosition = nextPosition_2;
                    }
                    else if (action == GEnum.RoadType.UP_LEFT)
                    {
                        lastPosition = nextPosition_3;
                    }
                }

                //-----------------------------------------------------------
                float[] xPoints = new float[3] { nextPosition_1.x, nextPosition_2.x, nextPosition_3.x };
                // Candidate end x values sorted ascending, used by the teleport lookahead rules
                // below.
                Array.Sort(xPoints);
                //
                float xPointSelected = nextPosition_1.x;
                
                //
                if (i - GSetting.StartNote + 2 < allRoads.Count && i - GSetting.StartNote - 2 >= 0
                    && allRoads[i - GSetting.StartNote].CurrTrap != GEnum.TrapType.TELEPORT)
                {
                    // Two roads before a TELEPORT, with no hold here and no teleport in the two
                    // roads before, this picks the largest end x that does not pass GenerateMaxX.
                    if(allRoads[i - GSetting.StartNote + 2].CurrTrap == GEnum.TrapType.TELEPORT
                        && allRoads[i - GSetting.StartNote].CurrTrap != GEnum.TrapType.HOLD
                        && allRoads[i - GSetting.StartNote].LastTrap != GEnum.TrapType.HOLD
                        && allRoads[i - GSetting.StartNote -1].CurrTrap != GEnum.TrapType.TELEPORT
                        && allRoads[i - GSetting.StartNote - 2].CurrTrap != GEnum.TrapType.TELEPORT)
                    {
                        xPointSelected = xPoints[2];
                        // Scans from the largest x downward. Example with GenerateMaxX 3: ends
                        // -0.14, 1.5 and 3.14 pick 1.5, so the road goes straight. If every end
                        // exceeds the limit, the largest is kept.
                        for (int abc = 2; abc >= 0; abc--)
                        {
                            if (xPoints[abc] <= GSetting.GenerateMaxX)
                            {
                                xPointSelected = xPoints[abc];
                                break;
                            }
                        }
                        //
                        if (xPointSelected == nextPosition_1.x)
                        {
                            lastPosition = nextPosition_1;
                            action = GEnum.RoadType.BOTTOM_UP;
                        }
                        else if (xPointSelected == nextPosition_2.x)
                        {
                            lastPosition = nextPosition_2;
                            action = GEnum.RoadType.UP_RIGHT;
                        }
                        else if(xPointSelected == nextPosition_3.x)
                        {
                            lastPosition = nextPosition_3;
                            action = GEnum.RoadType.UP_LEFT;
                        }
                    }
                    else if(allRoads[i - GSetting.StartNote + 2].CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START
                        && allRoads[i - GSetting.StartNote].CurrTrap != GEnum.TrapType.HOLD
                        && allRoads[i - GSetting.StartNote].LastTrap != GEnum.TrapType.HOLD
                        && allRoads[i - GSetting.StartNote - 1].CurrTrap != GEnum.TrapType.TELEPORT
                        && allRoads[i - GSetting.StartNote - 2].CurrTrap != GEnum.TrapType.TELEPORT)
                    {
                        //
                        for (int abc = 0; abc < 3; abc++)
                        {
                            // Two roads before a teleport-section start, this scans from the
                            // lowest x. It takes the first end whose |x| is no larger than the
                            // straight end's and stays inside GenerateMaxX. Example: straight 1.5
                            // with -0.14 and 3.14 picks -0.14 (up-left); straight 0.5 with -1.14
                            // and 2.14 keeps 0.5.
                            if (Mathf.Abs(xPoints[abc]) <= Mathf.Abs(xPointSelected) && Mathf.Abs(xPoints[abc]) <= GSetting.GenerateMaxX)
                            {
                                xPointSelected = xPoints[abc];
                                break;
                            }
                        }
                        //
                        if (xPointSelected == nextPosition_1.x)
                        {
                            lastPosition = nextPosition_1;
                            action = GEnum.RoadType.BOTTOM_UP;
                        }
                        else if (xPointSelected == nextPosition_2.x)
                        {
                            lastPosition = nextPosition_2;
                            action = GEnum.RoadType.UP_RIGHT;
                        }
                        else if (xPointSelected == nextPosition_3.x)
                        {
                            lastPosition = nextPosition_3;
                            action = GEnum.RoadType.UP_LEFT;
                        }
                    }
                }
                // The same two rules one road before the teleport. They run after the two-ahead
                // rules, so they override them when both apply.
                if (i - GSetting.StartNote + 1 < allRoads.Count
                    && i - GSetting.StartNote - 2 >= 0
                    && allRoads[i - GSetting.StartNote].CurrTrap != GEnum.TrapType.TELEPORT)
                {
                    if (allRoads[i - GSetting.StartNote + 1].CurrTrap == GEnum.TrapType.TELEPORT
                       && allRoads[i - GSetting.StartNote].CurrTrap != GEnum.TrapType.HOLD
                        && allRoads[i - GSetting.StartNote].LastTrap != GEnum.TrapType.HOLD
                       && allRoads[i - GSetting.StartNote - 1].CurrTrap != GEnum.TrapType.TELEPORT
                       && allRoads[i - GSetting.StartNote - 2].CurrTrap != GEnum.TrapType.TELEPORT)
                    {
                        xPointSelected = xPoints[2];
                        for (int abc = 2; abc >= 0; abc--)
                        {
                            if (xPoints[abc] <= GSetting.GenerateMaxX)
                            {
                                xPointSelected = xPoints[abc];
                                break;
                            }
                        }
                        //
                        if (xPointSelected == nextPosition_1.x)
                        {
                            lastPosition = nextPosition_1;
                            action = GEnum.RoadType.BOTTOM_UP;
                        }
                        else if (xPointSelected == nextPosition_2.x)
                        {
                            lastPosition = nextPosition_2;
                            action = GEnum.RoadType.UP_RIGHT;
                        }
                        else if (xPointSelected == nextPosition_3.x)
                        {
                            lastPosition = nextPosition_3;
                            action = GEnum.RoadType.UP_LEFT;
                        }
                    }
                    else if (allRoads[i - GSetting.StartNote + 1].CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START
                       && allRoads[i - GSetting.StartNote].CurrTrap != GEnum.TrapType.HOLD
                        && allRoads[i - GSetting.StartNote].LastTrap != GEnum.TrapType.HOLD
                       && allRoads[i - GSetting.StartNote - 1].CurrTrap != GEnum.TrapType.TELEPORT
                       && allRoads[i - GSetting.StartNote - 2].CurrTrap != GEnum.TrapType.TELEPORT)
                    {
                        //
                        for (int abc = 0; abc < 3; abc++)
                        {
                            if (Mathf.Abs(xPoints[abc]) <= Mathf.Abs(xPointSelected) && Mathf.Abs(xPoints[abc]) <= GSetting.GenerateMaxX)
                            {
                                xPointSelected = xPoints[abc];
                                break;
                            }
                        }
                        //
                        if (xPointSelected == nextPosition_1.x)
                        {
                            lastPosition = nextPosition_1;
                            action = GEnum.RoadType.BOTTOM_UP;
                        }
                        else if (xPointSelected == nextPosition_2.x)
                        {
                            lastPosition = nextPosition_2;
                            action = GEnum.RoadType.UP_RIGHT;
                        }
                        else if (xPointSelected == nextPosition_3.x)
                        {
                            lastPosition = nextPosition_3;
                            action = GEnum.RoadType.UP_LEFT;
                        }
                    }
                }
                //
                if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.TELEPORT
                    && allRoads[i - GSetting.StartNote].LastTrap != GEnum.TrapType.HOLD)
                {
                    // The teleport road itself uses the largest-x rule, unless it follows a hold.
                    xPointSelected = xPoints[2];
                    for (int abc = 2; abc >= 0; abc--)
                    {
                        if (xPoints[abc] <= GSetting.GenerateMaxX)
                        {
                            xPointSelected = xPoints[abc];
                            break;
                        }
                    }
                    //
                    if (xPointSelected == nextPosition_1.x)
                    {
                        lastPosition = nextPosition_1;
                        action = GEnum.RoadType.BOTTOM_UP;
                    }
                    else if (xPointSelected == nextPosition_2.x)
                    {
                        lastPosition = nextPosition_2;
                        action = GEnum.RoadType.UP_RIGHT;
                    }
                    else if (xPointSelected == nextPosition_3.x)
                    {
                        lastPosition = nextPosition_3;
                        action = GEnum.RoadType.UP_LEFT;
                    }
                }
                else if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START)
                {
                    //
                    for (int abc = 0; abc < 3; abc++)
                    {
                        // A teleport-section start road uses the toward-centre rule.
                        if (Mathf.Abs(xPoints[abc]) <= Mathf.Abs(xPointSelected) && Mathf.Abs(xPoints[abc]) <= GSetting.GenerateMaxX)
                        {
                            xPointSelected = xPoints[abc];
                            break;
                        }
                    }
                    //
                    if (xPointSelected == nextPosition_1.x)
                    {
                        lastPosition = nextPosition_1;
                        action = GEnum.RoadType.BOTTOM_UP;
                    }
                    else if (xPointSelected == nextPosition_2.x)
                    {
                        lastPosition = nextPosition_2;
                        action = GEnum.RoadType.UP_RIGHT;
                    }
                    else if (xPointSelected == nextPosition_3.x)
                    {
                        lastPosition = nextPosition_3;
                        action = GEnum.RoadType.UP_LEFT;
                    }
                }
                //Teleport, dich chieu tu teleport two line
                if (allRoads[i - GSetting.StartNote].CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START
                    && allRoads[i - GSetting.StartNote].LastTrap == GEnum.TrapType.TELEPORT)
                {
                    // A teleport-section start right after a teleport moves its start to x 0
                    // without changing y, then goes straight.
                    Vector3 tempPos = allRoads[i - GSetting.StartNote].LastObjectPos;
                    tempPos.x = 0f;
                    //
                    nextPosition_1 = nextPosition_1 - allRoads[i - GSetting.StartNote].LastObjectPos + tempPos;
                    nextPosition_2 = nextPosition_2 - allRoads[i - GSetting.StartNote].LastObjectPos + tempPos;
                    nextPosition_3 = nextPosition_3 - allRoads[i - GSetting.StartNote].LastObjectPos + tempPos;

                    nextCenter_1 = nextCenter_1 - allRoads[i - GSetting.StartNote].LastObjectPos + tempPos;
                    nextCenter_2 = nextCenter_2 - allRoads[i - GSetting.StartNote].LastObjectPos + tempPos;
                    nextCenter_3 = nextCenter_3 - allRoads[i - GSetting.StartNote].LastObjectPos + tempPos;
                    //
                    allRoads[i - GSetting.StartNote].LastObjectPos.x = 0f;
                    lastPosition = nextPosition_1;
                    action = GEnum.RoadType.BOTTOM_UP;
                }
            }

            //TwoLine
            //
            if (isTwoLine_1)
            {
                //
                if (allSecondRoads[twoLineId][0].LastTrap != GEnum.TrapType.TWO_LINE_START)
                {
                    // For teleport sections, the second-lane entry takes its LastAction from the
                    // previous entry, or from the main lane for entry 0, and its RoadLength from
                    // the main road. Its positions are filled in the fourth pass.
                    if (twoLineSubId == 0)
                    {
                        allSecondRoads[twoLineId][twoLineSubId].LastAction = lastAction;
                    }
                    else
                    {
                        allSecondRoads[twoLineId][twoLineSubId].LastAction = allSecondRoads[twoLineId][twoLineSubId - 1].CurrAction;
                    }
                    //
                    allSecondRoads[twoLineId][twoLineSubId].RoadLength = allRoads[i - GSetting.StartNote].RoadLength;
                }
            }
            //
            allRoads[i - GSetting.StartNote].CurrAction = action;
            // The stored end becomes the next road's start, and the chosen direction becomes its
            // LastAction.
            allRoads[i - GSetting.StartNote].LastRoadPos = lastPosition;

            //RoadCenter
            if (lastPosition == nextPosition_1)
            {
                // RoadCenter is matched by end point. When two candidates coincide, as for a
                // zero-length road, the first match in this order wins.
                allRoads[i - GSetting.StartNote].RoadCenter = nextCenter_1;
            }
            else if (lastPosition == nextPosition_2)
            {
                allRoads[i - GSetting.StartNote].RoadCenter = nextCenter_2;
            }
            else if (lastPosition == nextPosition_3)
            {
                allRoads[i - GSetting.StartNote].RoadCenter = nextCenter_3;
            }

            // Carries the chosen direction into the next iteration.
            lastAction = action;
        }

        //only one-road line
        for (int i = 0; i < allRoads.Count; i++)
        {
            // Third pass: a TAP road that did not change direction becomes a HOLE, and the next
            // road's LastTrap follows. The first and last roads are skipped, as are roads
            // following a teleport, hold or section marker.
            if (allRoads[i].LastAction == allRoads[i].CurrAction && allRoads[i].CurrTrap == GEnum.TrapType.TAP
                && allRoads[i].LastTrap != GEnum.TrapType.TELEPORT
                && allRoads[i].LastTrap != GEnum.TrapType.HOLD
                && allRoads[i].LastTrap != GEnum.TrapType.TWO_LINE_START
                && allRoads[i].LastTrap != GEnum.TrapType.TELEPORT_TWO_LINE_START
                && allRoads[i].LastTrap != GEnum.TrapType.TELEPORT_TWO_LINE_END
                && i != 0 && i < allRoads.Count - 1)
            {
                allRoads[i].CurrTrap = GEnum.TrapType.HOLE;
                allRoads[i + 1].LastTrap = GEnum.TrapType.HOLE;
            }
        }

        //Two line sau
        for (int i = 0; i < allSecondRoads.Count; i++)
        {
            // Fourth pass: teleport-section second lanes mirror the main lane across x = 0.
            // Up-right and up-left swap and straight stays. Example: a main road from (1, 8)
            // up-right to (2.64, 9.15) gives (-1, 8) to (-2.64, 9.15), going up-left.
            if (allSecondRoads[i][0].LastTrap != GEnum.TrapType.TWO_LINE_START)
            {
                //
                for (int j = 0; j < allSecondRoads[i].Count; j++)
                {
                    //Loai action
                    if (allRoads[allSecondRoads[i][j].Id].CurrAction == GEnum.RoadType.BOTTOM_UP)
                    {
                        allSecondRoads[i][j].CurrAction = GEnum.RoadType.BOTTOM_UP;
                    }
                    else if (allRoads[allSecondRoads[i][j].Id].CurrAction == GEnum.RoadType.UP_RIGHT)
                    {
                        allSecondRoads[i][j].CurrAction = GEnum.RoadType.UP_LEFT;
                    }
                    else if (allRoads[allSecondRoads[i][j].Id].CurrAction == GEnum.RoadType.UP_LEFT)
                    {
                        allSecondRoads[i][j].CurrAction = GEnum.RoadType.UP_RIGHT;
                    }

                    //Loai follow
                    if (allRoads[allSecondRoads[i][j].Id].LastAction == GEnum.RoadType.BOTTOM_UP)
                    {
                        allSecondRoads[i][j].LastAction = GEnum.RoadType.BOTTOM_UP;
                    }
                    else if (allRoads[allSecondRoads[i][j].Id].LastAction == GEnum.RoadType.UP_RIGHT)
                    {
                        allSecondRoads[i][j].LastAction = GEnum.RoadType.UP_LEFT;
                    }
                    else if (allRoads[allSecondRoads[i][j].Id].LastAction == GEnum.RoadType.UP_LEFT)
                    {
                        allSecondRoads[i][j].LastAction = GEnum.RoadType.UP_RIGHT;
                    }
                    //
                    Vector3 v1 = allRoads[allSecondRoads[i][j].Id].LastObjectPos;
                    // Negating x mirrors the start; the end is mirrored the same way below.
                    v1.x = -v1.x;
                    allSecondRoads[i][j].LastObjectPos = v1;

                    Vector3 v2 = allRoads[allSecondRoads[i][j].Id].LastRoadPos;
                    v2.x = -v2.x;
                    allSecondRoads[i][j].LastRoadPos = v2;
                    //
                    Vector3 dir = (allSecondRoads[i][j].LastRoadPos - allSecondRoads[i][j].LastObjectPos).normalized;
                    Vector3 roadCenter = Vector3.Distance(allSecondRoads[i][j].LastRoadPos, allSecondRoads[i][j].LastObjectPos) / 2f * dir + allSecondRoads[i][j].LastObjectPos;
                    allSecondRoads[i][j].RoadCenter = roadCenter;
                    //
                    if (j != 0 && allSecondRoads[i][j].CurrAction == allSecondRoads[i][j].LastAction && allSecondRoads[i][j].CurrTrap == GEnum.TrapType.TAP)
                    {
                        // HOLE rule for the mirrored lane, skipping its first entry.
                        allSecondRoads[i][j].CurrTrap = GEnum.TrapType.HOLE;
                        if (j + 1 < allSecondRoads[i].Count)
                        {
                            allSecondRoads[i][j + 1].LastTrap = GEnum.TrapType.HOLE;
                        }
                    }
                }
            }
        }

        // Update picks this up and preloads roads and backgrounds.
        isGenerateMapDone = true;
    }

    #region BG
    /// <summary>
    /// Replaces all background tiles with numberOfItems new ones, stacked up from
    /// GSetting.BackgroundStartY.
    /// </summary>
    public void PreLoadBG(int numberOfItems)
    {
        ClearBGDraw();
        for (int i = 0; i < numberOfItems; i++)
        {
            LoadBGItem();
        }
    }

    /// <summary>
    /// Returns every tile to the pool and resets the cursor, so the next LoadBGItem is tile 0
    /// again.
    /// </summary>
    public void ClearBGDraw()
    {
        loadedBGId = -1;
        for (int i = 0; i < allBackgrounds.Count; i++)
        {
            ObjectPoolExtensions.Recycle<BGObject>(allBackgrounds[i]);
        }
        allBackgrounds.Clear();
    }

    public void LoadBGItem()
    {
        loadedBGId++;
        BGObject obj = ObjectPoolExtensions.Spawn<BGObject>(bgPrefab);
        obj.transform.parent = BackgroundParent;
        obj.name = "background-" + loadedBGId.ToString();
        // Tile n sits at y = BackgroundScale × BackgroundHeight × n + BackgroundStartY. Example:
        // scale 1, height 10 and start -5 put tiles 0, 1 and 2 at -5, 5 and 15.
        Vector3 pos = new Vector3(0f, (GSetting.BackgroundScale * GSetting.BackgroundHeight * loadedBGId) + GSetting.BackgroundStartY, 0f);
        obj.Init(pos);
        //
        allBackgrounds.Add(obj);
    }

    /// <summary>
    /// Recycles the lowest tile. loadedBGId is not changed, so new tiles keep stacking above the
    /// highest one. At least one tile must exist.
    /// </summary>
    public void RemoveBGItem()
    {
        ObjectPoolExtensions.Recycle<BGObject>(allBackgrounds[0]);
        allBackgrounds.RemoveAt(0);
    }
    #endregion

    #region Road
    /// <summary>
    /// Clears all spawned roads and decorations, then spawns roads 0 to numberOfItems − 1, each
    /// with its second lane and decorations.
    /// </summary>
    public void PreLoadItem(int numberOfItems)
    {
        ClearRoadDraw();
        for (int i = 0; i < numberOfItems; i++)
        {
            LoadRoadItem();
        }
    }

    /// <summary>
    /// Returns all road, hold and decoration objects to their pools and resets both cursors, so
    /// spawning and decorating restart at road 0.
    /// </summary>
    public void ClearRoadDraw()
    {
        loadedRoadId = -1;
        loadedEnviId = -1;
        for (int i = 0; i < allItems.Count; i++)
        {
            ObjectPoolExtensions.Recycle<MapObject>(allItems[i]);
        }
        allItems.Clear();
        //
        for (int i = 0; i < allHoldRoadItems.Count; i++)
        {
            ObjectPoolExtensions.Recycle<HoldRoadItem>(allHoldRoadItems[i]);
        }
        allHoldRoadItems.Clear();
        //Environment items
        for (int i = 0; i < allSmallEnviItems.Count; i++)
        {
            ObjectPoolExtensions.Recycle<SmallEnviItem>(allSmallEnviItems[i]);
        }
        allSmallEnviItems.Clear();
        //
        for (int i = 0; i < allBigEnviItems.Count; i++)
        {
            ObjectPoolExtensions.Recycle<BigEnviItem>(allBigEnviItems[i]);
        }
        allBigEnviItems.Clear();
        //
        for (int i = 0; i < allExceptionItems.Count; i++)
        {
            // Exception items are not pooled, so they are destroyed instead of recycled.
            Destroy(allExceptionItems[i]);
        }
        allExceptionItems.Clear();
        //
        for (int i = 0; i < allLotusItems.Count; i++)
        {
            ObjectPoolExtensions.Recycle<LotusItem>(allLotusItems[i]);
        }
        allLotusItems.Clear();

        //
        for (int i = 0; i < allBigObjItems.Count; i++)
        {
            ObjectPoolExtensions.Recycle<BigObjItem>(allBigObjItems[i]);
        }
        allBigObjItems.Clear();
    }

    /// <summary>
    /// Spawns the road after loadedRoadId, which requires loadedRoadId + 1 &lt; allRoads.Count.
    /// Spawning in order keeps allItems sorted oldest first for RemoveRoadItem.
    /// </summary>
    public void LoadRoadItem()
    {
        loadedRoadId++;
        MapObject obj = ObjectPoolExtensions.Spawn<MapObject>(itemPrefab);
        // roadInfo is assigned before Init.
        obj.roadInfo = allRoads[loadedRoadId];
        obj.transform.parent = this.transform;
        obj.transform.localScale = Vector3.one;
        // Main-lane pieces are named Id_0, which is the name GetRoadById looks up.
        obj.name = allRoads[loadedRoadId].Id.ToString() + "_0";
        obj.Init();

        allItems.Add(obj);
        //Spawn Second Roads
        bool isTwoLine = false;
        int twoLineId = -1;
        int twoLineSubId = -1;
        // Finds this road's second-lane entry, the same way generation did.
        for (int i = 0; i < allSecondRoads.Count; i++)
        {
            for (int j = 0; j < allSecondRoads[i].Count; j++)
            {
                if (allSecondRoads[i][j].Id == loadedRoadId)
                {
                    twoLineId = i;
                    twoLineSubId = j;
                    isTwoLine = true;
                    break;
                }
            }
            if (isTwoLine)
            {
                break;
            }
        }
        if (isTwoLine)
        {
            // Passes the section index, so the second-lane piece is named Id_(section + 1).
            LoadSecondRoad(allSecondRoads[twoLineId][twoLineSubId], twoLineId);
        }

        //Environment draw
        LoadEnviItem(loadedRoadId, isTwoLine, twoLineId, twoLineSubId);
    }

    /// <summary>
    /// Decides whether to decorate around road roadId. loadedEnviId marks the last road already
    /// handled, so decorations are spaced by the free height since then.
    /// </summary>
    private void LoadEnviItem(int roadId, bool isTwoLine, int secondRoad, int secondRoadId)
    {
        // Road 0, or any road behind the cursor, only restarts the cursor at 0, so road 0 itself
        // is never decorated.
        if (roadId < loadedEnviId || roadId == 0)
        {
            loadedEnviId = 0;
            return;
        }
        if (!isTwoLine)
        {
            // Caps the span at two roads. Example: cursor 1 and road 6 move the cursor to 4, so
            // the span covers roads 5 and 6.
            if (roadId - loadedEnviId >= 3)
            {
                loadedEnviId = roadId - 2;
            }
            // Free height runs from the start of the first undecorated road to the end of this
            // one. Below SmallEnviItemHeight nothing is placed and the cursor stays, so the span
            // grows with the next road.
            float delta = allRoads[roadId].LastRoadPos.y - allRoads[loadedEnviId + 1].LastObjectPos.y;
            if (delta < GSetting.SmallEnviItemHeight)
            {
                return;
            }
            //
            if (allRoads[roadId].CurrTrap == GEnum.TrapType.TELEPORT)
            {
                // Teleport roads are skipped, and the span counts as used.
                loadedEnviId = roadId;
                return;
            }
            //
            if (delta > GSetting.BigEnviItemHeight)
            {
                // A tall span gets nothing half the time. Otherwise it gets a big object or two
                // small attempts, 50/50.
                bool isSpawn = RandomByPercent(50);
                if (isSpawn)
                {
                    bool isBig = RandomByPercent(50);
                    if (isBig)
                    {
                        SpawnBigObject(roadId);
                    }
                    else
                    {
                        SpawnSmallObject(roadId, true);
                        SpawnSmallObject(roadId, false);
                    }
                }
            }
            else
            {
                // Shorter spans get two small attempts, one per side, each spawning only 30% of
                // the time.
                SpawnSmallObject(roadId, true);
                SpawnSmallObject(roadId, false);
            }
        }
        else
        {
            // Inside a section, only this road's own height counts.
            float delta = allRoads[roadId].LastRoadPos.y - allRoads[roadId].LastObjectPos.y;
            if (delta < GSetting.SmallEnviItemHeight)
            {
                return;
            }
            //
            if (allRoads[roadId].CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START || allRoads[roadId].CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END)
            {
                // Section marker roads are skipped and mark the span used.
                loadedEnviId = roadId;
                return;
            }
            //
            bool isSpawn = RandomByPercent(50);
            if (!isSpawn)
            {
                return;
            }
            //
            if (allRoads[roadId].CurrAction == GEnum.RoadType.BOTTOM_UP)
            {
                // Only straight roads get lotus items here. Near the centre, where |start x| <
                // SmallEnviItemWidth, each side independently gets one with 50% chance, between
                // the screen edge and the road.
                if (Mathf.Abs(allRoads[roadId].LastObjectPos.x) < GSetting.SmallEnviItemWidth)//Small line
                {
                    float absX = Mathf.Abs(allRoads[roadId].LastObjectPos.x);
                    bool isLeftSpawn = RandomByPercent(50);
                    if (isLeftSpawn)
                    {
                        float lotusY = FloadRandom(allRoads[roadId].LastObjectPos.y + GSetting.SmallEnviItemHeight / 2f,
                                                   allRoads[roadId].LastRoadPos.y - GSetting.SmallEnviItemHeight / 2f);
                        // The left x range runs from -GenerateMaxX to just left of the road's
                        // side, keeping StraightLineHeight plus half an item width of clearance.
                        float lotusX = FloadRandom(-GSetting.GenerateMaxX, -absX - GSetting.StraightLineHeight - GSetting.SmallEnviItemWidth / 2f);
                        LoadAnimatedLotusItem(new Vector3(lotusX, lotusY, 0f), roadId, 0);
                    }
                    bool isRightSpawn = RandomByPercent(50);
                    if (isRightSpawn)
                    {
                        float lotusY = FloadRandom(allRoads[roadId].LastObjectPos.y + GSetting.SmallEnviItemHeight / 2f,
                                                   allRoads[roadId].LastRoadPos.y - GSetting.SmallEnviItemHeight / 2f);
                        float lotusX = FloadRandom(absX + GSetting.StraightLineHeight + GSetting.SmallEnviItemWidth / 2f, GSetting.GenerateMaxX);
                        LoadAnimatedLotusItem(new Vector3(lotusX, lotusY, 0f), roadId, 0);
                    }
                }
                else
                {
                    // Away from the centre, half the time a single lotus goes at x 0. Otherwise a
                    // side pair is tried, but only when the gap to GenerateMaxX exceeds an item
                    // width.
                    bool isCenter = RandomByPercent(50);
                    if (isCenter)
                    {
                        float lotusY = FloadRandom(allRoads[roadId].LastObjectPos.y + GSetting.SmallEnviItemHeight / 2f,
                                                   allRoads[roadId].LastRoadPos.y - GSetting.SmallEnviItemHeight / 2f);
                        float lotusX = 0f;
                        LoadAnimatedLotusItem(new Vector3(lotusX, lotusY, 0f), roadId, 0);
                    }
                    else
                    {
                        float absX = Mathf.Abs(allRoads[roadId].LastObjectPos.x);
                        if (GSetting.GenerateMaxX - absX > GSetting.SmallEnviItemWidth)
                        {
                            bool isLeftSpawn = RandomByPercent(50);
                            if (isLeftSpawn)
                            {
                                float lotusY = FloadRandom(allRoads[roadId].LastObjectPos.y + GSetting.SmallEnviItemHeight / 2f,
                                                           allRoads[roadId].LastRoadPos.y - GSetting.SmallEnviItemHeight / 2f);
                                float lotusX = FloadRandom(-GSetting.GenerateMaxX, -absX - GSetting.StraightLineHeight - GSetting.SmallEnviItemWidth / 2f);
                                LoadAnimatedLotusItem(new Vector3(lotusX, lotusY, 0f), roadId, 0);
                            }
                            bool isRightSpawn = RandomByPercent(50);
                            if (isRightSpawn)
                            {
                                float lotusY = FloadRandom(allRoads[roadId].LastObjectPos.y + GSetting.SmallEnviItemHeight / 2f,
                                                           allRoads[roadId].LastRoadPos.y - GSetting.SmallEnviItemHeight / 2f);
                                float lotusX = FloadRandom(absX + GSetting.StraightLineHeight + GSetting.SmallEnviItemWidth / 2f,
                                                           GSetting.GenerateMaxX);
                                LoadAnimatedLotusItem(new Vector3(lotusX, lotusY, 0f), roadId, 0);
                            }
                        }
                    }
                }
            }
            // Marks this road as decorated even when the rolls placed nothing.
            loadedEnviId = roadId;
        }
    }

    /// <summary>
    /// Places one big animated object on one side of the road span and one small-object attempt on
    /// the other side. The cursor always moves to roadId.
    /// </summary>
    private void SpawnBigObject(int roadId)//2road
    {
        float minX = allRoads[roadId].LastRoadPos.x;
        float maxX = allRoads[roadId].LastRoadPos.x;
        // If the previous road is still undecorated, the span covers both roads: the x limits
        // include its ends, and y starts at its start.
        if (loadedEnviId < roadId - 1)
        {
            if (allRoads[roadId - 1].LastObjectPos.x < minX)
            {
                minX = allRoads[roadId - 1].LastObjectPos.x;
            }
            if (allRoads[roadId - 1].LastRoadPos.x < minX)
            {
                minX = allRoads[roadId - 1].LastRoadPos.x;
            }
            if (allRoads[roadId - 1].LastObjectPos.x > maxX)
            {
                maxX = allRoads[roadId - 1].LastObjectPos.x;
            }
            if (allRoads[roadId].LastObjectPos.x > maxX)
            {
                maxX = allRoads[roadId].LastObjectPos.x;
            }
            if (allRoads[roadId].LastRoadPos.x > maxX)
            {
                maxX = allRoads[roadId].LastRoadPos.x;
            }
        }
        else
        {
            if (allRoads[roadId].LastObjectPos.x < minX)
            {
                minX = allRoads[roadId].LastObjectPos.x;
            }
            if (allRoads[roadId].LastObjectPos.x > maxX)
            {
                maxX = allRoads[roadId].LastObjectPos.x;
            }
            if (allRoads[roadId].LastRoadPos.x > maxX)
            {
                maxX = allRoads[roadId].LastRoadPos.x;
            }
        }
        //
        float objX = 0f;
        float objY = 0f;

        // The y range keeps the whole object, BigEnviItemHeight tall, inside the span.
        if (loadedEnviId < roadId - 1)
        {
            objY = FloadRandom(allRoads[roadId - 1].LastObjectPos.y + GSetting.BigEnviItemHeight / 2f,
                               allRoads[roadId].LastRoadPos.y - GSetting.BigEnviItemHeight / 2f);
        }
        else
        {
            objY = FloadRandom(allRoads[roadId].LastObjectPos.y + GSetting.BigEnviItemHeight / 2f,
                               allRoads[roadId].LastRoadPos.y - GSetting.BigEnviItemHeight / 2f);
        }

        bool isLeftDraw = false;
        // A left big object pairs with a right small attempt, and the reverse.
        isLeftDraw = RandomByPercent(50);
        //
        if (isLeftDraw)
        {
            SpawnSmallObject(roadId, false);
            // Left x runs from -GenerateMaxX − W/2 to minX − StraightLineHeight − W/2, with W the
            // big item width. The right side mirrors this from maxX.
            objX = FloadRandom(-GSetting.GenerateMaxX - GSetting.BigEnviItemWidth / 2f,
                               minX - GSetting.StraightLineHeight - GSetting.BigEnviItemWidth / 2f);
        }
        else
        {
            SpawnSmallObject(roadId, true);
            objX = FloadRandom(maxX + GSetting.StraightLineHeight + GSetting.BigEnviItemWidth / 2f,
                               GSetting.GenerateMaxX + GSetting.BigEnviItemWidth / 2f);
        }
        LoadAnimatedBigItem(new Vector3(objX, objY, 0f), roadId, 0);
        loadedEnviId = roadId;
    }

    /// <summary>
    /// Tries to place one small decoration on one side of road roadId with 30% chance. loadedEnviId
    /// moves to roadId only when something is actually spawned.
    /// </summary>
    private void SpawnSmallObject(int roadId, bool isLeft)
    {
        //
        bool isSpawn = false;
        if (isLeft)
        {
            bool isSmallRandom = RandomByPercent(30);
            if (isSmallRandom)
            {
                float objY = 0f;
                float yMin = allRoads[roadId].LastObjectPos.y + GSetting.SmallEnviItemHeight / 2f;
                float yMax = allRoads[roadId].LastRoadPos.y - GSetting.SmallEnviItemHeight / 2f;
                // If the road is shorter in y than SmallEnviItemHeight, the y range is inverted,
                // so the midpoint is used instead.
                if (yMin > yMax)
                {
                    objY = allRoads[roadId].LastObjectPos.y + (allRoads[roadId].LastRoadPos.y - allRoads[roadId].LastObjectPos.y) / 2f;
                }
                else
                {
                    objY = FloadRandom(yMin, yMax);
                }
                //
                Vector3 currPos = allRoads[roadId].LastRoadPos;
                // currPos is the road's midpoint, which the x range keeps clear of.
                currPos.x = allRoads[roadId].LastObjectPos.x + (allRoads[roadId].LastRoadPos.x - allRoads[roadId].LastObjectPos.x) / 2f;
                currPos.y = allRoads[roadId].LastObjectPos.y + (allRoads[roadId].LastRoadPos.y - allRoads[roadId].LastObjectPos.y) / 2f;
                //
                float minLeftX = -GSetting.GenerateMaxX - GSetting.SmallEnviItemWidth / 2f;
                float maxLeftX = 0f;
                // Straight roads keep half an item width of clearance, diagonal ones a full width.
                // Example: GenerateMaxX 3, width 1, StraightLineHeight 0.5 and a straight midpoint
                // at x 0.4 give left x in [-3.5, -0.6].
                if (allRoads[roadId].CurrAction == GEnum.RoadType.BOTTOM_UP)
                {
                    maxLeftX = currPos.x - GSetting.StraightLineHeight - GSetting.SmallEnviItemWidth / 2f;
                }
                else
                {
                    maxLeftX = currPos.x - GSetting.StraightLineHeight - GSetting.SmallEnviItemWidth;
                }
                //
                float objX = FloadRandom(minLeftX, maxLeftX);
                //
                bool isAnimated = RandomByPercent(50);
                // Half of the placements are animated lotus items and half are static small items.
                if (isAnimated)
                {
                    LoadAnimatedLotusItem(new Vector3(objX, objY, 0f), roadId, 0);
                }
                else
                {
                    LoadSmallEnviItem(new Vector3(objX, objY, 0f), roadId, 0);
                }

                isSpawn = true;
            }
        }
        else
        {
            bool isSmallRandom = RandomByPercent(30);
            if (isSmallRandom)
            {
                float objY = 0f;
                float yMin = allRoads[roadId].LastObjectPos.y + GSetting.SmallEnviItemHeight / 2f;
                float yMax = allRoads[roadId].LastRoadPos.y - GSetting.SmallEnviItemHeight / 2f;
                if (yMin > yMax)
                {
                    objY = allRoads[roadId].LastObjectPos.y + (allRoads[roadId].LastRoadPos.y - allRoads[roadId].LastObjectPos.y) / 2f;
                }
                else
                {
                    objY = FloadRandom(yMin, yMax);
                }
                //
                Vector3 currPos = allRoads[roadId].LastRoadPos;
                currPos.x = allRoads[roadId].LastObjectPos.x + (allRoads[roadId].LastRoadPos.x - allRoads[roadId].LastObjectPos.x) / 2f;
                currPos.y = allRoads[roadId].LastObjectPos.y + (allRoads[roadId].LastRoadPos.y - allRoads[roadId].LastObjectPos.y) / 2f;
                //
                float minLeftX = 0f;
                float maxLeftX = GSetting.GenerateMaxX + GSetting.SmallEnviItemWidth / 2f;
                if (allRoads[roadId].CurrAction == GEnum.RoadType.BOTTOM_UP)
                {
                    minLeftX = currPos.x + GSetting.StraightLineHeight + GSetting.SmallEnviItemWidth / 2f;
                }
                else
                {
                    minLeftX = currPos.x + GSetting.StraightLineHeight + GSetting.SmallEnviItemWidth;
                }
                //
                float objX = FloadRandom(minLeftX, maxLeftX);
                //
                bool isAnimated = RandomByPercent(50);
                if (isAnimated)
                {
                    LoadAnimatedLotusItem(new Vector3(objX, objY, 0f), roadId, 0);
                }
                else
                {
                    LoadSmallEnviItem(new Vector3(objX, objY, 0f), roadId, 0);
                }
                isSpawn = true;
            }
        }
        // Only a real spawn marks the road as decorated, so a failed roll leaves the span open.
        if (isSpawn)
        {
            loadedEnviId = roadId;
        }
    }

    //
    public void LoadHoldRoadItem(Vector3 pos, GEnum.RoadType roadType)
    {
        // Spawns one hold piece at pos. Straight uses road_7, diagonals use road_8, and up-left
        // mirrors road_8 with a 180 degree turn about y.
        HoldRoadItem obj = ObjectPoolExtensions.Spawn<HoldRoadItem>(holdItemPrefab);
        obj.name = "hold-road";
        obj.transform.parent = this.transform;
        obj.transform.position = pos;
        // Rotation is reset before the up-left case may mirror it, so the flip applies only to
        // UP_LEFT.
        obj.transform.localRotation = Quaternion.identity;

        // The pooled object must carry a SpriteRenderer.
        SpriteRenderer spr = obj.gameObject.GetComponent<SpriteRenderer>();
        if (roadType == GEnum.RoadType.BOTTOM_UP)
        {
            spr.sprite = road_7;
        }
        else if (roadType == GEnum.RoadType.UP_RIGHT)
        {
            spr.sprite = road_8;
        }
        else if (roadType == GEnum.RoadType.UP_LEFT)
        {
            spr.sprite = road_8;
            obj.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
        }

        allHoldRoadItems.Add(obj);
    }

    /// <summary>
    /// Spawns the piece for a second-lane entry. The second parameter only feeds the piece's name.
    /// </summary>
    private void LoadSecondRoad(RoadInfo roadInfo, int subId)
    {
        MapObject obj = ObjectPoolExtensions.Spawn<MapObject>(itemPrefab);
        obj.roadInfo = roadInfo;
        obj.transform.parent = this.transform;
        obj.transform.localScale = Vector3.one;
        // The name suffix is the section index plus one, so it never clashes with a main-lane
        // piece's _0.
        obj.name = roadInfo.Id.ToString() + "_" + (subId + 1).ToString();
        obj.Init();

        allItems.Add(obj);
    }

    /// <summary>
    /// Recycles the oldest spawned piece, main or second lane. allItems must not be empty.
    /// </summary>
    public void RemoveRoadItem()
    {
        ObjectPoolExtensions.Recycle<MapObject>(allItems[0]);
        allItems.RemoveAt(0);
    }

    //
    public void LoadAnimatedLotusItem(Vector3 pos, int roadId, int subId)
    {
        // rd in [30, 60) picks prefab 1, rd above 60 picks prefab 2, and any other value picks
        // prefab 0, so lotusPrefabs needs at least three entries.
        int id = 0;
        int rd = UnityEngine.Random.RandomRange(0, 100);
        if (rd >= 30 && rd < 60)
        {
            id = 1;
        }
        else if (rd > 60)
        {
            id = 2;
        }
        //
        LotusItem lotusItem = ObjectPoolExtensions.Spawn<LotusItem>(lotusPrefabs[id]);
        GameObject item = lotusItem.gameObject;
        item.transform.position = pos;
        item.name = "animated_lotus_" + roadId.ToString() + "_" + subId.ToString();
        item.transform.parent = EnviParent;
        // The prefab must have a child named Hoa carrying a SkeletonAnimation.
        SkeletonAnimation anim = item.transform.Find("Hoa").gameObject.GetComponent<SkeletonAnimation>();
        // Loops one of two animations on track 0, chosen 50/50.
        bool animR = RandomByPercent(50);
        if (animR)
        {
            anim.state.SetAnimation(0, "dung_yen", true);
        }
        else
        {
            anim.state.SetAnimation(0, "rung", true);
        }

        //
        allLotusItems.Add(lotusItem);
    }

    /// <summary>
    /// Same prefab choice as LoadAnimatedLotusItem, applied to bigObjPrefabs.
    /// </summary>
    public void LoadAnimatedBigItem(Vector3 pos, int roadId, int subId)
    {
        int id = 0;
        int rd = UnityEngine.Random.RandomRange(0, 100);
        if (rd >= 30 && rd < 60)
        {
            id = 1;
        }
        else if (rd > 60)
        {
            id = 2;
        }
        //
        BigObjItem lotusItem = ObjectPoolExtensions.Spawn<BigObjItem>(bigObjPrefabs[id]);
        GameObject item = lotusItem.gameObject;
        item.transform.position = pos;
        item.name = "animated_big_" + roadId.ToString() + "_" + subId.ToString();
        item.transform.parent = EnviParent;
        //
        allBigObjItems.Add(lotusItem);
        // Sorting order falls as roadId rises, so objects of earlier roads draw over later ones.
        // Example: with 100 roads, road 10 gets 90 and road 50 gets 50.
        item.GetComponent<MeshRenderer>().sortingOrder = allRoads.Count - roadId;

    }

    /// <summary>
    /// Spawns a static small decoration with a random tint and a random sprite from smallEnviSprs.
    /// </summary>
    public void LoadSmallEnviItem(Vector3 pos, int roadId, int subId)
    {
        SmallEnviItem obj = ObjectPoolExtensions.Spawn<SmallEnviItem>(smallEnviPrefab);
        obj.transform.position = pos;
        obj.name = "smallEnvi_" + roadId.ToString() + "_" + subId.ToString();
        obj.transform.parent = EnviParent;
        //
        bool isYellow = RandomByPercent(50);
        // Tint is cyan or yellow, 50/50.
        if (isYellow)
        {
            obj.SetColorEffect(Color.cyan);
        }
        else
        {
            obj.SetColorEffect(Color.yellow);
        }
        //
        float rdSprite = UnityEngine.Random.RandomRange(0f, smallEnviSprs.Count * 10f - 1);
        // A float in [0, n × 10 − 1], divided by 10 and truncated, gives 0 to n − 1. Example: six
        // sprites give 0 to 5.9, so indices 0 to 5.
        int idSpr = (int)(rdSprite / 10f);
        obj.SetSprite(smallEnviSprs[idSpr]);
        allSmallEnviItems.Add(obj);
    }

    public void LoadBigEnviItem(Vector3 pos, int roadId, int subId)
    {
        BigEnviItem obj = ObjectPoolExtensions.Spawn<BigEnviItem>(bigEnviPrefab);
        obj.transform.position = pos;
        obj.name = "bigEnvi_" + roadId.ToString() + "_" + subId.ToString();
        obj.transform.parent = EnviParent;
        //
        bool isYellow = RandomByPercent(50);
        if (isYellow)
        {
            obj.SetColorEffect(Color.cyan);
        }
        else
        {
            obj.SetColorEffect(Color.yellow);
        }
        //
        float rdSprite = UnityEngine.Random.RandomRange(0, bigEnviSprs.Count * 10 - 1);
        // This uses integer Range, whose top is exclusive. Two sprites give 0 to 18, so index 0 or
        // 1.
        int idSpr = (int)(rdSprite / 10f);
        obj.SetSprite(bigEnviSprs[idSpr]);
        allBigEnviItems.Add(obj);
    }
    #endregion

    /// <summary>
    /// Loads the style's road and shadow sprites from the atlas by name and appends the decoration
    /// sprites. It must run before LoadHoldRoadItem or any decoration spawn uses them.
    /// </summary>
    public void ReadRoadSprite(int roadStypeId)
    {
        road_1 = UISupport.Instance.objectAtlas.GetSprite("road_" + roadStypeId.ToString() + "_1");
        road_2 = UISupport.Instance.objectAtlas.GetSprite("road_" + roadStypeId.ToString() + "_2");
        road_3 = UISupport.Instance.objectAtlas.GetSprite("road_" + roadStypeId.ToString() + "_3");
        road_4 = UISupport.Instance.objectAtlas.GetSprite("road_" + roadStypeId.ToString() + "_4");
        road_5 = UISupport.Instance.objectAtlas.GetSprite("road_" + roadStypeId.ToString() + "_5");
        road_6 = UISupport.Instance.objectAtlas.GetSprite("road_" + roadStypeId.ToString() + "_6");
        road_7 = UISupport.Instance.objectAtlas.GetSprite("road_" + roadStypeId.ToString() + "_7");
        road_8 = UISupport.Instance.objectAtlas.GetSprite("road_" + roadStypeId.ToString() + "_8");
        //
        shadow_1 = UISupport.Instance.objectAtlas.GetSprite("shadow_" + roadStypeId.ToString() + "_1");
        shadow_2 = UISupport.Instance.objectAtlas.GetSprite("shadow_" + roadStypeId.ToString() + "_2");
        shadow_3 = UISupport.Instance.objectAtlas.GetSprite("shadow_" + roadStypeId.ToString() + "_3");
        //
        for (int i = 1; i <= 6; i++)
        {
            // Appends rather than replaces, so the lists grow with each call.
            smallEnviSprs.Add(UISupport.Instance.objectAtlas.GetSprite("small_" + i.ToString()));
        }
        for (int i = 1; i <= 2; i++)
        {
            bigEnviSprs.Add(UISupport.Instance.objectAtlas.GetSprite("big_" + i.ToString()));
        }
    }

    /// <summary>
    /// Starts the MIDI read; isLoadMidiDone signals when it has finished.
    /// </summary>
    public void ReadMidiFile(string path)
    {
        StartCoroutine(_ReadMidiFile(path));
    }

    /// <summary>
    /// Reads the chart synchronously. It skips the first line, then parses ID, Type1 and Type2 from
    /// the first three comma-separated fields of every other line.
    /// </summary>
    public void ReadCSVFile(string path)
    {
        allCSVItems = new List<CSVItem>();
        try
        {
            using (StreamReader stream = new StreamReader(path))
            {
                string line;
                int rowId = 0;
                while ((line = stream.ReadLine()) != null)
                {
                    var rows = line.Split(',');
                    // Row 0 is the header and is not parsed.
                    if (rowId != 0)
                    {
                        CSVItem item = new CSVItem();
                        item.ID = int.Parse(rows[0]);
                        item.Type1 = int.Parse(rows[1]);
                        item.Type2 = int.Parse(rows[2]);
                        allCSVItems.Add(item);
                    }
                    rowId++;
                }
            }
        }
        catch (Exception e)
        {
            // A read or parse error is logged and the rows read so far are kept.
            Debug.Log(e.Message);
        }

        Debug.Log("CSV File : " + allCSVItems.Count.ToString() + " notes");

        // Set even after an error, so generation can start with a partial chart.
        isLoadCSVDone = true;
    }

    public GameObject GetRoadById(int roadId, int subId)
    {
        string data = roadId.ToString() + "_" + subId.ToString();
        // Looks up a spawned piece by its name, roadId_subId, where subId 0 is the main lane. The
        // piece must exist under this transform.
        return transform.Find(data).gameObject;
    }

    /// <summary>
    /// Destroys every active object carrying the given tag.
    /// </summary>
    public void DestroyGOByTag(string tag)
    {
        GameObject[] gos;
        gos = GameObject.FindGameObjectsWithTag(tag);
        if (gos.Length >= 1)
        {
            for (int i = 0; i < gos.Length; i++)
            {
                Destroy(gos[i]);
            }
        }
    }

    /// <summary>
    /// Returns a vector of the given length along a road type. Any type other than the two
    /// diagonals is treated as straight.
    /// </summary>
    public Vector3 ConvertDistanceToVector(float distance, GEnum.RoadType roadType)
    {
        if (roadType == GEnum.RoadType.UP_RIGHT)
        {
            return dirUpRight * distance;
        }
        if (roadType == GEnum.RoadType.UP_LEFT)
        {
            return dirUpLeft * distance;
        }
        return dirBottomUp * distance;
    }

    /// <summary>
    /// Converts 0–255 channels to the 0–1 range. Example: (255, 128, 0, 255) gives (1, about 0.5,
    /// 0, 1).
    /// </summary>
    public Color GetRGBColor(float R, float G, float B, float A)
    {
        return new Color(R / 255f, G / 255f, B / 255f, A / 255f);
    }

    /// <summary>
    /// Spawns wave effect 0, 1 or 2 at exPos under FXParent. waveId must be one of these values.
    /// </summary>
    public void ExploreById(int waveId, Vector3 exPos)
    {
        AutoDestroyObject obj = null;
        switch (waveId)
        {
            case 0:
                obj = ObjectPoolExtensions.Spawn<AutoDestroyObject>(exWavePrefab_0);
                obj.transform.position = exPos;
                break;
            case 1:
                obj = ObjectPoolExtensions.Spawn<AutoDestroyObject>(exWavePrefab_1);
                obj.transform.position = exPos;
                break;
            case 2:
                obj = ObjectPoolExtensions.Spawn<AutoDestroyObject>(exWavePrefab_2);
                obj.transform.position = exPos;
                break;
            default:
                break;
        }
        // Reparenting happens after the position is set.
        obj.transform.parent = FXParent;
        obj.InitParticle();
    }

    /// <summary>
    /// Loads the Perfect prefab from Resources on each call, sets its sprite and animates it out
    /// over one second.
    /// </summary>
    public void SpawnPerfect(Vector3 pos, Sprite spr)
    {
        GameObject obj = Instantiate(Resources.Load("Prefabs/Perfect"), pos, Quaternion.identity) as GameObject;
        obj.GetComponent<SpriteRenderer>().sprite = spr;
        StartCoroutine(_SpawnPerfect(obj, 1f));
    }

    /// <summary>
    /// Grows the object from scale 1 to 5 while fading alpha from 1 to 0, then destroys it. A timer
    /// of 0 or less destroys it at once.
    /// </summary>
    IEnumerator _SpawnPerfect(GameObject item, float timer)
    {
        item.transform.localScale = Vector3.one;
        SpriteRenderer spr = item.GetComponent<SpriteRenderer>();
        Color cl = spr.color;
        if (timer > 0)
        {
            float t = 0;
            // The step is fixed from smoothDeltaTime when the coroutine starts, so the duration
            // follows the frame time at that moment. Example: 0.016 s with a timer of 1 gives
            // about 63 frames.
            float delta = Time.smoothDeltaTime / timer;
            while (t < 1)
            {
                t += delta;
                float scaleValue = Mathf.Lerp(1f, 5f, t);
                item.transform.localScale = Vector3.one * scaleValue;
                float alphaValue = Mathf.Lerp(1f, 0f, t);
                cl.a = alphaValue;
                spr.color = cl;
                yield return null;
            }
        }
        Destroy(item);
    }

    IEnumerator _ReadMidiFile(string path)
    {
        Debug.Log(path);
        if (!System.IO.File.Exists(path))
        {
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(_ReadMidiFile(path));
        }
        else
        {
            path = "file://" + path;
            Uri uri = new Uri(path);
            WWW www = new WWW(uri.AbsoluteUri);
            yield return www;
            if (www.error != null)
            {
                // On error the done flag is never set, so generation never starts.
                Debug.Log(www.error);
            }
            else
            {
                // Keeps the first note, then every note more than 0.05 s after the previous raw
                // note. Example: 1.00, 1.00, 1.03, 1.20 keep 1.00 and 1.20.
                midiNotesNotFilter = MidiReader.Read(www.bytes);
                midiNotes = new List<MidiNote>();
                for (int i = 0; i < midiNotesNotFilter.Count; i++)
                {
                    if (i == 0)
                    {
                        midiNotes.Add(midiNotesNotFilter[i]);
                    }
                    if (i != 0)
                    {
                        if (midiNotesNotFilter[i].time != midiNotesNotFilter[i - 1].time)
                        {
                            // Compares against the previous raw note, not the previous kept one. A
                            // tight chain can therefore drop several notes in a row.
                            if (midiNotesNotFilter[i].time - midiNotesNotFilter[i - 1].time > 0.05f)
                            {
                                midiNotes.Add(midiNotesNotFilter[i]);
                            }
                        }
                    }
                }

                Debug.Log("Midi File : " + midiNotes.Count.ToString() + " notes");
                //
                isLoadMidiDone = true;
            }
        }
    }

    IEnumerator _ReadCSVFile(string path)
    {
        Debug.Log(path);
        if (!System.IO.File.Exists(path))
        {
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(_ReadCSVFile(path));
        }
        else
        {
            path = "file://" + path;
            WWW www = new WWW(path);
            yield return www;
            if (www.error != null)
            {
                Debug.Log(www.error);
            }
            else
            {
                string text = www.text;
                Debug.Log(text);
                isLoadCSVDone = true;
            }
        }
    }

    #region RandomReplace
    /// <summary>
    /// True when a roll of 0–99 falls below percent. Example: 30 gives true for rolls 0–29. Percent
    /// 0 or less never returns true, and 100 or more always does.
    /// </summary>
    public bool RandomByPercent(int percent)
    {
        int rd = UnityEngine.Random.RandomRange(0, 100);
        if (rd < percent)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Random float between min and max. Both bounds are multiplied by 100 for the call and the
    /// result is divided back.
    /// </summary>
    public float FloadRandom(float min, float max)
    {
        return UnityEngine.Random.RandomRange(min * 100f, max * 100f) / 100f;
    }
    #endregion

    /// <summary>
    /// Adds a trail as a child of the player, named Tale so that RemoveTale can find it.
    /// </summary>
    public void AddTale(GameObject player)
    {
        GameObject tale = Instantiate(trailTale, player.transform);
        tale.name = "Tale";
    }

    /// <summary>
    /// Detaches each child named Tale. A child with AutoDestroyObject moves under FXParent and
    /// InitTale is called on it; a child without that component stays where it is.
    /// </summary>
    public void RemoveTale(GameObject player)
    {
        foreach (Transform child in player.transform)
        {
            if (child.name == "Tale")
            {
                AutoDestroyObject taleChild = child.gameObject.GetComponent<AutoDestroyObject>();
                // Only children with this component are released.
                if (taleChild)
                {
                    taleChild.transform.parent = FXParent;
                    taleChild.InitTale();
                }
            }
        }
    }
}
