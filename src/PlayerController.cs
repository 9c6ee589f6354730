/*
 * Moves one runner along a list of RoadInfo segments by setting a Rigidbody velocity, and shows
 * one of three Spine-animated body objects for straight, right-turn or left-turn travel. Init must
 * run first, because it resolves the bodies, the active SkeletonAnimation and the Rigidbody that
 * every other method uses. Update keeps rb.velocity in line with currVelocity, recomputes
 * isTwoLine when currMoveId changes, and makes the auto-played main player act near each segment
 * end. The trigger handlers read "currId_listId" from the parent name of the hit collider to
 * collect items, advance currMoveId, switch between the main road and second roads, and report
 * teleports, holes, walls and holds to GameController. ChangeMove is the input step that scores,
 * turns or jumps; ChangeMoveSecondLine replays a given action on another player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// The segment list being followed: MapController.allRoads when currSubId is 0, or one of
    /// allSecondRoads. It is assigned through SetRoad so that currSubId stays in step with it.
    /// </summary>
    [HideInInspector]
    public List<RoadInfo> currRoad;

    /// <summary>
    /// 0 for the main road and i + 1 for allSecondRoads[i]. Triggers only act on the player when
    /// the listId in their parent name equals this value.
    /// </summary>
    [HideInInspector]
    public int currSubId;
    /// <summary>
    /// Index into currRoad of the segment being run. On a second road it is local to that list, so
    /// returning to the main road sets it from the segment's Id + 1.
    /// </summary>
    [HideInInspector]
    public int currMoveId;
    [HideInInspector]
    public bool isDie;
    [HideInInspector]
    public Rigidbody rb;
    /// <summary>
    /// Target point set by CalculateMovePos: the current position plus the length of the segment's
    /// vector. CalculateMoveSpeed uses it to derive the base speed.
    /// </summary>
    private Vector3 checkPos;
    /// <summary>
    /// Speed used to turn a RoadType into a velocity vector. For the main player it is derived
    /// once, on the first main-road segment, in CalculateMoveSpeed.
    /// </summary>
    public float playerVelocityMagnitude;
    [HideInInspector]
    public Vector3 currVelocity;
    public bool isRunning;
    /// <summary>
    /// Set when the player enters a "7.pool" trigger and cleared the next time ChangeMove runs. A
    /// ChangeMove without it falls through to ChangeMoveWrong.
    /// </summary>
    [HideInInspector]
    public bool isCanChangeAction;
    /// <summary>
    /// The currMoveId for which isTwoLine was last computed. Update compares against it so the road
    /// search runs only once per segment change.
    /// </summary>
    int checkMoveId;
    [HideInInspector]
    public bool isTwoLine;
    [HideInInspector]
    public bool isTeleportLine;
    [HideInInspector]
    public GameObject bodyPlayer;
    BoxCollider playerCollider;
    /// <summary>
    /// True while _Jump is running. "6.hole" triggers are ignored during that time, so a jump
    /// carries the player over a hole.
    /// </summary>
    bool isJump;
    float jumpTime;
    GEnum.RoadType nextPlayerAction;
    /// <summary>
    /// Set by the pool trigger instead of advancing currMoveId in the teleport-two-line hole case,
    /// and cleared at the start of ChangeMove.
    /// </summary>
    bool isExceptionMoveCase;
    /// <summary>
    /// Pairs wall trigger enter and exit: entering sets it, and leaving either clears it or, if
    /// nothing is pending, reports EnterWall.
    /// </summary>
    bool inNextRoad;
    [HideInInspector]
    public bool isTeleport;
    /// <summary>
    /// Whether the player is inside an "0.action" trigger. currActionSpr keeps that trigger's
    /// sprite so ChangeMove can measure the distance for a perfect hit.
    /// </summary>
    bool isEnterAction;
    SpriteRenderer currActionSpr;
    /// <summary>
    /// Skeleton of whichever body is active. ChangePlayerRotation swaps it, so an animation set
    /// beforehand stays on the now hidden body.
    /// </summary>
    SkeletonAnimation currAnimation;
    /// <summary>
    /// Spine animation names played on track 0. Only the run, idle and hold animations loop.
    /// </summary>
    const string ANIMATION_RUN = "chay";
    const string ANIMATION_JUMP = "nhay";
    const string ANIMATION_HOLD = "truot";
    const string ANIMATION_IDLE = "dung_yen";
    const string ANIMATION_DIE = "chet";
    /// <summary>
    /// Three direction bodies under "Body". ChangePlayerRotation keeps exactly one of them active
    /// for the three handled road types.
    /// </summary>
    GameObject bottomUpBody;
    GameObject turnRightBody;
    GameObject turnLeftBody;
    void Awake()
    {
    }

    /// <summary>
    /// Must be called before Update or any move method runs. transform.Find returns null for a
    /// missing child, so a missing "Body", "0.straight", "1.right" or "2.left" throws here.
    /// </summary>
    public void Init()
    {
        currRoad = new List<RoadInfo>();
        bodyPlayer = transform.Find("Body").gameObject;
        bottomUpBody = bodyPlayer.transform.Find("0.straight").gameObject;
        turnRightBody = bodyPlayer.transform.Find("1.right").gameObject;
        turnLeftBody = bodyPlayer.transform.Find("2.left").gameObject;
        bottomUpBody.SetActive(true);
        turnRightBody.SetActive(false);
        turnLeftBody.SetActive(false);
        // Must be assigned before AniIdle, which plays on currAnimation.
        currAnimation = bottomUpBody.GetComponent<SkeletonAnimation>();
        AniIdle();
        SetOrderLayer(0);
        playerCollider = gameObject.GetComponent<BoxCollider>();
        // Update reads rb without a null check, so Init has to have run before the first update
        // while playing.
        rb = gameObject.GetComponent<Rigidbody>();
    }

    void Update()
    {
        // Both checks zero the velocity every frame while the player is stopped or the game is
        // paused. Without them, physics would keep moving the body.
        if (!isRunning)
        {
            rb.velocity = Vector3.zero;
        }

        if (!GameController.Instance.isPlaying)
        {
            rb.velocity = Vector3.zero;
        }

        if (GameController.Instance.InitDone && GameController.Instance.isPlaying && !isDie)
        {
            // Runs once per segment change. The search finds which allSecondRoads list, if any,
            // holds a segment whose Id equals the current segment's Id.
            if (checkMoveId != currMoveId)
            {
                bool isRightRoad = false;
                int right_i = -1;
                for (int i = 0; i < MapController.Instance.allSecondRoads.Count; i++)
                {
                    for (int j = 0; j < MapController.Instance.allSecondRoads[i].Count; j++)
                    {
                        if (MapController.Instance.allSecondRoads[i][j].Id == currRoad[currMoveId].Id)
                        {
                            isRightRoad = true;
                            right_i = i;
                            break;
                        }
                    }
                    if (isRightRoad)
                    {
                        break;
                    }
                }
                if (isRightRoad)
                {
                    // A second road whose first segment follows TWO_LINE_START counts as not
                    // two-line. Every other second road counts as two-line.
                    if (MapController.Instance.allSecondRoads[right_i][0].LastTrap == GEnum.TrapType.TWO_LINE_START)
                    {
                        isTwoLine = false;
                    }
                    else
                    {
                        isTwoLine = true;
                    }
                }
                else
                {
                    isTwoLine = false;
                }

                checkMoveId = currMoveId;
            }

            // Distance to the end point of the current segment.
            float currdt = Vector3.Distance(transform.position, currRoad[currMoveId].LastRoadPos);
            // Auto-play acts when the main player is within two frames of travel from the segment
            // end. For example, at 5 units/s with smoothDeltaTime 0.02, that is within 0.2 units.
            if (PlayerData.Instance.isAutoPlayOn && GameController.Instance.MainPlayer == this && currdt <= Time.smoothDeltaTime * currVelocity.magnitude * 2)
            {
                if (currMoveId + 1 < currRoad.Count)
                {
                    // If the next segment has a trap, auto-play starts a hold where one begins,
                    // ends it where one ends, and otherwise performs the move through ChangeMove.
                    if (currRoad[currMoveId + 1].CurrTrap != GEnum.TrapType.NONE)
                    {
                        if (currRoad[currMoveId + 1].CurrTrap == GEnum.TrapType.HOLD && currRoad[currMoveId + 1].LastTrap != GEnum.TrapType.HOLD)
                        {
                            GameController.Instance.StartHold();
                        }
                        else if (currRoad[currMoveId + 1].LastTrap == GEnum.TrapType.HOLD && currRoad[currMoveId + 1].CurrTrap != GEnum.TrapType.HOLD)
                        {
                            GameController.Instance.isHolding = false;
                            GameController.Instance.EndHold();
                        }
                        else
                        {
                            ChangeMove();
                        }
                    }
                    else
                    {
                        // If the next segment has no trap but the current one lies on a second
                        // road whose next segment is a HOLE, auto-play calls ChangeMove so the
                        // player jumps it.
                        bool isRightRoad = false;
                        int right_i = 0;
                        int right_j = 0;
                        for (int i = 0; i < MapController.Instance.allSecondRoads.Count; i++)
                        {
                            for (int j = 0; j < MapController.Instance.allSecondRoads[i].Count; j++)
                            {
                                if (MapController.Instance.allSecondRoads[i][j].Id == currRoad[currMoveId].Id)
                                {
                                    isRightRoad = true;
                                    right_i = i;
                                    right_j = j;
                                    break;
                                }
                            }
                            if (isRightRoad)
                            {
                                break;
                            }
                        }
                        if (isRightRoad)
                        {
                            if (right_j + 1 < MapController.Instance.allSecondRoads[right_i].Count)
                            {
                                if (MapController.Instance.allSecondRoads[right_i][right_j + 1].CurrTrap == GEnum.TrapType.HOLE)
                                {
                                    ChangeMove();
                                }
                            }
                        }
                    }
                }
            }
            
            // A zero currVelocity leaves rb.velocity unchanged, and equal values are not
            // rewritten.
            if (currVelocity != Vector3.zero)
            {
                if (currVelocity != rb.velocity)
                {
                    rb.velocity = currVelocity;
                }
            }

            // Once currMoveId runs past the last segment, play stops for everyone through the
            // shared isPlaying flag.
            if (currMoveId >= currRoad.Count)
            {
                GameController.Instance.isPlaying = false;
                return;
            }
        }
        else
        {
            // Covers not initialised, not playing, or dead: the body is held in place.
            if (rb.velocity != Vector3.zero)
            {
                rb.velocity = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// The player is removed from ListPlayer first, so later ListPlayer.Count &gt;= 2 checks in
    /// other players no longer count it. The "Die" child must exist, or Find returns null and this
    /// throws.
    /// </summary>
    public void OnDie()
    {
        GameController.Instance.ListPlayer.Remove(this);

        isDie = true;
        isRunning = false;
        transform.Find("Die").gameObject.SetActive(true);
        GameController.Instance.DestroyPlayer(this, 3f);
        AniDie();
    }

    /// <summary>
    /// Triggers are told apart by GameObject name. For the action, star, pool and wall cases, the
    /// parent name must be "currId_listId" with two integers, or int.Parse throws. currId indexes
    /// allRoads, and listId is 0 or a currSubId.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.name == "0.action")
        {
            isEnterAction = true;
            currActionSpr = other.gameObject.GetComponent<SpriteRenderer>();

            if (GameController.Instance.MainPlayer == this)
            {
                string[] getMapid = other.transform.parent.name.Split('_');
                int currId = int.Parse(getMapid[0]);
                int listId = int.Parse(getMapid[1]);
                
                // Only the main player reports progress, keyed on the main-road index.
                GameController.Instance.SetRoadPercent(currId);
            }
        }

        if (other.name == "1.star")
        {
            // The star is hidden at once, so it is collected only once even if several players
            // pass. EarnStar is still called for whichever player hit it.
            other.gameObject.SetActive(false);

            if (GameController.Instance.MainPlayer == this)
            {
                string[] getMapid = other.transform.parent.name.Split('_');
                int currId = int.Parse(getMapid[0]);
                int listId = int.Parse(getMapid[1]);
                
                // Finds whether the current segment belongs to any second road. Checkpoints are
                // only recorded from main-road stars.
                bool check = false;
                for (int i = 0; i < MapController.Instance.allSecondRoads.Count; i++)
                {
                    for (int j = 0; j < MapController.Instance.allSecondRoads[i].Count; j++)
                    {
                        if (MapController.Instance.allSecondRoads[i][j].Id == currRoad[currMoveId].Id)
                        {
                            check = true;
                            break;
                        }
                    }
                    if (check)
                    {
                        break;
                    }
                }

                if (listId == 0 && !check)
                {
                    // stars[0] and stars[1] hold road ids. On a match, the star's id, the Time of
                    // the preceding segment allRoads[currId - 1] and the current Time.time are
                    // stored on GameController.
                    if (currId == MapController.Instance.stars[0])
                    {
                        GameController.Instance.lastDoneRoadId = MapController.Instance.stars[0];
                        GameController.Instance.lastDoneRoadTime = MapController.Instance.allRoads[currId - 1].Time;
                        GameController.Instance.lastDoneRoadGameTime = Time.time;
                    }
                    else if (currId == MapController.Instance.stars[1])
                    {
                        GameController.Instance.lastDoneRoadId = MapController.Instance.stars[1];
                        GameController.Instance.lastDoneRoadTime = MapController.Instance.allRoads[currId - 1].Time;
                        GameController.Instance.lastDoneRoadGameTime = Time.time;
                    }
                }
            }

            GameController.Instance.EarnStar();
        }

        if (other.name == "1.diamon")
        {
            other.gameObject.SetActive(false);

            GameController.Instance.EarnDiamon();
        }

        if (other.name == "7.pool")
        {

            // Opens the window for the next ChangeMove. The segment search below is needed to tell
            // whether the player is on a second road.
            isCanChangeAction = true;
            string[] getMapid = other.transform.parent.name.Split('_');
            int currId = int.Parse(getMapid[0]);
            int listId = int.Parse(getMapid[1]);

            bool isRightRoad = false;
            int right_i = 0;
            int right_j = 0;
            for (int i = 0; i < MapController.Instance.allSecondRoads.Count; i++)
            {
                for (int j = 0; j < MapController.Instance.allSecondRoads[i].Count; j++)
                {
                    if (MapController.Instance.allSecondRoads[i][j].Id == currRoad[currMoveId].Id)
                    {
                        isRightRoad = true;
                        right_i = i;
                        right_j = j;
                        break;
                    }
                }
                if (isRightRoad)
                {
                    break;
                }
            }

            // The pool of the last main-road segment ends the road.
            if (currId == MapController.Instance.allRoads.Count - 1)
            {
                GameController.Instance.OnEndRoad();
            }

            if (currMoveId + 1 < currRoad.Count)
            {
                // Advances without input when the next segment needs none: no trap and the pool is
                // on the player's own list, a TWO_LINE_END, or a continuing hold. Because && binds
                // tighter than ||, the listId test applies only to the no-trap case.
                if (currRoad[currMoveId + 1].CurrTrap == GEnum.TrapType.NONE && listId == currSubId
                || currRoad[currMoveId + 1].CurrTrap == GEnum.TrapType.TWO_LINE_END
                || (currRoad[currMoveId + 1].CurrTrap == GEnum.TrapType.HOLD && currRoad[currMoveId + 1].LastTrap == GEnum.TrapType.HOLD))
                {
                    if (isRightRoad)
                    {
                        if (right_j + 1 < MapController.Instance.allSecondRoads[right_i].Count)
                        {
                            // The main and second road differ here, one having a HOLE, and at
                            // least two players are alive. On a second road that began after
                            // TELEPORT_TWO_LINE_START, the advance is left to ChangeMove, which
                            // jumps; on any other road it advances. The index into allRoads uses
                            // the next segment's Id.
                            if (MapController.Instance.allSecondRoads[right_i][right_j + 1].CurrTrap == GEnum.TrapType.HOLE && MapController.Instance.allRoads[currRoad[currMoveId + 1].Id].CurrTrap == GEnum.TrapType.NONE && GameController.Instance.ListPlayer.Count >= 2)
                            {
                                if (MapController.Instance.allSecondRoads[right_i][0].LastTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START)
                                {
                                    isExceptionMoveCase = true;
                                }
                                else
                                {
                                    currMoveId++;
                                }
                            }
                            else if (MapController.Instance.allSecondRoads[right_i][right_j + 1].CurrTrap == GEnum.TrapType.NONE && MapController.Instance.allRoads[currRoad[currMoveId + 1].Id].CurrTrap == GEnum.TrapType.HOLE && GameController.Instance.ListPlayer.Count >= 2)
                            {
                                if (MapController.Instance.allSecondRoads[right_i][0].LastTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START)
                                {
                                    isExceptionMoveCase = true;
                                }
                                else
                                {
                                    currMoveId++;
                                }
                            }
                            else
                            {
                                currMoveId++;
                            }
                        }
                        else
                        {
                            currMoveId++;
                        }
                    }
                    else
                    {
                        currMoveId++;
                    }
                }
            }
            else
            {
                // At the last segment of a second road ending in TWO_LINE_END, the player rejoins
                // the main road after it. For example, a last segment with Id 12 continues at
                // allRoads[13].
                if (currRoad[currMoveId].CurrTrap == GEnum.TrapType.TWO_LINE_END && currRoad != MapController.Instance.allRoads)
                {
                    currMoveId = currRoad[currMoveId].Id + 1;
                    SetRoad(MapController.Instance.allRoads);
                }
            }

            // Teleport kinds are read from the main-road segment the pool belongs to, and act only
            // on pools on the player's own list.
            if (MapController.Instance.allRoads[currId].CurrTrap == GEnum.TrapType.TELEPORT && listId == currSubId)
            {
                isTeleport = true;
                GameController.Instance.OnPlayerTeleport(this, currId, other.transform.position);
            }
            else if (MapController.Instance.allRoads[currId].CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START && listId == currSubId)
            {
                isTeleport = true;
                GameController.Instance.OnPlayerTeleportTwoLineStart(this, currId, listId, other.transform.position);
            }
            else if (MapController.Instance.allRoads[currId].CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END && listId == currSubId)
            {
                // The same rejoin as above (Id + 1 on allRoads), done before GameController is
                // told the teleport line ended.
                currMoveId = currRoad[currMoveId].Id + 1;
                SetRoad(MapController.Instance.allRoads);
                GameController.Instance.OnPlayerTeleportTwoLineEnd(this, currId, listId, other.transform.position);
            }
            else if (MapController.Instance.allRoads[currId].CurrTrap == GEnum.TrapType.TWO_LINE_START && listId == currSubId)
            {
                if (currMoveId + 1 < currRoad.Count)
                {
                    currMoveId++;
                }
            }
            
            // Camera zoom and isTeleportLine follow only the main player.
            if (GameController.Instance.MainPlayer == this)
            {
                if (currMoveId + 1 < currRoad.Count)
                {
                    if (currRoad[currMoveId + 1].CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START)
                    {
                        isTeleportLine = true;
                        CameraScript.Instance.SetCameraZoom(GSetting.TwoLineCameraZoom, 1f);
                    }
                    else if (currRoad[currMoveId + 1].CurrTrap == GEnum.TrapType.TELEPORT)
                    {
                        isTeleportLine = true;
                    }
                    else
                    {
                        isTeleportLine = false;
                    }
                }
                // After leaving a teleport two-line section, the zoom returns to the default only
                // if none of the next three segments starts another one. For example, with
                // currMoveId 5, segments 6, 7 and 8 are checked.
                if (currRoad[currMoveId].LastTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END)
                {
                    bool check = false;
                    if (currMoveId + 1 < currRoad.Count)
                    {
                        if (currRoad[currMoveId + 1].CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START)
                        {
                            check = true;
                        }
                    }

                    if (currMoveId + 2 < currRoad.Count)
                    {
                        if (currRoad[currMoveId + 2].CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START)
                        {
                            check = true;
                        }
                    }

                    if (currMoveId + 3 < currRoad.Count)
                    {
                        if (currRoad[currMoveId + 3].CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START)
                        {
                            check = true;
                        }
                    }

                    if (!check)
                    {
                        CameraScript.Instance.SetCameraZoom(GSetting.DefaultCameraZoom, 1f);
                    }
                }
            }
            
        }

        // A hole touched mid-jump is ignored.
        if (other.name == "6.hole" && !isJump)
        {
            
            GameController.Instance.EnterHole(this);
        }

        if (other.name == "8.wallcollider")
        {
            string[] getMapid = other.transform.parent.name.Split('_');
            int currId = int.Parse(getMapid[0]);
            int listId = int.Parse(getMapid[1]);
            // Only walls on the player's own list count, and only on segments longer than 0.3 ×
            // MapScaleRate.
            if (listId == currSubId && MapController.Instance.allRoads[currId].RoadLength > 0.3f * GSetting.MapScaleRate)
            {
                if (!isTeleport)
                {
                    // Segment 0 never arms the flag. Entering during a teleport clears both flags,
                    // so teleporting is not treated as leaving a segment.
                    if (!inNextRoad && currId != 0)
                    {
                        inNextRoad = true;
                    }
                }
                else
                {
                    inNextRoad = false;
                    isTeleport = false;
                }
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.name == "0.action" && isEnterAction)
        {
            isEnterAction = false;
        }

        // On leaving a pool, the next main-road segment decides the hold check. Reaching a hold
        // start without holding, or a hold end while still holding, calls WrongHold. allRoads is
        // used here even on a second road.
        if (other.name == "7.pool")
        {
            string[] getMapid = other.transform.parent.name.Split('_');
            int currId = int.Parse(getMapid[0]);
            int listId = int.Parse(getMapid[1]);

            if (currId + 1 < MapController.Instance.allRoads.Count)
            {
                if (MapController.Instance.allRoads[currId + 1].CurrTrap == GEnum.TrapType.HOLD && MapController.Instance.allRoads[currId + 1].LastTrap != GEnum.TrapType.HOLD && !GameController.Instance.isHolding)
                {
                    GameController.Instance.WrongHold(this);
                }

                if (MapController.Instance.allRoads[currId + 1].CurrTrap != GEnum.TrapType.HOLD && MapController.Instance.allRoads[currId + 1].LastTrap == GEnum.TrapType.HOLD && GameController.Instance.isHolding)
                {
                    GameController.Instance.WrongHold(this);
                }
            }
            
        }

        if (other.name == "8.wallcollider")
        {
            string[] getMapid = other.transform.parent.name.Split('_');
            int currId = int.Parse(getMapid[0]);
            int listId = int.Parse(getMapid[1]);
            // Leaving a wall clears a pending flag without penalty. With none pending, EnterWall
            // is called; this happens on segment 0, after a teleport entry cleared the flags, or
            // for the second of two overlapping walls.
            if (listId == currSubId && MapController.Instance.allRoads[currId].RoadLength > 0.3f * GSetting.MapScaleRate && !isTeleport)
            {
                if (inNextRoad)
                {
                    inNextRoad = false;
                }
                else
                {
                    GameController.Instance.EnterWall(this);
                }
            }
        }
    }

    /// <summary>
    /// Callers set currMoveId themselves; this only swaps the list. currSubId is found by reference
    /// equality, so any list not in allSecondRoads, including allRoads, gives 0.
    /// </summary>
    public void SetRoad(List<RoadInfo> road)
    {
        currRoad = road;

        currSubId = 0;
        for (int i = 0; i < MapController.Instance.allSecondRoads.Count; i++)
        {
            if (road == MapController.Instance.allSecondRoads[i])
            {
                currSubId = i + 1;
            }
        }
    }

    /// <summary>
    /// Puts the player back at the first segment, out of any jump, facing straight with the run
    /// animation.
    /// </summary>
    public void ResetValue()
    {
        currMoveId = 0;
        isJump = false;
        ChangePlayerRotation(GEnum.RoadType.BOTTOM_UP);
    }

    /// <summary>
    /// Only acts while playing, and isExceptionMoveCase is cleared even when it does nothing.
    /// Without an open pool window, or on a teleport segment, the move is treated as wrong.
    /// </summary>
    public void ChangeMove()
    {
        isExceptionMoveCase = false;

        if (GameController.Instance.InitDone && GameController.Instance.isPlaying)
        {
            if (isCanChangeAction)
            {
                isCanChangeAction = false;
                if (currRoad[currMoveId].CurrTrap == GEnum.TrapType.TELEPORT || currRoad[currMoveId].CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START)
                {
                    ChangeMoveWrong();
                }
                else
                {
                    bool isJumping = false;
                    bool isRightRoad = false;
                    int right_i = 0;
                    int right_j = 0;
                    // Finds the second road and position holding the current segment, as in the
                    // pool trigger, because the special jump depends on it.
                    for (int i = 0; i < MapController.Instance.allSecondRoads.Count; i++)
                    {
                        for (int j = 0; j < MapController.Instance.allSecondRoads[i].Count; j++)
                        {
                            if (MapController.Instance.allSecondRoads[i][j].Id == currRoad[currMoveId].Id)
                            {
                                isRightRoad = true;
                                right_i = i;
                                right_j = j;
                                break;
                            }
                        }
                        if (isRightRoad)
                        {
                            break;
                        }
                    }

                    // The pool trigger's exception case, done for the main player on a teleport
                    // two-line second road: advance, jump, report JUMP and add 1 to score. A hit
                    // is perfect when the player is within GSetting.PerfectDistance of the action
                    // sprite.
                    if (isRightRoad && right_j + 1 < MapController.Instance.allSecondRoads[right_i].Count && GameController.Instance.MainPlayer == this)
                    {
                        if (MapController.Instance.allSecondRoads[right_i][right_j + 1].CurrTrap == GEnum.TrapType.HOLE && MapController.Instance.allRoads[currRoad[currMoveId + 1].Id].CurrTrap == GEnum.TrapType.NONE && GameController.Instance.ListPlayer.Count >= 2)
                        {
                            if (MapController.Instance.allSecondRoads[right_i][0].LastTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START)
                            {
                                isJumping = true;
                                currMoveId++;
                                Jump();
                                bool isPerfect = false;
                                if (isEnterAction)
                                {
                                    float dt = Vector3.Distance(transform.position, currActionSpr.transform.position);
                                    if (dt < GSetting.PerfectDistance)
                                    {
                                        isPerfect = true;
                                    }
                                }
                                GameController.Instance.OnChangeMove(GEnum.PlayerAction.JUMP, isPerfect);
                                GameController.Instance.scores += 1;
                            }
                        }
                        else if (MapController.Instance.allSecondRoads[right_i][right_j + 1].CurrTrap == GEnum.TrapType.NONE && MapController.Instance.allRoads[currRoad[currMoveId + 1].Id].CurrTrap == GEnum.TrapType.HOLE && GameController.Instance.ListPlayer.Count >= 2)
                        {
                            if (MapController.Instance.allSecondRoads[right_i][0].LastTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START)
                            {
                                isJumping = true;
                                currMoveId++;
                                Jump();
                                bool isPerfect = false;
                                if (isEnterAction)
                                {
                                    float dt = Vector3.Distance(transform.position, currActionSpr.transform.position);
                                    if (dt < GSetting.PerfectDistance)
                                    {
                                        isPerfect = true;
                                    }
                                }
                                GameController.Instance.OnChangeMove(GEnum.PlayerAction.JUMP, isPerfect);
                                GameController.Instance.scores += 1;
                            }
                        }
                    }

                    if (!isJumping)
                    {
                        // Three ways to move on: from the main road onto the second road that
                        // starts here (index 0), from a TWO_LINE_END to the main segment after its
                        // Id, or to the next segment. At the very end, nothing is scored and
                        // nothing happens.
                        if (currRoad[currMoveId].LastTrap == GEnum.TrapType.TWO_LINE_START && currRoad == MapController.Instance.allRoads)
                        {
                            if (isRightRoad)
                            {
                                currMoveId = 0;
                                SetRoad(MapController.Instance.allSecondRoads[right_i]);
                            }
                        }
                        else if (currRoad[currMoveId].CurrTrap == GEnum.TrapType.TWO_LINE_END && currRoad == MapController.Instance.allRoads)
                        {
                            currMoveId = currRoad[currMoveId].Id + 1;
                            SetRoad(MapController.Instance.allRoads);
                        }
                        else if (currMoveId + 1 < currRoad.Count)
                        {
                            currMoveId++;
                        }
                        else
                        {
                            return;
                        }

                        // Scoring: a perfect hit on a sprite other than the "transparent" one
                        // spawns the perfect effect and adds 2. A non-perfect hit adds 1. Being
                        // outside any action trigger, or on the transparent sprite, adds nothing.
                        bool isPerfect = false;
                        if (isEnterAction)
                        {
                            float dt = Vector3.Distance(transform.position, currActionSpr.transform.position);
                            if (dt < GSetting.PerfectDistance)
                            {
                                isPerfect = true;
                                if (currActionSpr.sprite != UISupport.Instance.objectAtlas.GetSprite("transparent"))
                                {
                                    MapController.Instance.SpawnPerfect(currActionSpr.transform.position, currActionSpr.sprite);
                                    GameController.Instance.scores += 2;
                                }
                            }
                            else if (currActionSpr.sprite != UISupport.Instance.objectAtlas.GetSprite("transparent"))
                            {
                                GameController.Instance.scores += 1;
                            }
                        }

                        // The body is turned to the new segment's direction before the trap
                        // decides between a jump and a turn.
                        ChangePlayerRotation(currRoad[currMoveId].CurrAction);
                        if (currRoad[currMoveId].CurrTrap != GEnum.TrapType.NONE)
                        {
                            // Jumps on a HOLE, or on a teleport or two-line trap whose direction
                            // does not change. Other traps are turns. Both recompute the target
                            // and speed through CalculateMovePos.
                            if (currRoad[currMoveId].CurrTrap == GEnum.TrapType.HOLE 
                            || (currRoad[currMoveId].CurrTrap == GEnum.TrapType.TELEPORT && currRoad[currMoveId].CurrAction == currRoad[currMoveId].LastAction)
                            || (currRoad[currMoveId].CurrTrap == GEnum.TrapType.TWO_LINE_START && currRoad[currMoveId].CurrAction == currRoad[currMoveId].LastAction)
                            || (currRoad[currMoveId].CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START && currRoad[currMoveId].CurrAction == currRoad[currMoveId].LastAction)
                            || (currRoad[currMoveId].CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END && currRoad[currMoveId].CurrAction == currRoad[currMoveId].LastAction))
                            {
                                // OnChangeMove is only reported from here for the main player on a
                                // teleport two-line second road.
                                if (GameController.Instance.MainPlayer == this && isRightRoad && MapController.Instance.allSecondRoads[right_i][0].LastTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START)
                                {
                                    GameController.Instance.OnChangeMove(GEnum.PlayerAction.JUMP, isPerfect);
                                }
                                Jump();
                            }
                            else
                            {
                                if (GameController.Instance.MainPlayer == this && isRightRoad && MapController.Instance.allSecondRoads[right_i][0].LastTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START)
                                {
                                    if (currRoad[currMoveId].CurrAction == GEnum.RoadType.BOTTOM_UP)
                                    {
                                        GameController.Instance.OnChangeMove(GEnum.PlayerAction.MOVE_UP, isPerfect);
                                    }
                                    else if (currRoad[currMoveId].CurrAction == GEnum.RoadType.UP_RIGHT)
                                    {
                                        GameController.Instance.OnChangeMove(GEnum.PlayerAction.TURN_RIGHT, isPerfect);
                                    }
                                    else if (currRoad[currMoveId].CurrAction == GEnum.RoadType.UP_LEFT)
                                    {
                                        GameController.Instance.OnChangeMove(GEnum.PlayerAction.TURN_LEFT, isPerfect);
                                    }
                                    Debug.Log("Turn");
                                }
                            }
                            CalculateMovePos(currMoveId);
                        }
                        else
                        {
                            // A segment without a trap is handled as a wrong move.
                            ChangeMoveWrong();
                        }


                        if (currMoveId + 1 < currRoad.Count)
                        {
                            nextPlayerAction = currRoad[currMoveId + 1].CurrAction;
                        }
                    }
                }
            }
            else
            {
                ChangeMoveWrong();
            }
        }
    }

    /// <summary>
    /// Only acts on the main road. If the next segment keeps the same direction, a random turn is
    /// made. Otherwise the player turns early into the next direction without advancing currMoveId.
    /// </summary>
    private void ChangeMoveWrong()
    {
        if (currSubId == 0)
        {
            if (currMoveId + 1 < MapController.Instance.allRoads.Count)
            {
                if (MapController.Instance.allRoads[currMoveId].CurrAction == MapController.Instance.allRoads[currMoveId + 1].CurrAction)
                {
                    ChangeMoveWrongRandom();
                }
                else
                {
                    ChangePlayerRotation(currRoad[currMoveId + 1].CurrAction);
                    currVelocity = MapController.Instance.ConvertDistanceToVector(playerVelocityMagnitude, currRoad[currMoveId + 1].CurrAction);
                    rb.velocity = currVelocity;
                }
            }
        }
    }

    /// <summary>
    /// From straight, turns right or left with a 50% chance each; from a turn, goes straight. Each
    /// is reported with isPerfect false.
    /// </summary>
    private void ChangeMoveWrongRandom()
    {
        if (currRoad[currMoveId].CurrAction == GEnum.RoadType.BOTTOM_UP)
        {
            bool isTurnRight = MapController.Instance.RandomByPercent(50);
            if (isTurnRight)
            {
                ChangePlayerRotation(GEnum.RoadType.UP_RIGHT);
                currVelocity = MapController.Instance.ConvertDistanceToVector(playerVelocityMagnitude, GEnum.RoadType.UP_RIGHT);
                rb.velocity = currVelocity;
                GameController.Instance.OnChangeMove(GEnum.PlayerAction.TURN_RIGHT, false);
            }
            else
            {
                ChangePlayerRotation(GEnum.RoadType.UP_LEFT);
                currVelocity = MapController.Instance.ConvertDistanceToVector(playerVelocityMagnitude, GEnum.RoadType.UP_LEFT);
                rb.velocity = currVelocity;
                GameController.Instance.OnChangeMove(GEnum.PlayerAction.TURN_LEFT, false);
            }
        }
        else
        {
            ChangePlayerRotation(GEnum.RoadType.BOTTOM_UP);
            currVelocity = MapController.Instance.ConvertDistanceToVector(playerVelocityMagnitude, GEnum.RoadType.BOTTOM_UP);
            rb.velocity = currVelocity;
            GameController.Instance.OnChangeMove(GEnum.PlayerAction.MOVE_UP, false);
        }
    }

    /// <summary>
    /// Applies a given action to this player rather than reading input, for players other than the
    /// main one. For the main player it only logs and carries on.
    /// </summary>
    public void ChangeMoveSecondLine(GEnum.PlayerAction playerAction, bool isPerfect)
    {
        if (GameController.Instance.MainPlayer == this)
        {
            Debug.Log("Impossible!!");
        }

        isCanChangeAction = false;
        // At the last segment, the player rejoins the main road only after TWO_LINE_END. Otherwise
        // it advances and scores with the isPerfect passed in, instead of measuring the distance.
        if (currMoveId + 1 >= currRoad.Count)
        {
            if (currRoad[currMoveId].CurrTrap == GEnum.TrapType.TWO_LINE_END)
            {
                currMoveId = currRoad[currMoveId].Id + 1;
                SetRoad(MapController.Instance.allRoads);
            }
        }
        else
        {
            currMoveId++;
            if (isEnterAction)
            {
                if (isPerfect)
                {
                    if (currActionSpr.sprite != UISupport.Instance.objectAtlas.GetSprite("transparent"))
                    {
                        MapController.Instance.SpawnPerfect(currActionSpr.transform.position, currActionSpr.sprite);
                        GameController.Instance.scores += 2;
                    }
                }
                else if (currActionSpr.sprite != UISupport.Instance.objectAtlas.GetSprite("transparent"))
                {
                    GameController.Instance.scores += 1;
                }
            }
        }
        // Turns set a fresh velocity from playerVelocityMagnitude. JUMP keeps the current velocity
        // and only starts the jump.
        switch (playerAction)
        {
            case GEnum.PlayerAction.MOVE_UP:
                ChangePlayerRotation(GEnum.RoadType.BOTTOM_UP);
                currVelocity = MapController.Instance.ConvertDistanceToVector(playerVelocityMagnitude, GEnum.RoadType.BOTTOM_UP);
                rb.velocity = currVelocity;
                break;
            case GEnum.PlayerAction.TURN_LEFT:
                ChangePlayerRotation(GEnum.RoadType.UP_LEFT);
                currVelocity = MapController.Instance.ConvertDistanceToVector(playerVelocityMagnitude, GEnum.RoadType.UP_LEFT);
                rb.velocity = currVelocity;
                break;
            case GEnum.PlayerAction.TURN_RIGHT:
                ChangePlayerRotation(GEnum.RoadType.UP_RIGHT);
                currVelocity = MapController.Instance.ConvertDistanceToVector(playerVelocityMagnitude, GEnum.RoadType.UP_RIGHT);
                rb.velocity = currVelocity;
                break;
            case GEnum.PlayerAction.JUMP:
                Jump();
                break;
            default:
                break;
        }
    }

    private GEnum.PlayerAction CalculateNextAction(int roadId)
    {
        GEnum.PlayerAction res = GEnum.PlayerAction.JUMP;

        return res;
    }

    /// <summary>
    /// Any other RoadType keeps the current body but still restarts the run loop, which replaces a
    /// jump or hold animation.
    /// </summary>
    public void ChangePlayerRotation(GEnum.RoadType roadType)
    {
        if (roadType == GEnum.RoadType.BOTTOM_UP)
        {
            bottomUpBody.SetActive(true);
            turnRightBody.SetActive(false);
            turnLeftBody.SetActive(false);
            currAnimation = bottomUpBody.GetComponent<SkeletonAnimation>();
        }
        else if (roadType == GEnum.RoadType.UP_RIGHT)
        {
            bottomUpBody.SetActive(false);
            turnRightBody.SetActive(true);
            turnLeftBody.SetActive(false);
            currAnimation = turnRightBody.GetComponent<SkeletonAnimation>();
        }
        else if (roadType == GEnum.RoadType.UP_LEFT)
        {
            bottomUpBody.SetActive(false);
            turnRightBody.SetActive(false);
            turnLeftBody.SetActive(true);
            currAnimation = turnLeftBody.GetComponent<SkeletonAnimation>();
        }
        currAnimation.state.SetAnimation(0, ANIMATION_RUN, true);
    }

    /// <summary>
    /// Linear search for the first index whose Id matches. When there is no match it returns 0, the
    /// same as a match at index 0.
    /// </summary>
    private int GetMoveIdFromRoadId(int moveId)
    {
        int res = 0;
        for (int i = 0; i < currRoad.Count; i++)
        {
            if (currRoad[i].Id == moveId)
            {
                res = i;
                break;
            }
        }

        return res;
    }

    /// <summary>
    /// Vector3.Angle gives an unsigned value from 0 to 180 degrees, so left and right turns of the
    /// same slope return the same result. For example, a segment vector of (1, 1, 0) gives 45.
    /// </summary>
    public float GetPlayerRotate()
    {
        float res = -1;
        res = Vector3.Angle(Vector3.up, currRoad[currMoveId].LastRoadPos - currRoad[currMoveId].LastObjectPos);
        return res;
    }

    public void SetOrderLayer(int order)
    {
    }

    /// <summary>
    /// The jump covers a hole plus two corner heights, capped at the segment length, and lasts that
    /// length divided by the current speed. For example, HoleLength 1, corner height 0.25 and speed
    /// 5 give 1.5 / 5 = 0.3 s. The tail is removed until _Jump ends.
    /// </summary>
    public void Jump()
    {
        float additionHeight = 0f;
        if (currRoad[currMoveId].CurrAction == GEnum.RoadType.BOTTOM_UP)
        {
            additionHeight = GSetting.StraightCornerHeight;
        }
        else
        {
            additionHeight = GSetting.TurnCornerHeight;
        }
        float jumpLength = GSetting.HoleLength + additionHeight * 2;
        if (currRoad[currMoveId].RoadLength < jumpLength)
        {
            jumpLength = currRoad[currMoveId].RoadLength;
        }
        jumpTime = jumpLength / currVelocity.magnitude;
        isJump = true;
        MapController.Instance.RemoveTale(gameObject);
        StartCoroutine(_Jump(jumpTime));
    }

    /// <summary>
    /// The body scales up to 1.2× over the first half and back over the second. The step is fixed
    /// from smoothDeltaTime at the start. For example, 0.3 s at 0.02 gives a step of about 0.133,
    /// so 8 frames per half. Lerp clamps t, so the last frame lands exactly on the target scale.
    /// </summary>
    IEnumerator _Jump(float jumpTime)
    {
        currAnimation.state.SetAnimation(0, ANIMATION_JUMP, false);
        float currScale = currAnimation.gameObject.transform.localScale.x;
        if (jumpTime > 0)
        {
            float t = 0;
            float delta = Time.smoothDeltaTime / (jumpTime / 2);
            while (t < 1)
            {
                t += delta;
                float scale = Mathf.Lerp(currScale, currScale * 1.2f, t);
                currAnimation.gameObject.transform.localScale = new Vector3(scale, scale, 1f);
                yield return null;
            }
            t = 0;
            while (t < 1)
            {
                t += delta;
                float scale = Mathf.Lerp(currScale * 1.2f, currScale, t);
                currAnimation.gameObject.transform.localScale = new Vector3(scale, scale, 1f);
                yield return null;
            }
        }

        // Ends the jump state, resumes running and restores the tail. Hole triggers count again
        // from here on.
        isJump = false;
        currAnimation.state.SetAnimation(0, ANIMATION_RUN, true);
        MapController.Instance.AddTale(gameObject);
    }

    /// <summary>
    /// Only the main player's first main-road segment sets the speed: the displacement to checkPos
    /// divided by the segment's Time, times GameSpeed. For example, 4 units over 2 s at GameSpeed 1
    /// gives 2 units/s, which is shared with GameController. Later segments reuse that magnitude
    /// along their direction.
    /// </summary>
    public void CalculateMoveSpeed(int moveId)
    {
        if (moveId == 0 && currSubId == 0 && GameController.Instance.MainPlayer == this)
        {
            currVelocity = ((checkPos - transform.position) / currRoad[moveId].Time) * GSetting.GameSpeed;
            GameController.Instance.playerVelocityMagnitude = currVelocity.magnitude;
            playerVelocityMagnitude = currVelocity.magnitude;
        }
        else
        {
            currVelocity = MapController.Instance.ConvertDistanceToVector(playerVelocityMagnitude, currRoad[currMoveId].CurrAction);
        }
    }

    public void CalculateMovePos(int moveId)
    {
        // Past the last segment, the player stops.
        if (moveId >= currRoad.Count)
        {
            currVelocity = Vector3.zero;
            return;
        }
        if (currRoad[moveId].CurrAction == GEnum.RoadType.UP_RIGHT || currRoad[moveId].CurrAction == GEnum.RoadType.UP_LEFT)
        {
            // The target is the current position moved by the segment's vector. For straight
            // segments, y is pinned to the road end's height.
            checkPos = transform.position + (currRoad[moveId].LastRoadPos - currRoad[moveId].LastObjectPos);
        }
        else
        {
            checkPos = transform.position + (currRoad[moveId].LastRoadPos - currRoad[moveId].LastObjectPos);
            checkPos.y = currRoad[moveId].LastRoadPos.y;
        }

        CalculateMoveSpeed(moveId);
    }

    public void AniIdle()
    {
        currAnimation.state.SetAnimation(0, ANIMATION_IDLE, true);
    }

    public void AniRun()
    {
        currAnimation.state.SetAnimation(0, ANIMATION_RUN, true);
    }

    public void AniDie()
    {
        currAnimation.state.SetAnimation(0, ANIMATION_DIE, false);
    }

    public void AniStartHold()
    {
        currAnimation.state.SetAnimation(0, ANIMATION_HOLD, true);
    }

    public void AniEndHold()
    {
        currAnimation.state.SetAnimation(0, ANIMATION_RUN, true);
    }
}
