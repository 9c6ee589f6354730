/*
 * Holds one road segment's positions, length, center, road and trap types, time and two-line
 * fields, and has no behaviour beyond its two constructors.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoadInfo
{
    public int Id;
    public Vector3 LastObjectPos;
    public Vector3 LastRoadPos;
    public float RoadLength;

    public GEnum.RoadType LastAction;
    public GEnum.RoadType CurrAction;

    public GEnum.TrapType LastTrap;
    public GEnum.TrapType CurrTrap;
    public Vector3 RoadCenter;

    public float Time;

    public GEnum.TrapType TwoLineTrap;
    public bool IsMainRoad = false;
    public int NumberInTwoLine;
    public int MaxNumberInTwoLine;

    public RoadInfo()
    {
    }

    /// <summary>
    /// Sets only the positions, length, actions and center; Id, the traps, Time and the two-line
    /// fields keep their defaults, and IsMainRoad stays false.
    /// </summary>
    public RoadInfo(Vector3 lastObjectPos, Vector3 lastRoadPos, float roadLength, GEnum.RoadType lastAction, GEnum.RoadType currAction, Vector3 roadCenter)
    {
        LastObjectPos = lastObjectPos;
        LastRoadPos = lastRoadPos;
        RoadLength = roadLength;
        LastAction = lastAction;
        CurrAction = currAction;
        RoadCenter = roadCenter;
    }
}
