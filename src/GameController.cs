/*
 * Runs one level of a music-timed road game. It loads the level's MIDI, CSV and MP3 through
 * MapController and SuperpoweredSDK, then waits in Update until both the music and the map report
 * done before it lays out the progress bar and the end marker. After that, touches drive play: the
 * first tap starts, continues or replays a run depending on playType, later taps start a hold or
 * change the main player's move, and lifting the finger ends a hold. PlayerController instances
 * call back into the teleport, two-line, hole, wall, star and end-of-road handlers, which move
 * players between road lists and end the run. When one of two lines dies, these handlers hand
 * MainPlayer to the survivor. Continue and play-again rebuild players, map display and music
 * position from the lastDoneRoad checkpoint fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// MonoBehaviour that other scripts reach through the static Instance.
/// </summary>
public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake only while still null, so a second GameController never replaces the first.
    /// </summary>
    public static GameController Instance;
    /// <summary>
    /// True while a run is active; TouchHandle treats false (with InitDone) as "the next tap starts
    /// a run".
    /// </summary>
    [HideInInspector]
    public bool isPlaying;
    public GameObject playerPrefab;
    /// <summary>
    /// Every controller created by CreatePlayer, including MainPlayer; a second entry exists while
    /// a two-line section runs.
    /// </summary>
    [HideInInspector]
    public List<PlayerController> ListPlayer;
    /// <summary>
    /// The controller that taps steer; reassigned by the two-line end, hole and wall handlers when
    /// the current one dies.
    /// </summary>
    [HideInInspector]
    public PlayerController MainPlayer;
    [HideInInspector]
    public bool isLoadMusicDone;
    /// <summary>
    /// This class only reads and clears this flag; Update needs it true together with
    /// isLoadMusicDone to finish init.
    /// </summary>
    [HideInInspector]
    public bool isLoadMapDone;
    [HideInInspector]
    public bool InitDone;
    /// <summary>
    /// Set when a hold begins (by tap or by continuing on a HOLD road) and cleared on touch release
    /// just before EndHold judges it.
    /// </summary>
    [HideInInspector]
    public bool isHolding;

    /// <summary>
    /// Chooses which start path the next idle tap takes; set to NONE once a run starts, and in NONE
    /// an idle tap does nothing.
    /// </summary>
    GEnum.PlayType playType = GEnum.PlayType.NORMAL;
    public GameObject gameUI;
    GameObject endGameUI;
    Button BtnPlayAgain;
    Button BtnContinue;
    Text LbDieResult;
    /// <summary>
    /// Time.time at run start; on continue it is shifted back so elapsed game time matches the
    /// checkpoint.
    /// </summary>
    [HideInInspector]
    public float startTime;
    float stopTime;
    float stopMusicLength;
    GameObject roadPercent;
    Image roadPercentFill;
    Transform roadPercentPin;
    Transform[] roadPercentStars;
    /// <summary>
    /// Checkpoint road index used by continue; 0 means no checkpoint, and continue then falls back
    /// to play-again.
    /// </summary>
    [HideInInspector]
    public int lastDoneRoadId;
    /// <summary>
    /// Music time of the checkpoint in seconds; continue multiplies it by 1000 for
    /// SuperpoweredSDK.SetPosition.
    /// </summary>
    [HideInInspector]
    public float lastDoneRoadTime;
    [HideInInspector]
    public float lastDoneRoadGameTime;
    /// <summary>
    /// Copied into each new player by CreatePlayer.
    /// </summary>
    [HideInInspector]
    public float playerVelocityMagnitude;
    public int characterId;

    /// <summary>
    /// Loaded from the character atlas as "&lt;characterId&gt;_1", "_2" and "_3".
    /// </summary>
    [HideInInspector]
    public Sprite characterUp;
    [HideInInspector]
    public Sprite characterRight;
    [HideInInspector]
    public Sprite characterLeft;

    public GameObject startPostion;
    public GameObject endPosition;

    [HideInInspector]
    public bool isShowEndGame;
    SkeletonAnimation endAnimation;
    /// <summary>
    /// Set by continue so that the next EarnStar call is swallowed instead of counted.
    /// </summary>
    bool isContinuePlay;
    /// <summary>
    /// Counts deaths that had at least one star; compared against RemoteVariables.MaxContinues in
    /// ShowEndGame.
    /// </summary>
    [HideInInspector]
    public int continueNumber;
    /// <summary>
    /// Stars earned this run, kept between 0 and 3 by EarnStar.
    /// </summary>
    [HideInInspector]
    public int stars;
    [HideInInspector]
    public int scores;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
    // Use this for initialization
    void Start()
    {
        // The list must exist before CreatePlayer, which adds to it.
        ListPlayer = new List<PlayerController>();
        MainPlayer = CreatePlayer(Vector3.zero);
        // Children are found by name, so renaming any of these UI objects makes Find return null
        // and Start throw.
        endGameUI = gameUI.transform.Find("EndGame").gameObject;

        BtnPlayAgain = endGameUI.transform.Find("BtnPlayAgain").gameObject.GetComponent<Button>();
        BtnContinue = endGameUI.transform.Find("BtnContinue").gameObject.GetComponent<Button>();
        BtnPlayAgain.onClick.AddListener(BtnPlayAgain_Click);
        BtnContinue.onClick.AddListener(BtnContinue_Click);
        LbDieResult = endGameUI.transform.Find("DieResult").Find("LbDieResult").gameObject.GetComponent<Text>();
        roadPercent = gameUI.transform.Find("RoadPercent").gameObject;
        roadPercentFill = roadPercent.transform.Find("Fill").gameObject.GetComponent<Image>();
        roadPercentFill.fillAmount = 0;
        roadPercentPin = roadPercent.transform.Find("Pin");
        // The pin starts at y -200, the bottom of the progress bar whose range is -200 to 200.
        Vector3 a = roadPercentPin.localPosition;
        a.y = -200;
        roadPercentPin.localPosition = a;

        roadPercentStars = new Transform[3];
        roadPercentStars[0] = roadPercent.transform.Find("Stars").GetChild(0);
        roadPercentStars[1] = roadPercent.transform.Find("Stars").GetChild(1);
        roadPercentStars[2] = roadPercent.transform.Find("Stars").GetChild(2);

        endAnimation = endPosition.transform.Find("animation").gameObject.GetComponent<SkeletonAnimation>();
        endAnimation.state.SetAnimation(0, "chua_den", true);
        // GameSpeed is reset before LoadMusic, which passes it to SetSpeed.
        GSetting.GameSpeed = 1f;
        LoadGameValue();
        Application.targetFrameRate = 60;

        // The selected level number is used as the base file name of the data files.
        LoadMusic((GSetting.SelectedLevel).ToString());
    }

    // Update is called once per frame
    void Update()
    {
        // Polls every frame until the map and the asynchronously loaded music are both ready.
        if (!InitDone)
        {
            if (!isLoadMusicDone)
            {
                // A result of 0 is taken to mean the music has finished loading.
                int result = SuperpoweredSDK.Instance.LoadMusicResult();
                if (result == 0)
                {
                    isLoadMusicDone = true;
                }
            }

            if (isLoadMusicDone
               && isLoadMapDone)
            {
                // The load flags are cleared once init is done, and InitDone keeps this block from
                // running again.
                InitDone = true;
                isLoadMapDone = false;
                isLoadMusicDone = false;
                InitRoadPercent();
                // Places the end marker half a unit past the last road's end, in that road's
                // direction.
                endPosition.transform.position = MapController.Instance.allRoads[MapController.Instance.allRoads.Count - 1].LastRoadPos + MapController.Instance.ConvertDistanceToVector(0.5f, MapController.Instance.allRoads[MapController.Instance.allRoads.Count - 1].CurrAction);
                UISupport.Instance.LoadLevelDone();
            }
        }
        // A new touch is ignored while a UI element is selected; the return leaves Update, so the
        // release check below is also skipped that frame.
        if (Input.touchCount > 0
        && Input.GetTouch(0).phase == TouchPhase.Began)
        {
            UnityEngine.EventSystems.EventSystem eventSystem = UnityEngine.EventSystems.EventSystem.current;
            if (eventSystem.currentSelectedGameObject != null)
            {
                return;
            }

            TouchHandle();
        }

        if (Input.touchCount > 0
        && Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            UnityEngine.EventSystems.EventSystem eventSystem = UnityEngine.EventSystems.EventSystem.current;
            if (eventSystem.currentSelectedGameObject != null)
            {
                return;
            }

            if (isHolding)
            {
                isHolding = false;
                EndHold();
            }
        }
    }

    /// <summary>
    /// Loads level "1" after a three-second wait.
    /// </summary>
    IEnumerator TestPlay()
    {
        yield return new WaitForSeconds(3f);
        LoadMusic("1");
    }

    /// <summary>
    /// Sets the background sprite, the three character sprites and the road and background colours
    /// used by MapController.
    /// </summary>
    void LoadGameValue()
    {
        MapController.Instance.backgroundSprite = UISupport.Instance.objectAtlas.GetSprite("background_" + GSetting.BackgroundId.ToString());
        characterUp = UISupport.Instance.characterAtlas.GetSprite(characterId.ToString() + "_1");
        characterRight = UISupport.Instance.characterAtlas.GetSprite(characterId.ToString() + "_2");
        characterLeft = UISupport.Instance.characterAtlas.GetSprite(characterId.ToString() + "_3");
        MapController.Instance.roadDefaultColor = MapController.Instance.GetRGBColor(108f, 0f, 255, 255f);
        MapController.Instance.roadShadowColor = MapController.Instance.GetRGBColor(67f, 6f, 186, 255f);
        MapController.Instance.roadHoldColor = MapController.Instance.GetRGBColor(255f, 84f, 208, 0f);
        MapController.Instance.backgroundColor = MapController.Instance.GetRGBColor(0f, 192f, 255f, 255f);
    }

    /// <summary>
    /// The MIDI, CSV and MP3 share one base name under the persistent Data folder. The map files
    /// are read in this call, while music loading is polled in Update.
    /// </summary>
    public void LoadMusic(string fileName)
    {
        Debug.Log("Load Music");
        MapController.Instance.ReadRoadSprite(GSetting.RoadStyleId);
        MapController.Instance.ReadMidiFile(GetPersistentPath() + "Data/" + fileName + ".mid");
        MapController.Instance.ReadCSVFile(GetPersistentPath() + "Data/" + fileName + ".csv");
        SuperpoweredSDK.Instance.LoadMusic(GetPersistentPath() + "Data/" + fileName + ".mp3", false, false);
        SuperpoweredSDK.Instance.SetSpeed(GSetting.GameSpeed);
    }

    /// <summary>
    /// The "PlayerControl" tag lets play-again and continue remove every player object with
    /// DestroyGOByTag.
    /// </summary>
    public PlayerController CreatePlayer(Vector3 pos)
    {
        GameObject playerObj = Instantiate(playerPrefab, pos, Quaternion.identity);
        playerObj.tag = "PlayerControl";
        PlayerController playerCtrl = playerObj.GetComponent<PlayerController>();
        playerCtrl.Init();
        playerCtrl.playerVelocityMagnitude = playerVelocityMagnitude;
        MapController.Instance.AddTale(playerObj);
        ListPlayer.Add(playerCtrl);
        return playerCtrl;
    }

    /// <summary>
    /// Destroys the player's object after a delay; the coroutine checks that the object still
    /// exists before destroying it.
    /// </summary>
    public void DestroyPlayer(PlayerController player, float sec)
    {
        StartCoroutine(_DestroyPlayer(player, sec));
    }
    IEnumerator _DestroyPlayer(PlayerController player, float sec)
    {
        yield return new WaitForSeconds(sec);
        if (player)
        {
            Destroy(player.gameObject);
        }
    }

    /// <summary>
    /// Mirrors the main player's move onto every other player. Left and right are swapped, while up
    /// and jump pass through unchanged, so a right turn on the main line becomes a left turn on the
    /// second line.
    /// </summary>
    public void OnChangeMove(GEnum.PlayerAction playerAction, bool isPerfect)
    {
        GEnum.PlayerAction opAction = GEnum.PlayerAction.MOVE_UP;
        switch (playerAction)
        {
            case GEnum.PlayerAction.MOVE_UP:
            opAction = GEnum.PlayerAction.MOVE_UP;
            break;
            case GEnum.PlayerAction.TURN_RIGHT:
            opAction = GEnum.PlayerAction.TURN_LEFT;
            break;
            case GEnum.PlayerAction.TURN_LEFT:
            opAction = GEnum.PlayerAction.TURN_RIGHT;
            break;
            case GEnum.PlayerAction.JUMP:
            opAction = GEnum.PlayerAction.JUMP;
            break;
            default:
            break;
        }
        for (int i = 0; i < ListPlayer.Count; i++)
        {
            if (ListPlayer[i] != MainPlayer)
            {
                ListPlayer[i].ChangeMoveSecondLine(opAction, isPerfect);
            }
        }
    }

    /// <summary>
    /// Moves the player onto road roadId+1 while keeping how far past the pool it had gone. The new
    /// position is that distance back from the road's LastObjectPos along the road's direction, so
    /// 0.3 units past the pool on an upward road puts it 0.3 below LastObjectPos. Velocity and
    /// rotation are taken from the new road's action.
    /// </summary>
    public void OnPlayerTeleport(PlayerController player, int roadId, Vector3 poolPos)
    {
        // The player is removed from MapController's tale handling before the move and added back
        // afterwards.
        MapController.Instance.RemoveTale(player.gameObject);
        player.currMoveId++;
        player.currVelocity = MapController.Instance.ConvertDistanceToVector(player.playerVelocityMagnitude, MapController.Instance.allRoads[roadId + 1].CurrAction);
        player.ChangePlayerRotation(MapController.Instance.allRoads[roadId + 1].CurrAction);
        Vector3 newPos = MapController.Instance.allRoads[roadId + 1].LastObjectPos;
        float distance = Vector3.Distance(poolPos, player.transform.position);
        Vector3 distanceVec = MapController.Instance.ConvertDistanceToVector(distance, MapController.Instance.allRoads[roadId + 1].CurrAction);
        newPos -= distanceVec;
        player.transform.position = newPos;
        player.rb.velocity = player.currVelocity;
        MapController.Instance.AddTale(player.gameObject);
    }

    /// <summary>
    /// Only subId 0 does anything besides the tale remove and add. It teleports the player onto
    /// allRoads[roadId+1] like OnPlayerTeleport, and it searches the second-road lists for an entry
    /// whose Id is roadId+1.
    /// </summary>
    public void OnPlayerTeleportTwoLineStart(PlayerController player, int roadId, int subId, Vector3 poolPos)
    {
        MapController.Instance.RemoveTale(player.gameObject);
        if (subId == 0)
        {
            bool isHasLine = false;
            int roadLineId = -1;
            int subRoadLineId = -1;
            // The first match wins; the flag breaks the outer loop after the inner break.
            for (int i = 0; i < MapController.Instance.allSecondRoads.Count; i++)
            {
                for (int j = 0; j < MapController.Instance.allSecondRoads[i].Count; j++)
                {
                    if (MapController.Instance.allSecondRoads[i][j].Id == roadId + 1)
                    {
                        roadLineId = i;
                        subRoadLineId = j;
                        isHasLine = true;
                        break;
                    }
                }
                if (isHasLine)
                {
                    break;
                }
            }

            player.currMoveId++;
            Vector3 newPos = MapController.Instance.allRoads[roadId + 1].LastObjectPos;
            float distance = Vector3.Distance(poolPos, player.transform.position);
            Vector3 distanceVec = MapController.Instance.ConvertDistanceToVector(distance, MapController.Instance.allRoads[roadId + 1].CurrAction);
            newPos -= distanceVec;
            player.CalculateMovePos(player.currMoveId);
            player.transform.position = newPos;
            player.ChangePlayerRotation(MapController.Instance.allRoads[roadId + 1].CurrAction);


            // When a matching second line exists, a new player spawns at the same back-offset from
            // that list's first road and runs along the list from index 0.
            if (isHasLine)
            {
                PlayerController newPlayer = CreatePlayer(player.transform.position);
                newPlayer.isTeleport = true;
                newPos = MapController.Instance.allSecondRoads[roadLineId][0].LastObjectPos;
                distanceVec = MapController.Instance.ConvertDistanceToVector(distance, MapController.Instance.allSecondRoads[roadLineId][0].CurrAction);
                newPos -= distanceVec;
                newPlayer.transform.position = newPos;
                newPlayer.SetRoad(MapController.Instance.allSecondRoads[roadLineId]);
                newPlayer.ResetValue();
                newPlayer.CalculateMovePos(0);
                newPlayer.isRunning = true;
                newPlayer.ChangePlayerRotation(MapController.Instance.allSecondRoads[roadLineId][0].CurrAction);
            }
        }
        MapController.Instance.AddTale(player.gameObject);
    }

    /// <summary>
    /// Called when a player leaves a two-line section. If the main player is alive, any other
    /// player arriving here is removed from the list and destroyed; the early return also skips
    /// AddTale. If the main player is dead, the arriving player becomes MainPlayer. Either way
    /// MainPlayer is then put back on allRoads at roadId+1, offset back from the pool distance.
    /// </summary>
    public void OnPlayerTeleportTwoLineEnd(PlayerController player, int roadId, int subId, Vector3 poolPos)
    {
        MapController.Instance.RemoveTale(player.gameObject);
        if (!MainPlayer.isDie)
        {
            if (player != MainPlayer)
            {
                ListPlayer.Remove(player);
                Destroy(player.gameObject);
                return;
            }
        }
        else
        {
            MainPlayer = player;
        }
        MainPlayer.isTeleport = true;
        MainPlayer.currRoad = MapController.Instance.allRoads;
        MainPlayer.currMoveId = roadId;
        MainPlayer.currMoveId++;
        Vector3 newPos = MapController.Instance.allRoads[roadId + 1].LastObjectPos;
        float distance = Vector3.Distance(poolPos, player.transform.position);
        Vector3 distanceVec = MapController.Instance.ConvertDistanceToVector(distance, MapController.Instance.allRoads[roadId + 1].CurrAction);
        newPos -= distanceVec;
        MainPlayer.CalculateMovePos(MainPlayer.currMoveId);
        Debug.Log("Test" + MapController.Instance.allRoads[roadId + 1].CurrAction);
        MainPlayer.transform.position = newPos;
        MainPlayer.ChangePlayerRotation(MapController.Instance.allRoads[roadId + 1].CurrAction);
        MapController.Instance.AddTale(MainPlayer.gameObject);
    }

    /// <summary>
    /// Stops the main player and the music, ends play, and slides the player to the end box over
    /// 0.5 seconds.
    /// </summary>
    public void OnEndRoad()
    {
        MainPlayer.currVelocity = Vector3.zero;
        MainPlayer.rb.velocity = Vector3.zero;
        SuperpoweredSDK.Instance.SmoothPause();
        isPlaying = false;
        StartCoroutine(MoveToEndPos(MainPlayer.transform, 0.5f));
    }

    /// <summary>
    /// The step per frame is fixed once from smoothDeltaTime. With a 0.5 s timer at 1/60 s per
    /// frame, t grows by about 0.033, so the slide takes about 30 frames. Mathf.Lerp clamps t, so a
    /// final t slightly above 1 lands exactly on the box distance.
    /// </summary>
    IEnumerator MoveToEndPos(Transform player, float timer)
    {
        Vector3 playerPos = player.position;
        Vector3 endPos = endPosition.transform.Find("box").position;
        float distance = Vector3.Distance(playerPos, endPos);
        Vector3 dir = (endPos - playerPos).normalized;

        if (timer > 0)
        {
            float t = 0f;
            float delta = Time.smoothDeltaTime / timer;
            while (t < 1f)
            {
                t += delta;
                float deltaDis = Mathf.Lerp(0, distance, t);
                Vector3 pos = playerPos + dir * deltaDis;
                // Only the non-x components follow the path; x keeps the player's current value.
                pos.x = player.transform.position.x;
                player.transform.position = pos;
                yield return null;
            }
        }

        // After the slide, the player idles, the completion sound plays, LevelUp opens and the
        // next level is unlocked.
        MainPlayer.AniIdle();
        endAnimation.state.SetAnimation(0, "ve_nha", true);
        SoundManager.instance.PlayGameCompleted();
        LevelUp.Instance.Init();
        PlayerData.Instance.UnlockLevel(GSetting.SelectedLevel + 1);
    }

    /// <summary>
    /// isShowEndGame makes this run once per death, even if several death handlers call it. A
    /// checkpoint popup is offered only with at least one star. continueNumber is raised before the
    /// comparison, so with MaxContinues 2 the third such death goes straight to GameOver.
    /// </summary>
    public void ShowEndGame()
    {
        if (!isShowEndGame)
        {
            isShowEndGame = true;
            SoundManager.instance.PlayDie();
            isPlaying = false;
            SuperpoweredSDK.Instance.SmoothPause();
            CameraScript.Instance.SetCameraZoom(GSetting.TwoLineCameraZoom, 1f);
            if (stars >= 1)
            {
                continueNumber++;
                if (continueNumber <= RemoteVariables.MaxContinues)
                {
                    UISupport.Instance.ShowPopup("CheckPoint", 2f);
                }
                else
                {
                    GameOver.Instance.Init();
                }
            }
            else
            {
                GameOver.Instance.Init();
            }
        }
    }

    /// <summary>
    /// The player dies, and the end-game result text names a wrong hold.
    /// </summary>
    public void WrongHold(PlayerController player)
    {
        Debug.Log("WrongHold");
        player.OnDie();
        LbDieResult.text = "Die By Wrong Hold!!!";
        ShowEndGame();
    }

    /// <summary>
    /// A non-main player dies without ending the game. If the main player dies while the list holds
    /// two or more entries, MainPlayer becomes the last other entry in the list, so the game ends
    /// only when the main player dies alone. The check uses the list count, not whether the others
    /// are alive.
    /// </summary>
    public void EnterHole(PlayerController player)
    {
        Debug.Log("EnterHole");
        if (player != MainPlayer)
        {
            player.OnDie();
        }
        else
        {
            if (ListPlayer.Count >= 2)
            {
                foreach (PlayerController p in ListPlayer)
                {
                    if (p != player)
                    {
                        MainPlayer = p;
                    }
                }
                player.OnDie();
            }
            else
            {
                player.OnDie();
                LbDieResult.text = "Die By Enter Hole!!!";
                ShowEndGame();
            }
        }
    }

    /// <summary>
    /// Same flow as EnterHole, with the out-of-road result text.
    /// </summary>
    public void EnterWall(PlayerController player)
    {
        Debug.Log("EnterWall");
        if (player != MainPlayer)
        {
            player.OnDie();
        }
        else
        {
            if (ListPlayer.Count >= 2)
            {
                foreach (PlayerController p in ListPlayer)
                {
                    if (p != player)
                    {
                        MainPlayer = p;
                    }
                }
                player.OnDie();
            }
            else
            {
                player.OnDie();
                LbDieResult.text = "Die By Out Of Road!!!";
                ShowEndGame();
            }
        }
    }

    /// <summary>
    /// The first call after a continue only clears isContinuePlay; later calls add a star, capped
    /// at 3, and refresh the star icons.
    /// </summary>
    public void EarnStar()
    {
        if (isContinuePlay)
        {
            isContinuePlay = false;
            return;
        }

        SoundManager.instance.PlayStar();
        stars++;
        if (stars > 3)
        {
            stars = 3;
        }
        ShowStar();
    }

    /// <summary>
    /// Adds one diamond to the saved "PlayerDiamon" value.
    /// </summary>
    public void EarnDiamon()
    {
        SoundManager.instance.PlayDiamond();
        PlayerData.Instance.SetIntValue("PlayerDiamon", PlayerData.Instance.Diamon + 1);
    }

    /// <summary>
    /// True when every player is dead; it is also true for an empty list.
    /// </summary>
    bool IsEndGame()
    {
        bool isEnd = true;

        for (int i = 0; i < ListPlayer.Count; i++)
        {
            if (!ListPlayer[i].isDie)
            {
                isEnd = false;
                break;
            }
        }
        return isEnd;
    }

    /// <summary>
    /// When idle and initialised, the tap starts a run according to playType. During play, on the
    /// main road with a next road present, a tap just before a HOLD road starts a hold, and any
    /// other tap asks the main player to change move.
    /// </summary>
    public void TouchHandle()
    {
        if (!Instance.isPlaying
        && Instance.InitDone
        && MainPlayer)
        {
            switch (playType)
            {
                // A fresh run: the road is set, movement starts at index 0, startTime is recorded,
                // and the volume is set to 1 or 0 from the music setting before the music plays.
                case GEnum.PlayType.NORMAL:
                    CameraScript.Instance.SetCameraZoom(GSetting.DefaultCameraZoom, 2f);
                    MainPlayer.SetRoad(MapController.Instance.allRoads);
                    MainPlayer.CalculateMovePos(0);
                    MainPlayer.isRunning = true;
                    MainPlayer.AniRun();
                    startTime = Time.time;
                    if (PlayerData.Instance.isMusicOn)
                    {
                        SuperpoweredSDK.Instance.SetVolume(1);
                    }
                    else
                    {
                        SuperpoweredSDK.Instance.SetVolume(0);
                    }
                    SuperpoweredSDK.Instance.SmoothPlay();
                    isPlaying = true;
                    playType = GEnum.PlayType.NONE;
                    break;
                case GEnum.PlayType.CONTINUE:
                    CameraScript.Instance.SetCameraZoom(GSetting.DefaultCameraZoom, 2f);
                    // Shifts startTime so the elapsed time equals the checkpoint's. For example,
                    // with startTime 10, lastDoneRoadGameTime 25 and Time.time 100, startTime
                    // becomes 85, and 100 - 85 = 15 as at the checkpoint.
                    float deltaTime = lastDoneRoadGameTime - startTime;
                    startTime = Time.time - deltaTime;
                    MainPlayer.CalculateMovePos(lastDoneRoadId);
                    MainPlayer.isRunning = true;
                    MainPlayer.AniRun();
                    if (PlayerData.Instance.isMusicOn)
                    {
                        SuperpoweredSDK.Instance.SetVolume(1);
                    }
                    else
                    {
                        SuperpoweredSDK.Instance.SetVolume(0);
                    }
                    SuperpoweredSDK.Instance.SmoothPlay();
                    isPlaying = true;
                    playType = GEnum.PlayType.NONE;
                    // Resuming on a hole, or on a teleport or two-line start road whose action
                    // equals its last action, makes the player jump at once. Resuming on a HOLD
                    // road marks a hold already in progress, so the next release is judged by
                    // EndHold.
                    if (MapController.Instance.allRoads[lastDoneRoadId].CurrTrap == GEnum.TrapType.HOLE
                    || (MapController.Instance.allRoads[lastDoneRoadId].CurrTrap == GEnum.TrapType.TELEPORT && MapController.Instance.allRoads[lastDoneRoadId].CurrAction == MapController.Instance.allRoads[lastDoneRoadId].LastAction)
                    || (MapController.Instance.allRoads[lastDoneRoadId].CurrTrap == GEnum.TrapType.TWO_LINE_START && MapController.Instance.allRoads[lastDoneRoadId].CurrAction == MapController.Instance.allRoads[lastDoneRoadId].LastAction)
                    || (MapController.Instance.allRoads[lastDoneRoadId].CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START && MapController.Instance.allRoads[lastDoneRoadId].CurrAction == MapController.Instance.allRoads[lastDoneRoadId].LastAction))
                    {
                        MainPlayer.Jump();
                    }
                    else if (MapController.Instance.allRoads[lastDoneRoadId].CurrTrap == GEnum.TrapType.HOLD)
                    {
                        isHolding = true;
                    }
                    break;
                // Same as NORMAL except SetRoad, which BtnPlayAgain_Click already called.
                case GEnum.PlayType.PLAY_AGAIN:
                    CameraScript.Instance.SetCameraZoom(GSetting.DefaultCameraZoom, 2f);
                    MainPlayer.CalculateMovePos(0);
                    MainPlayer.isRunning = true;
                    MainPlayer.AniRun();
                    startTime = Time.time;
                    if (PlayerData.Instance.isMusicOn)
                    {
                        SuperpoweredSDK.Instance.SetVolume(1);
                    }
                    else
                    {
                        SuperpoweredSDK.Instance.SetVolume(0);
                    }
                    SuperpoweredSDK.Instance.SmoothPlay();
                    isPlaying = true;
                    playType = GEnum.PlayType.NONE;
                    break;
                default:
                    break;
            }

        }
        else if (MainPlayer.currRoad == MapController.Instance.allRoads
        && MainPlayer.currMoveId + 1 < MapController.Instance.allRoads.Count)
        {
            if (MapController.Instance.allRoads[MainPlayer.currMoveId + 1].CurrTrap == GEnum.TrapType.HOLD
            && MapController.Instance.allRoads[MainPlayer.currMoveId].CurrTrap != GEnum.TrapType.HOLD)
            {
                StartHold();
            }
            else
            {
                MainPlayer.ChangeMove();
            }
        }
        else
        {
            MainPlayer.ChangeMove();
        }
    }

    public void StartHold()
    {
        isHolding = true;
        MainPlayer.ChangeMove();
        MainPlayer.AniStartHold();
    }

    /// <summary>
    /// A release is correct only if the player can change action and the current road is HOLD while
    /// the next one is not. Every other case, including releasing on the last road or off the main
    /// road, kills the player through WrongHold.
    /// </summary>
    public void EndHold()
    {
        if (!MainPlayer.isCanChangeAction)
        {
            WrongHold(MainPlayer);
        }
        else if (MainPlayer.currRoad == MapController.Instance.allRoads
                   && MainPlayer.currMoveId + 1 < MapController.Instance.allRoads.Count)
        {
            if (MapController.Instance.allRoads[MainPlayer.currMoveId].CurrTrap == GEnum.TrapType.HOLD
            && MapController.Instance.allRoads[MainPlayer.currMoveId + 1].CurrTrap != GEnum.TrapType.HOLD)
            {
                MainPlayer.ChangeMove();
                MainPlayer.AniEndHold();
            }
            else
            {
                WrongHold(MainPlayer);
            }
        }
        else
        {
            WrongHold(MainPlayer);
        }
    }

    public void BtnPlay_Click()
    {
    }
    /// <summary>
    /// Clears the stats, removes support gates and every tagged player object, and builds a new
    /// MainPlayer at the origin on the main road. It then preloads road and background items,
    /// resets the camera and rewinds the music to 0. The next tap runs the PLAY_AGAIN start path.
    /// </summary>
    public void BtnPlayAgain_Click()
    {
        isShowEndGame = false;
        ResetValue();
        endAnimation.state.SetAnimation(0, "chua_den", true);
        CameraScript.Instance.SetCameraZoom(GSetting.StartGameCameraZoom, 0.5f);
        MapController.Instance.DestroyGOByTag("SupportGate");
        MapController.Instance.DestroyGOByTag("PlayerControl");
        MainPlayer = CreatePlayer(Vector3.zero);
        playType = GEnum.PlayType.PLAY_AGAIN;
        endGameUI.SetActive(false);
        MainPlayer.SetRoad(MapController.Instance.allRoads);
        MapController.Instance.PreLoadItem(GSetting.NumberPreloadRoad);
        MapController.Instance.PreLoadBG(GSetting.NumberPreloadBG);
        MainPlayer.gameObject.transform.position = Vector3.zero;
        MainPlayer.ResetValue();
        CameraScript.Instance.SetPosition(MainPlayer.transform.position);
        CameraScript.Instance.ResetRotate();
        SuperpoweredSDK.Instance.SetPosition(0f);
        MainPlayer.AniIdle();
        ShowStar();
        roadPercentFill.fillAmount = 0;

        Vector3 a = roadPercentPin.localPosition;
        a.y = -200;
        roadPercentPin.localPosition = a;
    }

    /// <summary>
    /// Rebuilds the run around the checkpoint instead of from the start. Without a checkpoint
    /// (lastDoneRoadId 0) it behaves exactly like play-again.
    /// </summary>
    public void BtnContinue_Click()
    {
        if (lastDoneRoadId == 0)
        {
            BtnPlayAgain_Click();
            return;
        }
        isShowEndGame = false;
        MapController.Instance.DestroyGOByTag("SupportGate");
        MapController.Instance.DestroyGOByTag("PlayerControl");
        ListPlayer.Clear();
        MainPlayer = CreatePlayer(Vector3.zero);
        playType = GEnum.PlayType.CONTINUE;
        endGameUI.SetActive(false);
        MapController.Instance.ClearRoadDraw();
        MapController.Instance.ClearBGDraw();
        // Window of up to ten roads on each side, clamped to the list. With 50 roads, checkpoint 5
        // gives 0..15 and checkpoint 45 gives 35..49.
        int from = 0;
        int to = 0;
        if (lastDoneRoadId - 10 < 0)
        {
            from = 0;
        }
        else
        {
            from = lastDoneRoadId - 10;
        }
        if (lastDoneRoadId + 10 > MapController.Instance.allRoads.Count - 1)
        {
            to = MapController.Instance.allRoads.Count - 1;
        }
        else
        {
            to = lastDoneRoadId + 10;
        }

        // loadedRoadId is set one below the window start, and LoadRoadItem is then called once per
        // road in the window.
        MapController.Instance.loadedRoadId = from - 1;
        // Background index from the first loaded road's height. For example, y 30 with start 0,
        // scale 1 and height 10 gives index 3; after that, 20 background items are loaded.
        MapController.Instance.loadedBGId = (int)((MapController.Instance.allRoads[from].LastObjectPos.y - GSetting.BackgroundStartY) / (GSetting.BackgroundScale * GSetting.BackgroundHeight));
        for (int i = from; i <= to; i++)
        {
            MapController.Instance.LoadRoadItem();
        }

        for (int i = 0; i < 20; i++)
        {
            MapController.Instance.LoadBGItem();
        }


        MainPlayer.SetRoad(MapController.Instance.allRoads);
        MainPlayer.gameObject.transform.position = MapController.Instance.allRoads[lastDoneRoadId].LastObjectPos;
        MainPlayer.currMoveId = lastDoneRoadId;
        Debug.Log("lastDoneRoadId " + lastDoneRoadId);
        CameraScript.Instance.SetPosition(MainPlayer.transform.position);
        // lastDoneRoadTime is in seconds and SetPosition takes milliseconds.
        SuperpoweredSDK.Instance.SetPosition(lastDoneRoadTime * 1000f);
        MainPlayer.AniIdle();
        MainPlayer.ChangePlayerRotation(MapController.Instance.allRoads[lastDoneRoadId].CurrAction);
        isContinuePlay = true;
        ShowStar();
        SetRoadPercent(lastDoneRoadId);
    }

    /// <summary>
    /// Places the three star markers by the time of the road index in MapController.stars, as a
    /// fraction of the last road's time, mapped from 0..1 to y -200..200. A star road at time 30 of
    /// 120 gives 0.25, so y is -100.
    /// </summary>
    public void InitRoadPercent()
    {
        float totalTime = MapController.Instance.allRoads[MapController.Instance.allRoads.Count - 1].Time;
        for (int i = 0; i < 3; i++)
        {
            float scale = MapController.Instance.allRoads[MapController.Instance.stars[i]].Time / totalTime;
            Vector3 a = roadPercentStars[i].localPosition;
            a.y = scale * 400f - 200f;
            roadPercentStars[i].localPosition = a;
        }
        ShowStar();
    }

    /// <summary>
    /// Uses the same time fraction as the star markers for the bar fill and the pin height.
    /// </summary>
    public void SetRoadPercent(int roadId)
    {
        float totalTime = MapController.Instance.allRoads[MapController.Instance.allRoads.Count - 1].Time;
        float scale = MapController.Instance.allRoads[roadId].Time / totalTime;
        roadPercentFill.fillAmount = scale;
        Vector3 a = roadPercentPin.localPosition;
        a.y = scale * 400f - 200f;
        roadPercentPin.localPosition = a;
    }

    /// <summary>
    /// The first `stars` icons get the bright sprite and the rest the gray one, so 2 stars shows
    /// bright, bright, gray.
    /// </summary>
    void ShowStar()
    {
        for (int i = 0; i < stars; i++)
        {
            roadPercent.transform.Find("Stars").GetChild(i).gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("star_bright");
        }
        for (int i = stars; i < 3; i++)
        {
            roadPercent.transform.Find("Stars").GetChild(i).gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("star_gray");
        }
    }

    /// <summary>
    /// Clears the run stats, checkpoint and continue count and empties the player list; play-again
    /// calls it before creating a new player.
    /// </summary>
    public void ResetValue()
    {
        stars = 0;
        scores = 0;
        lastDoneRoadId = 0;
        lastDoneRoadTime = 0;
        lastDoneRoadGameTime = 0;
        for (int i = 0; i < ListPlayer.Count; i++)
        {
            Destroy(ListPlayer[i]);
        }
        ListPlayer.Clear();
        isContinuePlay = false;
        continueNumber = 0;
    }

    /// <summary>
    /// Returns the jar:file URL for the assets folder inside the archive at Application.dataPath.
    /// </summary>
    public static string GetStreamingPath()
    {

        string path = Application.streamingAssetsPath + "/";
        path = "jar:file://" + Application.dataPath + "!/assets/";
        return path;
    }

    /// <summary>
    /// Returns persistentDataPath with a trailing slash; LoadMusic appends "Data/" and the file
    /// name to it.
    /// </summary>
    public static string GetPersistentPath()
    {

        string path = Application.persistentDataPath + "/";
        path = Application.persistentDataPath + "/";
        return path;
    }
}
