/*
 * Lays out the sprites of one road segment of a level map from its RoadInfo and the segments
 * around it. Init caches eighteen child objects by index, hides them through Reset, reads the
 * object name as two underscore-separated indices and looks the segment up in MapController's main
 * and branch road lists to find the one that follows. It then rotates the object and sizes,
 * places, tints and shows only the pieces that the segment's direction and trap types call for.
 * Shared state comes from the MapController and UISupport singletons and GSetting constants, and
 * roadInfo must be set before Init runs.
 */
using UnityEngine;

/// <summary>
/// Component on a road-segment prefab whose children are the drawable pieces; the public GameObject
/// fields are filled by Init from child indices, not from the Inspector, which is why they are
/// hidden there.
/// </summary>
public class MapObject : MonoBehaviour
{
	[HideInInspector]
	public GameObject action;
	[HideInInspector]
	public GameObject bonus;
	[HideInInspector]
	public GameObject straight;
	[HideInInspector]
	public GameObject turn;
	[HideInInspector]
	public GameObject start;
	[HideInInspector]
	public GameObject end;
	[HideInInspector]
	public GameObject hole;
	[HideInInspector]
	public GameObject pool;
	[HideInInspector]
	public GameObject wall;
	[HideInInspector]
	public GameObject wall2;
	[HideInInspector]
	public GameObject shadowLong;
	[HideInInspector]
	public GameObject shadowShort;
	[HideInInspector]
	public GameObject shadowDown;
	[HideInInspector]
	public GameObject shadowSupport;
	[HideInInspector]
	public GameObject shadowSupportTurn;
	[HideInInspector]
	public GameObject gate;
	[HideInInspector]
	public GameObject gateSub;
	[HideInInspector]
	public GameObject text;
	/// <summary>
	/// Data for this segment: centre, length, direction, trap and previous positions. Init reads it
	/// on almost every step, so it has to be assigned before Init is called.
	/// </summary>
	public RoadInfo roadInfo;

	/// <summary>
	/// SpriteRenderer of the action child, cached in Init so the marker sprite can be swapped later
	/// in the same call.
	/// </summary>
	private SpriteRenderer actionSpr;

	/// <summary>
	/// Snapshot of roadInfo's direction and trap values, copied in Init after Reset; this class
	/// only writes these four fields.
	/// </summary>
	public GEnum.RoadType CurrAction;
	public GEnum.RoadType LastAction;
	public GEnum.TrapType CurrTrap;
	public GEnum.TrapType LastTrap;

