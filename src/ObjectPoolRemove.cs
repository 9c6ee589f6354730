/*
 * Matches each collider that enters this trigger by its name, unregisters its component from the
 * matching MapController list and recycles it, or destroys a gate support's parent. Road and
 * background removal run only while the game is playing; the other branches run in any game state.
 * The name checks are separate ifs rather than else-ifs, so a name containing several of the
 * substrings runs every matching branch.
 */
using UnityEngine;

public class ObjectPoolRemove : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.name == "7.pool")
        {
            if (GameController.Instance.isPlaying)
            {
                MapController.Instance.RemoveRoadItem();
            }
        }
        if (other.name.Contains("background-"))
        {
            if (GameController.Instance.isPlaying)
            {
                MapController.Instance.RemoveBGItem();
            }
        }
        if (other.name.Contains("1.gate_support"))
        {
            // Destroys the support's parent object, not just the support itself.
            Destroy(other.transform.parent.gameObject);
        }
        if (other.name.Contains("hold-road"))
        {
            HoldRoadItem holdRoad = other.GetComponent<HoldRoadItem>();
            // This branch has no Contains check, so the item is recycled even when it is not in
            // allHoldRoadItems, unlike the branches below.
            MapController.Instance.allHoldRoadItems.Remove(holdRoad);
            holdRoad.Recycle();
        }
        if (other.name.Contains("smallEnvi"))
        {
            SmallEnviItem smallEnviItem = other.GetComponent<SmallEnviItem>();
            // The Contains check makes a second trigger for an item that was already removed do
            // nothing.
            if (MapController.Instance.allSmallEnviItems.Contains(smallEnviItem))
            {
                MapController.Instance.allSmallEnviItems.Remove(smallEnviItem);
                smallEnviItem.Recycle();
            }
        }
        if (other.name.Contains("bigEnvi"))
        {
            BigEnviItem bigEnviItem = other.GetComponent<BigEnviItem>();
            if (MapController.Instance.allBigEnviItems.Contains(bigEnviItem))
            {
                MapController.Instance.allBigEnviItems.Remove(bigEnviItem);
                bigEnviItem.Recycle();
            }
        }
        if (other.name.Contains("animated_lotus"))
        {
            LotusItem lotusItem = other.GetComponent<LotusItem>();
            if (MapController.Instance.allLotusItems.Contains(lotusItem))
            {
                MapController.Instance.allLotusItems.Remove(lotusItem);
                lotusItem.Recycle();
            }
        }
        if (other.name.Contains("animated_big"))
        {
            BigObjItem bigObjItem = other.GetComponent<BigObjItem>();
            if (MapController.Instance.allBigObjItems.Contains(bigObjItem))
            {
                MapController.Instance.allBigObjItems.Remove(bigObjItem);
                bigObjItem.Recycle();
            }
        }
    }
}