	/// <summary>
	/// Extra local offsets added to shadowShort's position: the first for UP_RIGHT segments and the
	/// second for UP_LEFT ones, with the same x and mirrored y.
	/// </summary>
	Vector3 shadowRightDeltaVector = new Vector3(-0.15f, 0.3f, 0);
	Vector3 shadowLeftDeltaVector = new Vector3(-0.15f, -0.3f, 0);
	/// <summary>
	/// Builds the whole look of the segment in one pass; every later step depends on values worked
	/// out earlier (distance sign, cornerHeight, holeSpace, roadScale, actionDelta), so the order
	/// of the blocks matters.
	/// </summary>
	public void Init()
	{
		// Children are taken purely by position, so the prefab must keep this exact order of at
		// least eighteen children; reordering them silently swaps pieces, and a missing child
		// makes GetChild throw.
		action = transform.GetChild (0).gameObject;
		bonus = transform.GetChild (1).gameObject;
		straight = transform.GetChild (2).gameObject;
		turn = transform.GetChild (3).gameObject;
		start = transform.GetChild (4).gameObject;
		end = transform.GetChild (5).gameObject;
		hole = transform.GetChild (6).gameObject;
		pool = transform.GetChild (7).gameObject;
		wall = transform.GetChild (8).gameObject;
		wall2 = transform.GetChild (9).gameObject;
		shadowLong = transform.GetChild (10).gameObject;
		shadowShort = transform.GetChild (11).gameObject;
		shadowDown = transform.GetChild (12).gameObject;
		shadowSupport = transform.GetChild (13).gameObject;
		shadowSupportTurn = transform.GetChild (14).gameObject;
		gate = transform.GetChild (15).gameObject;
		gateSub = transform.GetChild (16).gameObject;
		text = transform.GetChild (17).gameObject;

		actionSpr = action.GetComponent<SpriteRenderer> ();

		// Called only after every child field is assigned, since Reset calls SetActive on each of
		// them. It hides all pieces so that the code below turns on just what this segment needs.
		Reset ();

		CurrAction = roadInfo.CurrAction;
		LastAction = roadInfo.LastAction;
		CurrTrap = roadInfo.CurrTrap;
		LastTrap = roadInfo.LastTrap;


		// The object name must be two integers joined by an underscore, e.g. "12_0" gives
		// roadIndex 12 and subRoadIndex 0. A name without an underscore or with non-numeric parts
		// makes this throw.
		string[] items = gameObject.name.Split ('_');
		int roadIndex = int.Parse (items [0]);
		int subRoadIndex = int.Parse (items [1]);
		Color roadColor = MapController.Instance.roadDefaultColor;
		Color shadowColor = MapController.Instance.roadShadowColor;

		// Searches every branch list in allSecondRoads for the entry whose Id equals roadIndex and
		// keeps the first match: i is the branch and j is the position inside it. With no match,
		// hasMainRoad stays false and both indices stay -1.
		bool hasMainRoad = false;
		int parentRoadIndex = -1;
		int subRoadIndex1 = -1;
		for (int i = 0; i < MapController.Instance.allSecondRoads.Count; i++) {
			for (int j = 0; j < MapController.Instance.allSecondRoads [i].Count; j++) {
				if (MapController.Instance.allSecondRoads [i] [j].Id == roadIndex) {
					parentRoadIndex = i;
					subRoadIndex1 = j;
					hasMainRoad = true;
					break;
				}
			}
			if (hasMainRoad) {
				break;
			}
		}
			
		// True when this is the last entry of allRoads, e.g. Count 20 and roadIndex 19. Most of
		// the later checks on nextRoadInfo are skipped in that case.
		bool notNextRoad = false;
		if (roadIndex + 1 >= MapController.Instance.allRoads.Count) {
			notNextRoad = true;
		}

		// Picks the following segment. A segment found in no branch takes allRoads[roadIndex + 1].
		// A branch entry that is not the last in its branch takes the main road when subRoadIndex
		// is 0, otherwise the next branch entry. The last branch entry falls back to the main
		// road. With no next road this stays a fresh RoadInfo.
		RoadInfo nextRoadInfo = new RoadInfo ();

		if (!hasMainRoad && !notNextRoad) {
			nextRoadInfo = MapController.Instance.allRoads [roadIndex + 1];
		} else if (hasMainRoad && !notNextRoad) {
			if (subRoadIndex1 < MapController.Instance.allSecondRoads [parentRoadIndex].Count -1) {
				if (subRoadIndex == 0) {
					nextRoadInfo = MapController.Instance.allRoads [roadIndex + 1];
				} else {
					nextRoadInfo = MapController.Instance.allSecondRoads [parentRoadIndex][subRoadIndex1 + 1];
				}
			} else {
				nextRoadInfo = MapController.Instance.allRoads [roadIndex + 1];
			}
		}

		transform.position = roadInfo.RoadCenter;

		straight.SetActive (true);
		SpriteRenderer roadSpr = straight.GetComponent<SpriteRenderer> ();
		roadSpr.sprite = MapController.Instance.road_1;
		roadSpr.sortingOrder = 1;
		// The HOLD tint is decided by the main-road entry at roadIndex, not by roadInfo, so a
		// branch entry with the same index is coloured the same as the main road.
		if (MapController.Instance.allRoads [roadIndex].CurrTrap == GEnum.TrapType.HOLD) {
			roadSpr.color = MapController.Instance.roadHoldColor;
		} else {
			roadSpr.color = roadColor;
		}

		// Vector3.Angle returns an unsigned angle from 0 to 180, so the side is restored by hand.
		// For a step of (1,1) the angle is 45 and 70 is added, giving 115. For (-1,1) it stays 45
		// but distance turns negative, and that sign flips offsets all through the method.
		float rotateZ = Vector3.Angle (Vector3.up, roadInfo.LastRoadPos - roadInfo.LastObjectPos);
		float distance = Vector3.Distance (roadInfo.RoadCenter, roadInfo.LastRoadPos);
		if (roadInfo.LastRoadPos.x > roadInfo.LastObjectPos.x) {
			rotateZ += 70;
		} else {
			distance = -distance;
		}
		transform.eulerAngles = new Vector3 (0, 0, rotateZ);


		//ton corner x2 cua chieu dai
		float holeSpace = 0;
		// roadScale and roadDelta collect the straight piece's local scale and position; they are
		// applied only after all the trap cases below have adjusted them.
		Vector3 roadScale = Vector3.one;
		Vector3 roadDelta = Vector3.zero;

		// Turn segments widen the straight sprite by the ratio of turn line height to straight
		// line height, since the sprite is drawn at straight width.
		if (roadInfo.CurrAction == GEnum.RoadType.UP_LEFT || roadInfo.CurrAction == GEnum.RoadType.UP_RIGHT) {
			roadScale.x = GSetting.TurnLineHeight / GSetting.StraightLineHeight;
		}
		// Each end of the segment gives up one corner. It is the turn corner by default and the
		// straight corner for UP. A zig-zag, where the segment turns against both the previous and
		// the next turn, uses Turn90CornerHeight_1 instead.
		float cornerHeight = GSetting.TurnCornerHeight;
		if (roadInfo.CurrAction == GEnum.RoadType.UP) {
			cornerHeight = GSetting.StraightCornerHeight;
		}
		if (!notNextRoad) {
			if (roadInfo.CurrAction == GEnum.RoadType.UP_RIGHT && roadInfo.LastAction == GEnum.RoadType.UP_LEFT && nextRoadInfo.CurrAction == GEnum.RoadType.UP_LEFT ||
				roadInfo.CurrAction == GEnum.RoadType.UP_LEFT && roadInfo.LastAction == GEnum.RoadType.UP_RIGHT && nextRoadInfo.CurrAction == GEnum.RoadType.UP_RIGHT) {
				cornerHeight = GSetting.Turn90CornerHeight_1;
			}
		}
		// The straight piece fills the length minus both corners. For example, RoadLength 5,
		// cornerHeight 0.5 and StraightLineHeight 1 give a y scale of 4.
		roadScale.y = ((roadInfo.RoadLength) - cornerHeight * (2)) / GSetting.StraightLineHeight;

		// These are the cases that leave a hole in the road: a hole trap, or a two-line or
		// teleport trap that keeps the previous direction and does not follow a matching teleport
		// or hold. holeSpace stays 0 in every other case, and later shadow maths relies on that.
		if (roadInfo.CurrTrap == GEnum.TrapType.HOLE ||
		    (roadInfo.CurrTrap == GEnum.TrapType.TWO_LINE_START && roadInfo.CurrAction == roadInfo.LastAction) ||
		    (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START && roadInfo.CurrAction == roadInfo.LastAction && roadInfo.LastTrap != GEnum.TrapType.TELEPORT) ||
		    (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END && roadInfo.CurrAction == roadInfo.LastAction && roadInfo.LastTrap != GEnum.TrapType.HOLD) ||
		    (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT && roadInfo.CurrAction == roadInfo.LastAction && roadInfo.LastTrap != GEnum.TrapType.TELEPORT && roadInfo.LastTrap != GEnum.TrapType.HOLD)) {
			holeSpace = GSetting.HoleLength;
			hole.SetActive (true);

			Vector3 holeScale = Vector3.one * GSetting.StraightLineHeight;
			Vector3 holeDelta = Vector3.zero;
			// If the room left after the corners cannot hold the hole, the straight piece is
			// hidden and the hole alone fills the gap. In either branch the hole is shortened by
			// the player collider at both ends.
			if (roadInfo.RoadLength - cornerHeight * (2) < holeSpace) {
				roadScale.y = 0;
				straight.SetActive (false);
				holeScale.y = GSetting.HoleLength - GSetting.PlayerCollider * 2 - 0;
			} else {
				roadScale.y = ((roadInfo.RoadLength) - cornerHeight * (2) - holeSpace) / GSetting.StraightLineHeight;
				// The straight piece shrinks by the hole and moves half a hole away from it,
				// toward the side picked by the sign of distance.
				if (distance >= 0) {
					roadDelta.y = -(holeSpace / 2);
				} else {
					roadDelta.y = holeSpace / 2;
				}
				holeScale.y = GSetting.HoleLength - GSetting.PlayerCollider * 2 - 0;
				// Puts the hole against the far corner. For example, RoadLength 6, cornerHeight
				// 0.5 and HoleLength 1 give a centre of 3 - 0.5 - 0.5 = 2, at -2 for UP and
				// UP_LEFT and at +2 for UP_RIGHT.
				if (roadInfo.CurrAction == GEnum.RoadType.UP) {
					holeDelta.y = -(roadInfo.RoadLength / 2 - cornerHeight - GSetting.HoleLength / 2);
				} else if (roadInfo.CurrAction == GEnum.RoadType.UP_RIGHT) {
					holeDelta.y = (roadInfo.RoadLength / 2 - cornerHeight - GSetting.HoleLength / 2);
				} else if (roadInfo.CurrAction == GEnum.RoadType.UP_LEFT) {
					holeDelta.y = -(roadInfo.RoadLength / 2 - cornerHeight - GSetting.HoleLength / 2);
				}
			}

			// A teleport that keeps a turn direction re-shows the straight piece even if it was
			// hidden above. It drops one corner instead of two and moves half a hole plus half a
			// corner, so the road runs up to the gate.
			if (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT &&
				roadInfo.CurrAction == roadInfo.LastAction && roadInfo.LastTrap != GEnum.TrapType.TELEPORT && roadInfo.CurrAction != GEnum.RoadType.UP) {
				straight.SetActive (true);
				if (distance >= 0) {
					roadDelta.y = -holeSpace / 2 - cornerHeight / 2;
				} else {
					roadDelta.y = holeSpace / 2 + cornerHeight / 2;
				}
				if (roadInfo.CurrAction == GEnum.RoadType.UP) {
					roadScale.y = ((roadInfo.RoadLength) - holeSpace) / GSetting.StraightLineHeight;
				} else {
					roadScale.y = ((roadInfo.RoadLength) - cornerHeight - holeSpace) / GSetting.StraightLineHeight;
				}
			}

			hole.transform.localScale = holeScale;
			hole.transform.localPosition = holeDelta;
		} else {
			// With no hole, a teleport entry trims one corner and moves half a corner. A teleport
			// right after another teleport fills the full length at the centre. The segment after
			// a teleport trims one corner and moves the opposite way, e.g. cornerHeight 0.6 gives
			// a shift of 0.3.
			if (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT) {
				if (roadInfo.LastTrap != GEnum.TrapType.TELEPORT) {
					roadScale.y = ((roadInfo.RoadLength) - cornerHeight) / GSetting.StraightLineHeight;
					if (distance >= 0) {
						roadDelta.y = -cornerHeight / 2;
					} else {
						roadDelta.y = cornerHeight / 2;
					}
				} else {
					roadScale.y = ((roadInfo.RoadLength)) / GSetting.StraightLineHeight;
					if (distance >= 0) {
						roadDelta.y = 0;
					} else {
						roadDelta.y = 0;
					}
				}

			} else if (roadInfo.LastTrap == GEnum.TrapType.TELEPORT) {
				roadScale.y = ((roadInfo.RoadLength) - cornerHeight) / GSetting.StraightLineHeight;
				if (distance >= 0) {
					roadDelta.y = cornerHeight / 2;
				} else {
					roadDelta.y = -(cornerHeight/2);
				}
			}
		}

		straight.transform.localScale = roadScale;
		straight.transform.localPosition = roadDelta;


		// Overrides the order set above: straight segments draw above turn segments, which go down
		// to order 0.
		if (roadInfo.CurrAction == GEnum.RoadType.UP) {
			roadSpr.sortingOrder = 1;
		} else {
			roadSpr.sortingOrder = 0;
		}

		// shadowLong and shadowShort each have three children: left end, centre and right end. The
		// ends get shadow_3 and shadow_2, the centres shadow_1, and all are tinted with the shared
		// shadow colour.
		Transform shadowLongLeft = shadowLong.transform.GetChild (0);
		Transform shadowLongCenter = shadowLong.transform.GetChild (1);
		Transform shadowLongRight = shadowLong.transform.GetChild (2);
		SpriteRenderer shadowLongLeftSpr = shadowLong.transform.GetChild (0).gameObject.GetComponent<SpriteRenderer> ();
		SpriteRenderer shadowLongCenterSpr = shadowLong.transform.GetChild (1).gameObject.GetComponent<SpriteRenderer> ();
		SpriteRenderer shadowLongRightSpr = shadowLong.transform.GetChild (2).gameObject.GetComponent<SpriteRenderer> ();

		SpriteRenderer shadowShortLeftSpr = shadowShort.transform.GetChild (0).gameObject.GetComponent<SpriteRenderer> ();
		SpriteRenderer shadowShortCenterSpr = shadowShort.transform.GetChild (1).gameObject.GetComponent<SpriteRenderer> ();
		SpriteRenderer shadowShortRightSpr = shadowShort.transform.GetChild (2).gameObject.GetComponent<SpriteRenderer> ();

		SpriteRenderer shadowDownSpr = shadowDown.GetComponent<SpriteRenderer> ();

		shadowLongLeftSpr.sprite = MapController.Instance.shadow_3;
		shadowLongCenterSpr.sprite = MapController.Instance.shadow_1;
		shadowLongRightSpr.sprite = MapController.Instance.shadow_2;
		shadowShortLeftSpr.sprite = MapController.Instance.shadow_3;
		shadowShortCenterSpr.sprite = MapController.Instance.shadow_1;
		shadowShortRightSpr.sprite = MapController.Instance.shadow_2;
		shadowDownSpr.sprite = MapController.Instance.shadow_1;

		shadowLongLeftSpr.color = shadowColor;
		shadowLongCenterSpr.color = shadowColor;
		shadowLongRightSpr.color = shadowColor;
		shadowShortLeftSpr.color = shadowColor;
		shadowShortCenterSpr.color = shadowColor;
		shadowShortRightSpr.color = shadowColor;
		shadowDownSpr.color = shadowColor;

		//vien boi pia giua
		SpriteRenderer supportShadowSpr = shadowSupport.GetComponent<SpriteRenderer> ();
		// The support piece takes the road colour, not the shadow colour.
		supportShadowSpr.color = roadColor;


		// The support-turn piece caps the end of a segment when the next one opens with a hole or
		// teleport, or when this one is a teleport or teleport-two-line start on a turn. A
		// same-direction turn ahead puts it 0.4 beyond half the length; a teleport on a turn puts
		// it exactly at half the length.
		if (!notNextRoad) {
			//Vien doc
			if (nextRoadInfo.CurrTrap == GEnum.TrapType.HOLE
			   || nextRoadInfo.CurrTrap == GEnum.TrapType.TELEPORT
			   || (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT && roadInfo.LastTrap == GEnum.TrapType.TELEPORT)
			   || (nextRoadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START && roadInfo.CurrTrap == GEnum.TrapType.TELEPORT)
			   || (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START && roadInfo.CurrAction != GEnum.RoadType.UP)) {
				if ((nextRoadInfo.CurrAction == roadInfo.CurrAction
				    && roadInfo.CurrAction != GEnum.RoadType.UP
				    && roadInfo.CurrTrap != GEnum.TrapType.TELEPORT)) {
					shadowSupportTurn.SetActive (true);
					SpriteRenderer supportShadowTurnSpr = shadowSupportTurn.GetComponent<SpriteRenderer> ();
					supportShadowTurnSpr.sprite = MapController.Instance.road_4;
					supportShadowTurnSpr.color = roadColor;

					Vector3 deltaA = Vector3.zero;
					// The distance sign decides which end gets the cap, and the 180 x-flip mirrors
					// the sprite for that end.
					if (distance >= 0) {
						deltaA.y = -(roadInfo.RoadLength / 2) - 0.4f;
						shadowSupportTurn.transform.localRotation = Quaternion.identity;
						shadowSupportTurn.transform.localEulerAngles = new Vector3 (180, 0, 160);
					} else {
						deltaA.y = (roadInfo.RoadLength / 2) + 0.4f;
						shadowSupportTurn.transform.localRotation = Quaternion.identity;
						shadowSupportTurn.transform.localEulerAngles = new Vector3 (0, 0, 160);
					}
					shadowSupportTurn.transform.localPosition = deltaA;
				} else if ((roadInfo.CurrTrap == GEnum.TrapType.TELEPORT && roadInfo.CurrAction != GEnum.RoadType.UP) || 
					(roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START && roadInfo.CurrAction != GEnum.RoadType.UP)) {
					shadowSupportTurn.SetActive (true);
					SpriteRenderer supportShadowTurnSpr = shadowSupportTurn.GetComponent<SpriteRenderer> ();
					supportShadowTurnSpr.sprite = MapController.Instance.road_4;
					supportShadowTurnSpr.color = roadColor;

					Vector3 deltaA = Vector3.zero;
					if (distance >= 0) {
						deltaA.y = -(roadInfo.RoadLength / 2);
						shadowSupportTurn.transform.localRotation = Quaternion.identity;
						shadowSupportTurn.transform.localEulerAngles = new Vector3 (180, 0, 160);
					} else {
						deltaA.y = (roadInfo.RoadLength / 2);
						shadowSupportTurn.transform.localRotation = Quaternion.identity;
						shadowSupportTurn.transform.localEulerAngles = new Vector3 (0, 0, 160);
					}
					shadowSupportTurn.transform.localPosition = deltaA;
				}
			}

			// Runs after the block above and so wins over it. A first teleport that keeps a turn
			// direction gets the cap at its own end, with a y-flip in place of the x-flip, turned
			// -20.
			if (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT &&
				roadInfo.CurrAction == roadInfo.LastAction && roadInfo.CurrAction != GEnum.RoadType.UP && roadInfo.LastTrap != GEnum.TrapType.TELEPORT) {
				shadowSupportTurn.SetActive (true);
				SpriteRenderer supportShadowTurnSpr = shadowSupportTurn.GetComponent<SpriteRenderer> ();
				supportShadowTurnSpr.sprite = MapController.Instance.road_4;
				supportShadowTurnSpr.color = roadColor;

				Vector3 deltaA = Vector3.zero;
				if (distance >= 0) {
					deltaA.y = -(roadInfo.RoadLength / 2);
					shadowSupportTurn.transform.localRotation = Quaternion.identity;
					shadowSupportTurn.transform.localEulerAngles = new Vector3 (0, 180, -20);
				} else {
					deltaA.y = (roadInfo.RoadLength / 2);
					shadowSupportTurn.transform.localRotation = Quaternion.identity;
					shadowSupportTurn.transform.localEulerAngles = new Vector3 (0, 0, -20);
				}
				shadowSupportTurn.transform.localPosition = deltaA;
			}
		}
		//tren
		if (roadInfo.CurrTrap == GEnum.TrapType.HOLE &&
			roadInfo.RoadLength - cornerHeight * (2) < holeSpace) {
			// When a hole trap has swallowed the whole straight piece, only an end shadow is
			// drawn: shadowDown for UP, and shadowShort plus shadowSupport on the matching side
			// for the turns.
			if (roadInfo.CurrAction == GEnum.RoadType.UP) {
				if (roadInfo.CurrTrap == GEnum.TrapType.HOLE) {
					shadowDown.SetActive (true);

					Vector3 shadowDelta = Vector3.zero;
					// Puts the shadow below the remaining edge. For example, RoadLength 6,
					// cornerHeight 0.5, holeSpace 1 and StraightShadowY 0.4 give -(3 - 0.5 - 1 +
					// 0.2) = -1.7.
					shadowDelta.y = -(roadInfo.RoadLength / 2 - cornerHeight - holeSpace + GSetting.StraightShadowY / 2);
					shadowDown.transform.localPosition = shadowDelta;
				}
			} else if (roadInfo.CurrAction == GEnum.RoadType.UP_RIGHT) {
				shadowShort.SetActive (true);
				shadowSupport.SetActive (true);

				Vector3 deltaA = Vector3.zero;
				deltaA.y = roadInfo.RoadLength / 2 - cornerHeight - holeSpace + GSetting.TurnShadowY / 2;
				shadowShort.transform.localPosition = deltaA + shadowRightDeltaVector;
				shadowShort.transform.localRotation = Quaternion.identity;
				shadowShort.transform.localEulerAngles = new Vector3 (180, 0, -20);
			} else if (roadInfo.CurrAction == GEnum.RoadType.UP_LEFT) {
				shadowShort.SetActive (true);
				shadowSupport.SetActive (true);

				Vector3 deltaA = Vector3.zero;
				deltaA.y = -(roadInfo.RoadLength / 2 - cornerHeight - holeSpace + GSetting.TurnShadowY / 2);
				shadowShort.transform.localPosition = deltaA + shadowLeftDeltaVector;
				shadowShort.transform.localRotation = Quaternion.identity;
				shadowShort.transform.localEulerAngles = new Vector3 (0, 0, -20);
			}
		} else if (roadInfo.CurrAction == GEnum.RoadType.UP) {
			// Straight segments only get a bottom shadow at an opening. Only the after-teleport
			// case without one of these traps leaves out cornerHeight, because that segment keeps
			// its far corner.
			if (roadInfo.CurrTrap == GEnum.TrapType.HOLE || roadInfo.LastTrap == GEnum.TrapType.TELEPORT || 
				roadInfo.CurrTrap == GEnum.TrapType.TWO_LINE_START ||
				roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START || roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END) {
				shadowDown.SetActive (true);
				Vector3 shadowDelta = Vector3.zero;
				if (roadInfo.CurrTrap == GEnum.TrapType.HOLE
					|| roadInfo.CurrTrap == GEnum.TrapType.TWO_LINE_START
					|| roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START 
					|| roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END) {
					shadowDelta.y = -(roadInfo.RoadLength / 2 - cornerHeight - holeSpace + GSetting.StraightShadowY / 2);
				} else {
					shadowDelta.y = -(roadInfo.RoadLength / 2 - holeSpace + GSetting.StraightShadowY / 2);
				}
				shadowDown.transform.localPosition = shadowDelta;
			}
		} else if (roadInfo.CurrAction == GEnum.RoadType.UP_RIGHT) {
			// The long shadow lies sideways: turned -90 on z and pushed out by half the turn line
			// plus half the shadow depth. It keeps the straight piece's y offset so it follows any
			// shift made above.
			shadowLong.SetActive (true);
			shadowLong.transform.localRotation = Quaternion.identity;
			shadowLong.transform.localEulerAngles = new Vector3 (0, 0, -90);

			Vector3 shadowRotate = straight.transform.localPosition;
			shadowRotate.x = -(GSetting.TurnLineHeight / 2 +  GSetting.TurnShadowY / 2);
			shadowLong.transform.localPosition = shadowRotate;

			// The centre strip's x scale is the length it must cover divided by ShadowWidth, and
			// its x position moves it along the edge. Each case takes off the end caps, the hole
			// and the corners that a neighbouring turn covers, or adds a corner back when a
			// teleport neighbour leaves a gap.
			Vector3 longCenterScale = Vector3.one;
			Vector3 longCenterDelta = Vector3.zero;
			if (roadInfo.LastTrap == GEnum.TrapType.TELEPORT) {
				if (roadInfo.CurrTrap != GEnum.TrapType.TELEPORT) {
					if (nextRoadInfo.CurrAction == GEnum.RoadType.UP_LEFT) {
						longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartWidth + GSetting.TurnCornerHeight + cornerHeight) / GSetting.ShadowWidth;
						longCenterDelta.x = cornerHeight - GSetting.ShadowStartWidth / 2 + GSetting.TurnCornerHeight / 2;
					} else {
						longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartWidth + cornerHeight) / GSetting.ShadowWidth;
						longCenterDelta.x = cornerHeight - GSetting.ShadowStartWidth / 2;
					}
				} else {
					longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartWidth + cornerHeight) / GSetting.ShadowWidth;
					longCenterDelta.x = GSetting.ShadowStartWidth / 4;
				}
			} else {
				if (!notNextRoad) {
					if (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT) {
						if (roadInfo.LastAction != roadInfo.CurrAction) {
							longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartWidth) / GSetting.ShadowWidth;
							longCenterDelta.x = GSetting.ShadowStartWidth / 4;
						} else {
							longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartWidth - holeSpace) / GSetting.ShadowWidth;
							longCenterDelta.x = GSetting.ShadowStartWidth / 4;
						}
					} else if (roadInfo.LastAction == GEnum.RoadType.UP_LEFT) {
						if (nextRoadInfo.CurrAction != GEnum.RoadType.UP_LEFT) {
							if (nextRoadInfo.CurrAction == GEnum.RoadType.UP) {
								longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartWidth - cornerHeight - holeSpace) / GSetting.ShadowWidth;
								longCenterDelta.x = ((GSetting.Turn90CornerHeight_1 + GSetting.Turn90CornerHeight_2) - cornerHeight)/ 2;
							} else {
								longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartWidth - cornerHeight - holeSpace + 0.4f) / GSetting.ShadowWidth;
								longCenterDelta.x = ((GSetting.Turn90CornerHeight_1 + GSetting.Turn90CornerHeight_2) - cornerHeight + 0.4f) / 2;
							}
						} else {
							longCenterScale.x = (roadInfo.RoadLength - (GSetting.Turn90CornerHeight_1) + (GSetting.Turn90CornerHeight_2) - holeSpace) / GSetting.ShadowWidth;
							longCenterDelta.x = ((GSetting.Turn90CornerHeight_1) + (GSetting.Turn90CornerHeight_2)) / 2;
						}
					} else if (nextRoadInfo.CurrAction == GEnum.RoadType.UP_LEFT) {
						longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartDeltaWidth - cornerHeight + (GSetting.Turn90CornerHeight_1) - holeSpace) / GSetting.ShadowWidth;
						longCenterDelta.x = ((GSetting.Turn90CornerHeight_1) + (GSetting.Turn90CornerHeight_2) - cornerHeight)/2;
					} else {
						// When the next segment opens with a hole or a same-direction teleport, no
						// end cap is taken off. The strip then runs the full length less any hole,
						// shifted by one corner.
						if (nextRoadInfo.CurrTrap == GEnum.TrapType.HOLE || 
							(roadInfo.CurrAction == nextRoadInfo.CurrAction &&
							(nextRoadInfo.CurrTrap == GEnum.TrapType.TELEPORT || nextRoadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START))) {
							longCenterScale.x = (roadInfo.RoadLength - holeSpace) / GSetting.ShadowWidth;
							longCenterDelta.x = cornerHeight;
						} else {
							longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartWidth - holeSpace) / GSetting.ShadowWidth;
							longCenterDelta.x = cornerHeight - GSetting.ShadowStartWidth / 2;
						}
					}
				} else {
					longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartWidth - holeSpace) / GSetting.ShadowWidth;
					longCenterDelta.x = cornerHeight - GSetting.ShadowStartWidth / 2;
				}
			}
			shadowLongCenter.transform.localScale = longCenterScale;
			shadowLongCenter.transform.localPosition = longCenterDelta;


			// The end caps sit at the centre plus or minus half the strip's width plus half a cap,
			// so they butt against it. For example, scale 3, ShadowWidth 1 and ShadowStartWidth
			// 0.4 put them 1.7 either side. The y-flip mirrors both caps on this side.
			Vector3 shadowScale = shadowLongCenter.transform.localPosition;
			Vector3 shadowScale2 = shadowLongCenter.transform.localPosition;
			shadowScale.x -= (longCenterScale.x) * (GSetting.ShadowWidth) / 2 + GSetting.ShadowStartWidth / 2;
			shadowLongLeft.transform.localPosition = shadowScale;
			shadowLongLeft.transform.localRotation = Quaternion.identity;
			shadowLongLeft.transform.localEulerAngles = new Vector3(0, 180, 0);

			shadowScale2.x += (longCenterScale.x) * (GSetting.ShadowWidth) / 2 + GSetting.ShadowStartWidth / 2;
			shadowLongRight.transform.localPosition = shadowScale2;
			shadowLongRight.transform.localRotation = Quaternion.identity;
			shadowLongRight.transform.localEulerAngles = new Vector3(0, 180, 0);

			// A short shadow and a support piece close the road's edge where a hole or teleport
			// opens it. A hole or first teleport pulls them in by a corner and the hole; otherwise
			// they sit at half the length.
			if (roadInfo.CurrTrap == GEnum.TrapType.HOLE || roadInfo.LastTrap == GEnum.TrapType.TELEPORT
				|| (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT && roadInfo.CurrAction == roadInfo.LastAction)
				|| (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END && roadInfo.CurrAction == roadInfo.LastAction)) {
				shadowShort.SetActive (true);
				shadowSupport.SetActive (true);
				Vector3 shadowShortScale = Vector3.zero;
				Vector3 shadowSupportScale = Vector3.zero;
				if (roadInfo.CurrTrap == GEnum.TrapType.HOLE
					|| (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT && roadInfo.CurrAction == roadInfo.LastAction && roadInfo.LastTrap != GEnum.TrapType.TELEPORT)) {
					shadowShortScale.y = roadInfo.RoadLength / 2 - cornerHeight - holeSpace + GSetting.TurnShadowY / 2;
					shadowSupportScale.y = roadInfo.RoadLength / 2 - cornerHeight - holeSpace;
				} else {
					shadowShortScale.y = roadInfo.RoadLength / 2 + GSetting.TurnShadowY / 2;
					shadowSupportScale.y = roadInfo.RoadLength / 2;
				}
				shadowShort.transform.localPosition = shadowShortScale + shadowRightDeltaVector;
				shadowShort.transform.localRotation = Quaternion.identity;
				shadowShort.transform.localEulerAngles = new Vector3 (180, 0, -20);
				shadowSupport.transform.localPosition = shadowSupportScale;
				shadowSupport.transform.localRotation = Quaternion.identity;
				shadowSupport.transform.localEulerAngles = new Vector3 (180, 0, -20);
			} else {
				if (!notNextRoad) {
					// Teleport segments not handled above only get a support piece at the opposite
					// end, turned 160 and flipped on x.
					if (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT || roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END) {
						shadowSupport.SetActive (true);
						Vector3 shadowSupportScale = Vector3.zero;
						shadowSupportScale.y = -roadInfo.RoadLength / 2;
						shadowSupport.transform.localPosition = shadowSupportScale;
						shadowSupport.transform.localRotation = Quaternion.identity;
						shadowSupport.transform.localEulerAngles = new Vector3 (180, 0, 160);
					}
				}
			}
		} else if (roadInfo.CurrAction == GEnum.RoadType.UP_LEFT) {
			// Mirror of the UP_RIGHT block: the same length formulas with the x offsets negated,
			// end caps swapped and no y-flip, and short shadows placed at negative y with
			// shadowLeftDeltaVector.
			shadowLong.SetActive (true);
			shadowLong.transform.localRotation = Quaternion.identity;
			shadowLong.transform.localEulerAngles = new Vector3 (0, 0, -90);

			Vector3 shadowRotate = straight.transform.localPosition;
			shadowRotate.x = -(GSetting.TurnLineHeight/2 +  GSetting.TurnShadowY / 2);
			shadowLong.transform.localPosition = shadowRotate;

			Vector3 longCenterScale = Vector3.one;
			Vector3 longCenterDelta = Vector3.zero;
			if (roadInfo.LastTrap == GEnum.TrapType.TELEPORT) {
				if (roadInfo.CurrTrap != GEnum.TrapType.TELEPORT) {
					if (nextRoadInfo.CurrAction == GEnum.RoadType.UP_RIGHT) {
						longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartWidth + GSetting.TurnCornerHeight + cornerHeight) / GSetting.ShadowWidth;
						longCenterDelta.x = -cornerHeight + GSetting.ShadowStartWidth / 2 - GSetting.TurnCornerHeight / 2;
					} else {
						longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartWidth + cornerHeight) / GSetting.ShadowWidth;
						longCenterDelta.x = -cornerHeight + GSetting.ShadowStartWidth / 2;
					}
				} else {
					longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartWidth + cornerHeight) / GSetting.ShadowWidth;
					longCenterDelta.x = -GSetting.ShadowStartWidth / 4;
				}
			} else {
				if (!notNextRoad) {
					if (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT) {
						if (roadInfo.LastAction != roadInfo.CurrAction) {
							longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartWidth) / GSetting.ShadowWidth;
							longCenterDelta.x = -GSetting.ShadowStartWidth / 4;
						} else {
							longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartWidth - holeSpace) / GSetting.ShadowWidth;
							longCenterDelta.x = -GSetting.ShadowStartWidth / 4;
						}
					} else if (roadInfo.LastAction == GEnum.RoadType.UP_RIGHT) {
						if (nextRoadInfo.CurrAction != GEnum.RoadType.UP_RIGHT) {
							if (nextRoadInfo.CurrAction == GEnum.RoadType.UP) {
								longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartWidth - cornerHeight - holeSpace) / GSetting.ShadowWidth;
								longCenterDelta.x = -((GSetting.Turn90CornerHeight_1 + GSetting.Turn90CornerHeight_2) - cornerHeight) / 2;
							} else {
								longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartWidth - cornerHeight - holeSpace + 0.4f) / GSetting.ShadowWidth;
								longCenterDelta.x = -((GSetting.Turn90CornerHeight_1 + GSetting.Turn90CornerHeight_2) - cornerHeight + 0.4f) / 2;
							}
						} else {
							longCenterScale.x = (roadInfo.RoadLength - (GSetting.Turn90CornerHeight_1) + (GSetting.Turn90CornerHeight_2) - holeSpace) / GSetting.ShadowWidth;
							longCenterDelta.x = -((GSetting.Turn90CornerHeight_1 + GSetting.Turn90CornerHeight_2) / 2);
						}
					} else if (nextRoadInfo.CurrAction == GEnum.RoadType.UP_RIGHT) {
						longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartDeltaWidth - cornerHeight + GSetting.Turn90CornerHeight_1 - holeSpace) / GSetting.ShadowWidth;
						longCenterDelta.x = -((GSetting.Turn90CornerHeight_1 + GSetting.Turn90CornerHeight_2 - cornerHeight) /2);
					} else {
						if (nextRoadInfo.CurrTrap == GEnum.TrapType.HOLE ||
							(roadInfo.CurrAction == nextRoadInfo.CurrAction && 
							(nextRoadInfo.CurrTrap == GEnum.TrapType.TELEPORT || nextRoadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START))) {
							longCenterScale.x = (roadInfo.RoadLength - holeSpace) / GSetting.ShadowWidth;
							longCenterDelta.x = -cornerHeight;
						} else {
							longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartWidth - holeSpace) / GSetting.ShadowWidth;
							longCenterDelta.x = -cornerHeight + GSetting.ShadowStartWidth / 2;
						}
					}
				} else {
					longCenterScale.x = (roadInfo.RoadLength - GSetting.ShadowStartWidth - holeSpace) / GSetting.ShadowWidth; 
					longCenterDelta.x = -cornerHeight + GSetting.ShadowStartWidth / 2;
				}
			}
			shadowLongCenter.transform.localScale = longCenterScale;
			shadowLongCenter.transform.localPosition = longCenterDelta;


			Vector3 shadowScale = shadowLongCenter.transform.localPosition;
			Vector3 shadowScale2 = shadowLongCenter.transform.localPosition;
			shadowScale.x += (longCenterScale.x) * (GSetting.ShadowWidth) / 2 + GSetting.ShadowStartWidth / 2;
			shadowScale2.x -= (longCenterScale.x) * (GSetting.ShadowWidth) / 2 + GSetting.ShadowStartWidth / 2;
			shadowLongLeft.transform.localPosition = shadowScale;
			shadowLongLeft.transform.localRotation = Quaternion.identity;
			shadowLongLeft.transform.localEulerAngles = new Vector3(0, 0, 0);

			shadowLongRight.transform.localPosition = shadowScale2;
			shadowLongRight.transform.localRotation = Quaternion.identity;
			shadowLongRight.transform.localEulerAngles = new Vector3(0, 0, 0);

			if (roadInfo.CurrTrap == GEnum.TrapType.HOLE || roadInfo.LastTrap == GEnum.TrapType.TELEPORT
				|| (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT && roadInfo.CurrAction == roadInfo.LastAction)
				|| (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END && roadInfo.CurrAction == roadInfo.LastAction)) {
				shadowShort.SetActive (true);
				shadowSupport.SetActive (true);
				Vector3 shadowShortScale = Vector3.zero;
				Vector3 shadowSupportScale = Vector3.zero;
				if (roadInfo.CurrTrap == GEnum.TrapType.HOLE
					|| (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT && roadInfo.CurrAction == roadInfo.LastAction && roadInfo.LastTrap != GEnum.TrapType.TELEPORT)) {
					shadowShortScale.y = -(roadInfo.RoadLength / 2 - cornerHeight - holeSpace + GSetting.TurnShadowY / 2);
					shadowSupportScale.y = -(roadInfo.RoadLength / 2 - cornerHeight - holeSpace);
				} else {
					shadowShortScale.y = -(roadInfo.RoadLength / 2 + GSetting.TurnShadowY / 2);
					shadowSupportScale.y = -(roadInfo.RoadLength / 2);
				}
				shadowShort.transform.localPosition = shadowShortScale + shadowLeftDeltaVector;
				shadowShort.transform.localRotation = Quaternion.identity;
				shadowShort.transform.localEulerAngles = new Vector3 (0, 0, -20);
				shadowSupport.transform.localPosition = shadowSupportScale;
				shadowSupport.transform.localRotation = Quaternion.identity;
				shadowSupport.transform.localEulerAngles = new Vector3 (0, 0, -20);
			} else {
				if (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT || roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END) {
					shadowSupport.SetActive (true);
					Vector3 shadowSupportScale = Vector3.zero;
					shadowSupportScale.y = roadInfo.RoadLength / 2;
					shadowSupport.transform.localPosition = shadowSupportScale;
					shadowSupport.transform.localRotation = Quaternion.identity;
					shadowSupport.transform.localEulerAngles = new Vector3 (0, 0, 160);
				}
			}
		}

		//bat dau chay
		SpriteRenderer startSpr = start.GetComponent<SpriteRenderer> ();
		// The start cap uses the same main-road HOLD tint rule as the straight piece.
		if (MapController.Instance.allRoads [roadIndex].CurrTrap == GEnum.TrapType.HOLD) {
			startSpr.color = MapController.Instance.roadHoldColor;
		} else {
			startSpr.color = roadColor;
		}
		// The first road never gets a start cap. A straight continuation not coming out of a
		// teleport gets a cap at the entry end: 0.2 in from -RoadLength/2 for UP, or 0.14 past the
		// end picked by distance for turns.
		if (roadIndex != 0) {
			if ((roadInfo.CurrAction == roadInfo.LastAction && roadInfo.LastTrap != GEnum.TrapType.TELEPORT) ||
				(roadInfo.CurrAction == roadInfo.LastAction && roadInfo.CurrTrap == GEnum.TrapType.TWO_LINE_START)) {
				start.SetActive (true);
				Vector3 startDelta = Vector3.zero;
				Vector3 startScale = Vector3.one;
				if (roadInfo.CurrAction == GEnum.RoadType.UP) {
					startDelta.y = -roadInfo.RoadLength / 2 + 0.2f;
					startScale.x = roadScale.x;
					startScale.y = 0.6f;
				} else {
					if (distance >= 0) {
						startDelta.y = roadInfo.RoadLength / 2 + 0.14f;
					} else {
						startDelta.y = -(roadInfo.RoadLength / 2 + 0.14f);
					}
					startScale.x = roadScale.x;
					startScale.y = 0.49f;
				}
				start.transform.localPosition = startDelta;
				start.transform.localScale = startScale;
			} else if (!notNextRoad) {
				// Otherwise, a branch-opening turn segment before a same-direction hole, or a
				// teleport-two-line turn, gets a thinner cap 0.33 inside the entry end.
				if (roadInfo.CurrAction != GEnum.RoadType.UP && roadInfo.CurrAction == nextRoadInfo.CurrAction && 
					nextRoadInfo.CurrTrap == GEnum.TrapType.HOLE && subRoadIndex == 0 && hasMainRoad) {
					start.SetActive (true);
					Vector3 startDelta = Vector3.zero;
					Vector3 startScale = Vector3.one;
					if (distance >= 0) {
						startDelta.y = -roadInfo.RoadLength / 2 + 0.33f;
					} else {
						startDelta.y = roadInfo.RoadLength / 2 - 0.33f;
					}
					startScale.x = roadScale.x;
					startScale.y = 0.31f;
					start.transform.localPosition = startDelta;
					start.transform.localScale = startScale;
				} else if ((roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END && roadInfo.CurrAction != GEnum.RoadType.UP) ||
					(roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START && roadInfo.CurrAction != GEnum.RoadType.UP)) {
					start.SetActive (true);
					Vector3 startDelta = Vector3.zero;
					Vector3 startScale = Vector3.one;
					if (distance >= 0) {
						startDelta.y = -roadInfo.RoadLength / 2 + 0.33f;
					} else {
						startDelta.y = roadInfo.RoadLength / 2 - 0.33f;
					}
					startScale.x = roadScale.x;
					startScale.y = 0.31f;
					start.transform.localPosition = startDelta;
					start.transform.localScale = startScale;
				}
			}

			// Runs after the cases above, so a plain turn not after a teleport always ends with
			// this cap: scale 0.66, exactly at half the length on the side given by distance.
			if (roadInfo.CurrTrap == GEnum.TrapType.NONE && roadInfo.LastTrap != GEnum.TrapType.TELEPORT) {
				if (roadInfo.CurrAction == GEnum.RoadType.UP_LEFT || roadInfo.CurrAction == GEnum.RoadType.UP_RIGHT) {
					start.SetActive (true);
					Vector3 startDelta = Vector3.zero;
					Vector3 startScale = Vector3.one;
					if (roadInfo.CurrAction == GEnum.RoadType.UP) {
						startDelta.y = -roadInfo.RoadLength / 2;
						startScale.x = roadScale.x;
						startScale.y = 0.5f;
					} else {
						if (distance >= 0) {
							startDelta.y = roadInfo.RoadLength / 2;
						} else {
							startDelta.y = -(roadInfo.RoadLength / 2);
						}
						startScale.x = roadScale.x;
						startScale.y = 0.66f;
					}
					start.transform.localPosition = startDelta;
					start.transform.localScale = startScale;
				}
			}
		}

		//manh
		Vector3 actionDelta = new Vector3 (0, distance, 0);
		if (roadIndex != 0) {
			action.SetActive (true);
			action.transform.localScale = new Vector3 (1, 1, 1);
			action.transform.localPosition = actionDelta;
			// Setting the world rotation cancels the segment's own rotation, so the marker sprite
			// stays upright.
			action.transform.rotation = Quaternion.identity;
			// Nothing is shown after a teleport. Tap-like traps and the first segment of a hold
			// run show perfect_1 when coming from a straight segment and perfect_2 from a turn;
			// everything else gets the transparent sprite.
			if (roadInfo.LastTrap == GEnum.TrapType.TELEPORT) {
				actionSpr.sprite = UISupport.Instance.objectAtlas.GetSprite ("transparent");
			} else if (roadInfo.CurrTrap == GEnum.TrapType.TAP || roadInfo.CurrTrap == GEnum.TrapType.HOLE || 
				roadInfo.CurrTrap == GEnum.TrapType.TELEPORT 
				|| roadInfo.CurrTrap == GEnum.TrapType.TWO_LINE_START || 
				roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START ||
				roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END ||
				(roadInfo.CurrTrap == GEnum.TrapType.HOLD && roadInfo.LastTrap != GEnum.TrapType.HOLD)) {
				if (roadInfo.LastAction == GEnum.RoadType.UP) {
					actionSpr.sprite = UISupport.Instance.objectAtlas.GetSprite ("perfect_1");
				} else {
					actionSpr.sprite = UISupport.Instance.objectAtlas.GetSprite ("perfect_2");
				}
			} else {
				actionSpr.sprite = UISupport.Instance.objectAtlas.GetSprite ("transparent");
			}
		}

		//soi
		pool.SetActive (true);
		// The pool sits at the mirror of the marker, at the other end of the segment.
		Vector3 poolDelta = actionDelta;
		poolDelta.y = -poolDelta.y;
		pool.transform.localPosition = poolDelta;

		// A corner piece is only needed when the direction changes and the segment does not come
		// out of a teleport or teleport-two-line start; the flag set here stays off from Reset in
		// the other cases.
		if (roadInfo.CurrAction == roadInfo.LastAction || roadInfo.LastTrap == GEnum.TrapType.TELEPORT
			|| roadInfo.LastTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START) {
			turn.SetActive (false);
		} else {
			SpriteRenderer turnSpr = turn.GetComponent<SpriteRenderer> ();
			turnSpr.color = roadColor;
			// Turning into UP uses road_2, mirrored on x when coming from the right and on z when
			// coming from the left. The first road gets no corner.
			if (roadInfo.CurrAction == GEnum.RoadType.UP) {
				if (roadIndex != 0) {
					if (roadInfo.LastAction == GEnum.RoadType.UP_RIGHT) {
						turn.SetActive (true);
						turn.transform.localPosition = actionDelta;
						turn.transform.localRotation = Quaternion.identity;
						turn.transform.localEulerAngles = new Vector3 (180, 0, 0);
						turnSpr.sprite = MapController.Instance.road_2;
					} else if (roadInfo.LastAction == GEnum.RoadType.UP_LEFT) {
						turn.SetActive (true);
						turn.transform.localPosition = actionDelta;
						turn.transform.localRotation = Quaternion.identity;
						turn.transform.localEulerAngles = new Vector3 (0, 0, 180);
						turnSpr.sprite = MapController.Instance.road_2;
					}
				}
			} else if (roadInfo.CurrAction == GEnum.RoadType.UP_RIGHT) {
				// A right-after-left zig-zag uses road_5, or road_6 when a hole follows, turned 90
				// on z. Coming from UP uses road_2, or road_3 with a hole, turned -55.
				if (roadInfo.LastAction == GEnum.RoadType.UP_LEFT) {
					turn.SetActive (true);
					//doi sprite
					if (roadInfo.CurrTrap == GEnum.TrapType.HOLE) {
						turnSpr.sprite = MapController.Instance.road_6;
					} else {
						turnSpr.sprite = MapController.Instance.road_5;
					}

					turn.transform.localRotation = Quaternion.identity;
					turn.transform.localEulerAngles = new Vector3 (180, 0, 90);
					turn.transform.localPosition = actionDelta;
				} else {
					turn.SetActive (true);
					//doi sprite
					if (roadInfo.CurrTrap == GEnum.TrapType.HOLE) {
						turnSpr.sprite = MapController.Instance.road_3;
					} else {
						turnSpr.sprite = MapController.Instance.road_2;
					}

					turn.transform.localRotation = Quaternion.identity;
					turn.transform.localEulerAngles = new Vector3 (180, 0, -55);
					turn.transform.localPosition = actionDelta;
				}
			} else if (roadInfo.CurrAction == GEnum.RoadType.UP_LEFT) {
				// Same choice of sprites for left turns, without the x-flip that mirrors the
				// right-hand versions.
				if (roadInfo.LastAction == GEnum.RoadType.UP_RIGHT) {
					turn.SetActive (true);
					//doi sprite
					if (roadInfo.CurrTrap == GEnum.TrapType.HOLE) {
						turnSpr.sprite = MapController.Instance.road_6;
					} else {
						turnSpr.sprite = MapController.Instance.road_5;
					}

					turn.transform.localRotation = Quaternion.identity;
					turn.transform.localEulerAngles = new Vector3 (0, 0, 90);
					turn.transform.localPosition = actionDelta;
				} else {
					turn.SetActive (true);
					//doi sprite
					if (roadInfo.CurrTrap == GEnum.TrapType.HOLE) {
						turnSpr.sprite = MapController.Instance.road_3;
					} else {
						turnSpr.sprite = MapController.Instance.road_2;
					}

					turn.transform.localRotation = Quaternion.identity;
					turn.transform.localEulerAngles = new Vector3 (0, 0, -55);
					turn.transform.localPosition = actionDelta;
				}
			}
		}

		//tuong
		wall.SetActive (true);
		wall.transform.localRotation = Quaternion.identity;
		wall.transform.localPosition = Vector3.zero;
		// The wall spans the whole segment plus one line height and is one line height wide. For
		// example, RoadLength 5 and StraightLineHeight 1 give a 1 by 6 wall.
		Vector3 wallScale = Vector3.one;
		wallScale.x = GSetting.StraightLineHeight;
		wallScale.y = (roadInfo.RoadLength) + GSetting.StraightLineHeight;
		wall.transform.localScale = wallScale;

		// Both bonus checks write to the same child, so an index in both lists ends up as a
		// diamond, because that check runs second and overwrites the name and sprite.
		if (MapController.Instance.stars.Contains (roadIndex)) {
			bonus.SetActive (true);
			bonus.name = "1.star";
			bonus.transform.rotation = Quaternion.identity;
			SpriteRenderer starSpr = bonus.GetComponent<SpriteRenderer> ();
			starSpr.sprite = UISupport.Instance.objectAtlas.GetSprite ("star_road");
		}
		if (MapController.Instance.diamons.Contains (roadIndex)) {
			bonus.SetActive (true);
			bonus.name = "1.diamon";
			bonus.transform.rotation = Quaternion.identity;
			SpriteRenderer diamonSpr = bonus.GetComponent<SpriteRenderer> ();
			diamonSpr.sprite = UISupport.Instance.objectAtlas.GetSprite ("diamon_road");
		}

		// Teleport-type segments get a gate at the mirrored end, like the pool, moved 0.6 sideways
		// on turns and drawn at sorting order 3.
		if (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT
			|| roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END
			|| roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START) {
			gate.SetActive (true);
			SpriteRenderer gateSpr = gate.GetComponent<SpriteRenderer> ();
			Vector3 gateDeltaA = actionDelta;
			// On straight segments only y moves, by +0.6 past the mirrored end. On turns x also
			// moves 0.6, and y goes -0.6 for UP_RIGHT and +0.6 for UP_LEFT, with the turns flipped
			// to match.
			if (roadInfo.CurrAction == GEnum.RoadType.UP) {
				gateDeltaA.y = -gateDeltaA.y + 0.6f;
				gateSpr.sprite = UISupport.Instance.objectAtlas.GetSprite ("gate_10");
				gate.transform.localRotation = Quaternion.identity;
			} else {
				gateDeltaA.x += 0.6f;
				gateSpr.sprite = UISupport.Instance.objectAtlas.GetSprite ("gate_11");
				if (roadInfo.CurrAction == GEnum.RoadType.UP_RIGHT) {
					gateDeltaA.y = -gateDeltaA.y - 0.6f;
					gate.transform.localRotation = Quaternion.identity;
					gate.transform.localEulerAngles = new Vector3 (180, 0, -55);
				} else {
					gateDeltaA.y = -gateDeltaA.y + 0.6f;
					gate.transform.localRotation = Quaternion.identity;
					gate.transform.localEulerAngles = new Vector3 (0, 0, -55);
				}
			}
			gate.transform.localPosition = gateDeltaA;
			gateSpr.sortingOrder = 3;

			// When a teleport follows a teleport, a second gate is placed with the same rules, so
			// the segment shows a gate at its exit.
			if (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT
				&& roadInfo.LastTrap == GEnum.TrapType.TELEPORT
				|| (roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START && roadInfo.LastTrap == GEnum.TrapType.TELEPORT)) {
				gateSub.SetActive (true);
				SpriteRenderer gateSubSpr = gateSub.GetComponent<SpriteRenderer> ();

				Vector3 gateDeltaB = actionDelta;
				if (roadInfo.CurrAction == GEnum.RoadType.UP) {
					gateDeltaB.y = -gateDeltaB.y + 0.6f;
					gateSubSpr.sprite = UISupport.Instance.objectAtlas.GetSprite ("gate_10");
					gateSub.transform.localRotation = Quaternion.identity;
				} else {
					gateDeltaB.x += 0.6f;
					gateSubSpr.sprite = UISupport.Instance.objectAtlas.GetSprite ("gate_11");
					if (roadInfo.CurrAction == GEnum.RoadType.UP_RIGHT) {
						gateDeltaB.y = -gateDeltaB.y - 0.6f;
						gateSub.transform.localRotation = Quaternion.identity;
						gateSub.transform.localEulerAngles = new Vector3 (180, 0, -55);
					} else {
						gateDeltaB.y = -gateDeltaB.y + 0.6f;
						gateSub.transform.localRotation = Quaternion.identity;
						gateSub.transform.localEulerAngles = new Vector3 (0, 0, -55);
					}
				}
				gateSub.transform.localPosition = gateDeltaB;
				gateSubSpr.sortingOrder = 3;
			}
		}

		// Runs after the block above: a segment after a teleport reuses the gate at the joining
		// point, not mirrored, moved 0.7 and ±0.2 on turns, and puts it at order 20 so it draws
		// above the road.
		if (roadInfo.LastTrap == GEnum.TrapType.TELEPORT) {
			gate.SetActive (true);
			SpriteRenderer gateSpr = gate.GetComponent<SpriteRenderer> ();
			Vector3 gateDeltaA = actionDelta;
			if (roadInfo.CurrAction == GEnum.RoadType.UP) {
				gateSpr.sprite = UISupport.Instance.objectAtlas.GetSprite ("gate_10");
				gate.transform.localRotation = Quaternion.identity;
			} else {
				gateDeltaA.x += 0.7f;
				gateSpr.sprite = UISupport.Instance.objectAtlas.GetSprite ("gate_11");
				if (roadInfo.CurrAction == GEnum.RoadType.UP_RIGHT) {
					gateDeltaA.y = gateDeltaA.y - 0.2f;
					gate.transform.localRotation = Quaternion.identity;
					gate.transform.localEulerAngles = new Vector3 (180, 0, -55);
				} else {
					gateDeltaA.y = gateDeltaA.y + 0.2f;
					gate.transform.localRotation = Quaternion.identity;
					gate.transform.localEulerAngles = new Vector3 (0, 0, -55);
				}
			}
			gate.transform.localPosition = gateDeltaA;
			gateSpr.sortingOrder = 20;
		} else if (roadInfo.LastTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START) {
			// A new Support_Gate is made from Resources at the previous object position and left
			// unparented, so Reset never hides it. When the main road and the branch entry share
			// that position, only the main-road copy (subRoadIndex 0) creates it, so the point
			// gets a single gate.
			if (MapController.Instance.allRoads [roadIndex].LastObjectPos == MapController.Instance.allSecondRoads [parentRoadIndex][subRoadIndex1].LastObjectPos) {
				if (subRoadIndex == 0) {
					GameObject supportGate = (GameObject)Instantiate (Resources.Load ("Prefabs/Support_Gate"), 
					                         roadInfo.LastObjectPos, Quaternion.identity);
					// The tag must exist in the project's tag list, and the prefab must contain
					// "1.gate_support" and "0.body" with at least two children, or these calls
					// fail.
					supportGate.tag = "SupportGate";
					SpriteRenderer supportGateSpr = supportGate.transform.Find ("1.gate_support").gameObject.GetComponent<SpriteRenderer> ();
					supportGateSpr.sprite = UISupport.Instance.objectAtlas.GetSprite ("gate_10");
					supportGateSpr.sortingOrder = 20;

					SpriteRenderer shortGateSpr = supportGate.transform.Find ("0.body").GetChild(0).gameObject.GetComponent<SpriteRenderer> ();
					shortGateSpr.color = roadColor;

					SpriteRenderer shadowGateSpr = supportGate.transform.Find ("0.body").GetChild(1).gameObject.GetComponent<SpriteRenderer> ();
					shadowGateSpr.color = shadowColor;
				}
			} else {
				GameObject supportGate = (GameObject)Instantiate (Resources.Load ("Prefabs/Support_Gate"), 
					roadInfo.LastObjectPos, Quaternion.identity);
				supportGate.tag = "SupportGate";
				SpriteRenderer supportGateSpr = supportGate.transform.Find ("1.gate_support").gameObject.GetComponent<SpriteRenderer> ();
				supportGateSpr.sprite = UISupport.Instance.objectAtlas.GetSprite ("gate_10");
				supportGateSpr.sortingOrder = 20;

				SpriteRenderer shortGateSpr = supportGate.transform.Find ("0.body").GetChild(0).gameObject.GetComponent<SpriteRenderer> ();
				shortGateSpr.color = roadColor;

				SpriteRenderer shadowGateSpr = supportGate.transform.Find ("0.body").GetChild(1).gameObject.GetComponent<SpriteRenderer> ();
				shadowGateSpr.color = shadowColor;
			}
		} else if (roadInfo.LastTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END) {
			GameObject supportGate = (GameObject)Instantiate (Resources.Load ("Prefabs/Support_Gate"), 
				roadInfo.LastObjectPos, Quaternion.identity);
			supportGate.tag = "SupportGate";
			SpriteRenderer supportGateSpr = supportGate.transform.Find ("1.gate_support").gameObject.GetComponent<SpriteRenderer> ();
			supportGateSpr.sprite = UISupport.Instance.objectAtlas.GetSprite ("gate_10");
			supportGateSpr.sortingOrder = 20;

			SpriteRenderer shortGateSpr = supportGate.transform.Find ("0.body").GetChild(0).gameObject.GetComponent<SpriteRenderer> ();
			shortGateSpr.color = roadColor;

			SpriteRenderer shadowGateSpr = supportGate.transform.Find ("0.body").GetChild(1).gameObject.GetComponent<SpriteRenderer> ();
			shadowGateSpr.color = shadowColor;
		}

		//sinh ra road hold
		if (MapController.Instance.holdRoadStartIds.Contains (roadInfo.Id)) {
			int subRoadId = -1;
			int holdCount = -1;
			Vector3 holdRoadStartPos = roadInfo.LastObjectPos;
			Vector3 holdRoadEndPos = roadInfo.LastObjectPos;
			float lenght = 0;
			if (subRoadIndex == 0) {
				for (int i = roadIndex; i < MapController.Instance.allRoads.Count; i++) {
					if (MapController.Instance.allRoads [i].CurrTrap != GEnum.TrapType.HOLD) {
						break;
					}
					holdCount++;
				}
				subRoadId = roadIndex + holdCount;
				lenght = roadInfo.RoadLength 
				+ (MapController.Instance.allRoads [subRoadId].Time - roadInfo.Time) * GSetting.MapScaleRate;
			} else {
				// Branch roads count inside their own branch list, starting from this entry's
				// branch position, not from roadIndex.
				for (int i = subRoadIndex1; i < MapController.Instance.allSecondRoads [parentRoadIndex].Count; i++) {
					if (MapController.Instance.allSecondRoads [parentRoadIndex] [i].CurrTrap != GEnum.TrapType.HOLD) {
						break;
					}
					holdCount++;
				}
				subRoadId = subRoadIndex1 + holdCount;
				Debug.Log ("roadId: " + roadIndex + " - holdCount: " + holdCount);
				lenght = roadInfo.RoadLength 
				+ (MapController.Instance.allSecondRoads [parentRoadIndex] [subRoadId].Time - roadInfo.Time) * GSetting.MapScaleRate;
			}
			holdRoadEndPos = holdRoadStartPos + MapController.Instance.ConvertDistanceToVector (lenght, roadInfo.CurrAction);
			if (roadInfo.CurrAction == GEnum.RoadType.UP) {
				// The loop runs while i is below the float quotient, so it creates the quotient
				// rounded up. For example, a length of 2.5 with spacing 1 gives items at 0, 1 and
				// 2. Straight items go up in y with a -0.2 offset; turn items follow
				// ConvertDistanceToVector.
				float countF = lenght / GSetting.StraightHoldRoadDistance;
				for (int i = 0; i < countF; i++) {
					Vector3 roadPos = holdRoadStartPos;
					roadPos.y += i * GSetting.StraightHoldRoadDistance - 0.2f;
					MapController.Instance.LoadHoldRoadItem (roadPos, roadInfo.CurrAction);
				}
			} else {
				float countF = lenght / GSetting.TurnHoldRoadDistance;
				for (int i = 0; i < countF; i++) {
					Vector3 roadPos = holdRoadStartPos;
					roadPos = holdRoadStartPos + MapController.Instance.ConvertDistanceToVector (i * GSetting.TurnHoldRoadDistance, roadInfo.CurrAction);
					MapController.Instance.LoadHoldRoadItem (roadPos, roadInfo.CurrAction);
				}
			}
		}

		//Demo =))
		if (roadInfo.Id > 0 && roadInfo.Id < 11 && GSetting.SelectedLevel <= 1) {
			if (hasMainRoad) {
				// For branch entries, the opening one of each branch gets no hint. Main-road
				// copies (subRoadIndex 0) only label tap, hole and teleport-two-line-end traps.
				// Other branch entries also label the first trapped segment after a plain one.
				if (subRoadIndex1 != 0) {
					text.SetActive (true);
					text.transform.localRotation = Quaternion.identity;
					Vector3 textDelta = actionDelta;
					if (subRoadIndex == 0) {
						if (roadInfo.CurrTrap == GEnum.TrapType.TAP || roadInfo.CurrTrap == GEnum.TrapType.HOLE ||
						    roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END) {
							TextMesh textMesh = text.GetComponent<TextMesh> ();
							textMesh.text = "TAP";
							textMesh.fontSize = 20;
							textMesh.characterSize = 50.0f;
							// The label goes beside the road at the marker point: 0.9 line heights
							// for straight segments and 0.8 for turns. It is turned ±90 so it
							// reads along the road, and its side depends on the previous
							// direction, e.g. UP after UP puts it at -0.9 turned 90.
							if (roadInfo.CurrAction == GEnum.RoadType.UP) {
								if (roadInfo.LastAction == GEnum.RoadType.UP) {
									textDelta.x = -GSetting.StraightLineHeight * 0.9f;
									text.transform.localEulerAngles = new Vector3 (0, 0, 90);
								} else if (roadInfo.LastAction == GEnum.RoadType.UP_RIGHT) {
									textDelta.x = GSetting.StraightLineHeight * 0.9f;
									text.transform.localEulerAngles = new Vector3 (0, 0, -90);
								} else if (roadInfo.LastAction == GEnum.RoadType.UP_LEFT) {
									textDelta.x = -GSetting.StraightLineHeight * 0.9f;
									text.transform.localEulerAngles = new Vector3 (0, 0, 90);
								}
							} else if (roadInfo.CurrAction == GEnum.RoadType.UP_RIGHT) {
								if (roadInfo.LastAction == GEnum.RoadType.UP) {
									textDelta.x = (GSetting.StraightLineHeight * 0.8f);
									text.transform.localEulerAngles = new Vector3 (0, 0, -90);
								} else if (roadInfo.LastAction == GEnum.RoadType.UP_RIGHT) {
									textDelta.x = -(GSetting.StraightLineHeight * 0.8f);
									text.transform.localEulerAngles = new Vector3 (0, 0, 90);
								} else if (roadInfo.LastAction == GEnum.RoadType.UP_LEFT) {
									textDelta.x = (GSetting.StraightLineHeight * 0.8f);
									text.transform.localEulerAngles = new Vector3 (0, 0, -90);
								}
							} else if (roadInfo.CurrAction == GEnum.RoadType.UP_LEFT) {
								if (roadInfo.LastAction == GEnum.RoadType.UP) {
									textDelta.x = (GSetting.StraightLineHeight * 0.8f);
									text.transform.localEulerAngles = new Vector3 (0, 0, -90);
								} else if (roadInfo.LastAction == GEnum.RoadType.UP_RIGHT) {
									textDelta.x = (GSetting.StraightLineHeight * 0.8f);
									text.transform.localEulerAngles = new Vector3 (0, 0, -90);
								} else if (roadInfo.LastAction == GEnum.RoadType.UP_LEFT) {
									textDelta.x = (GSetting.StraightLineHeight * 0.8f);
									text.transform.localEulerAngles = new Vector3 (0, 0, -90);
								}
							}
							text.transform.localPosition = textDelta;
						}
					} else {
						if (roadInfo.CurrTrap == GEnum.TrapType.TAP || roadInfo.CurrTrap == GEnum.TrapType.HOLE ||
						    (roadInfo.LastTrap == GEnum.TrapType.NONE && roadInfo.CurrTrap != GEnum.TrapType.NONE) ||
						    roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_END) {
							TextMesh textMesh = text.GetComponent<TextMesh> ();
							textMesh.text = "TAP";
							textMesh.fontSize = 20;
							textMesh.characterSize = 50.0f;
							if (roadInfo.CurrAction == GEnum.RoadType.UP) {
								if (roadInfo.LastAction == GEnum.RoadType.UP) {
									textDelta.x = -GSetting.StraightLineHeight * 0.9f;
									text.transform.localEulerAngles = new Vector3 (0, 0, 90);
								} else if (roadInfo.LastAction == GEnum.RoadType.UP_RIGHT) {
									textDelta.x = GSetting.StraightLineHeight * 0.9f;
									text.transform.localEulerAngles = new Vector3 (0, 0, -90);
								} else if (roadInfo.LastAction == GEnum.RoadType.UP_LEFT) {
									textDelta.x = -GSetting.StraightLineHeight * 0.9f;
									text.transform.localEulerAngles = new Vector3 (0, 0, 90);
								}
							} else if (roadInfo.CurrAction == GEnum.RoadType.UP_RIGHT) {
								if (roadInfo.LastAction == GEnum.RoadType.UP) {
									textDelta.x = GSetting.StraightLineHeight * 0.8f;
									text.transform.localEulerAngles = new Vector3 (0, 0, -90);
								} else if (roadInfo.LastAction == GEnum.RoadType.UP_RIGHT) {
									textDelta.x = -GSetting.StraightLineHeight * 0.8f;
									text.transform.localEulerAngles = new Vector3 (0, 0, 90);
								} else if (roadInfo.LastAction == GEnum.RoadType.UP_LEFT) {
									textDelta.x = GSetting.StraightLineHeight * 0.8f;
									text.transform.localEulerAngles = new Vector3 (0, 0, -90);
								}
							} else if (roadInfo.CurrAction == GEnum.RoadType.UP_LEFT) {
								if (roadInfo.LastAction == GEnum.RoadType.UP) {
									textDelta.x = GSetting.StraightLineHeight * 0.8f;
									text.transform.localEulerAngles = new Vector3 (0, 0, -90);
								} else if (roadInfo.LastAction == GEnum.RoadType.UP_RIGHT) {
									textDelta.x = GSetting.StraightLineHeight * 0.8f;
									text.transform.localEulerAngles = new Vector3 (0, 0, -90);
								} else if (roadInfo.LastAction == GEnum.RoadType.UP_LEFT) {
									textDelta.x = GSetting.StraightLineHeight * 0.8f;
									text.transform.localEulerAngles = new Vector3 (0, 0, -90);
								}
							}
							text.transform.localPosition = textDelta;
						}
					}
				}
			} else {
				// No hint is shown right after any teleport. The label is HOLD on the first hold
				// segment, RELEASE on the first segment after a hold and TAP on the other matching
				// traps.
				if (roadInfo.LastTrap != GEnum.TrapType.TELEPORT
				    && roadInfo.LastTrap != GEnum.TrapType.TELEPORT_TWO_LINE_START && roadInfo.LastTrap != GEnum.TrapType.TELEPORT_TWO_LINE_END) {
					text.SetActive (true);
					text.transform.localRotation = Quaternion.identity;
					Vector3 textDelta = actionDelta;
					// Teleport and teleport-two-line starts are only labelled when they keep the
					// previous direction, and HOLD counts only at the start and end of a hold run,
					// so the middle of a hold gets no hint.
					if (roadInfo.CurrTrap == GEnum.TrapType.TAP || roadInfo.CurrTrap == GEnum.TrapType.HOLE ||
					    (roadInfo.LastAction == roadInfo.CurrAction && roadInfo.CurrTrap == GEnum.TrapType.TELEPORT) ||
					    (roadInfo.LastAction == roadInfo.CurrAction && roadInfo.CurrTrap == GEnum.TrapType.TELEPORT_TWO_LINE_START) ||
					    ((roadInfo.CurrTrap == GEnum.TrapType.HOLD && roadInfo.LastTrap != GEnum.TrapType.HOLD) ||
					     (roadInfo.CurrTrap != GEnum.TrapType.HOLD && roadInfo.LastTrap == GEnum.TrapType.HOLD))) {
						TextMesh textMesh = text.GetComponent<TextMesh> ();
						if (roadInfo.CurrTrap == GEnum.TrapType.HOLD && roadInfo.LastTrap != GEnum.TrapType.HOLD) {
							textMesh.text = "HOLD";
						} else if (roadInfo.CurrTrap != GEnum.TrapType.HOLD && roadInfo.LastTrap == GEnum.TrapType.HOLD) {
							textMesh.text = "RELEASE";
						} else {
							textMesh.text = "TAP";
						}
						textMesh.fontSize = 20;
						textMesh.characterSize = 50.0f;
						if (roadInfo.CurrAction == GEnum.RoadType.UP) {
							if (roadInfo.LastAction == GEnum.RoadType.UP) {
								textDelta.x = -GSetting.StraightLineHeight * 0.9f;
								text.transform.localEulerAngles = new Vector3 (0, 0, 90);
							} else if (roadInfo.LastAction == GEnum.RoadType.UP_RIGHT) {
								textDelta.x = GSetting.StraightLineHeight * 0.9f;
								text.transform.localEulerAngles = new Vector3 (0, 0, -90);
							} else if (roadInfo.LastAction == GEnum.RoadType.UP_LEFT) {
								textDelta.x = -GSetting.StraightLineHeight * 0.9f;
								text.transform.localEulerAngles = new Vector3 (0, 0, 90);
							}
						} else if (roadInfo.CurrAction == GEnum.RoadType.UP_RIGHT) {
							if (roadInfo.LastAction == GEnum.RoadType.UP) {
								textDelta.x = (GSetting.StraightLineHeight * 0.8f);
								text.transform.localEulerAngles = new Vector3 (0, 0, -90);
							} else if (roadInfo.LastAction == GEnum.RoadType.UP_RIGHT) {
								textDelta.x = -(GSetting.StraightLineHeight * 0.8f);
								text.transform.localEulerAngles = new Vector3 (0, 0, 90);
							} else if (roadInfo.LastAction == GEnum.RoadType.UP_LEFT) {
								textDelta.x = (GSetting.StraightLineHeight * 0.8f);
								text.transform.localEulerAngles = new Vector3 (0, 0, -90);
							}
						} else if (roadInfo.CurrAction == GEnum.RoadType.UP_LEFT) {
							if (roadInfo.LastAction == GEnum.RoadType.UP) {
								textDelta.x = (GSetting.StraightLineHeight * 0.8f);
								text.transform.localEulerAngles = new Vector3 (0, 0, -90);
							} else if (roadInfo.LastAction == GEnum.RoadType.UP_RIGHT) {
								textDelta.x = (GSetting.StraightLineHeight * 0.8f);
								text.transform.localEulerAngles = new Vector3 (0, 0, -90);
							} else if (roadInfo.LastAction == GEnum.RoadType.UP_LEFT) {
								textDelta.x = (GSetting.StraightLineHeight * 0.8f);
								text.transform.localEulerAngles = new Vector3 (0, 0, -90);
							}
						}
						text.transform.localPosition = textDelta;
					} else {
						// The text was switched on above, so it is switched off again when none of
						// the label cases apply.
						text.SetActive (false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Hides every cached child, leaving transforms, sprites and colours as they were. It relies on
	/// Init having assigned the fields first. Support gates and hold items spawned by Init are not
	/// part of this object, so they are left alone.
	/// </summary>
	public void Reset()
	{
		action.SetActive (false);
		bonus.SetActive (false);
		straight.SetActive (false);
		turn.SetActive (false);
		start.SetActive (false);
		end.SetActive (false);
		hole.SetActive (false);
		pool.SetActive (false);
		wall.SetActive (false);
		wall2.SetActive (false);
		shadowLong.SetActive (false);
		shadowShort.SetActive (false);
		shadowDown.SetActive (false);
		shadowSupport.SetActive (false);
		shadowSupportTurn.SetActive (false);
		gate.SetActive (false);
		gateSub.SetActive (false);
		text.SetActive (false);
	}
}
