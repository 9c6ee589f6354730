/*
 * Loads the next road or background piece through MapController whenever a matching collider
 * enters this trigger while the game is playing.
 */
using UnityEngine;

public class ObjectPoolAdd : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.name == "7.pool")
        {
            // Road loading stops once loadedRoadId + 1 reaches allRoads.Count.
            if (GameController.Instance.isPlaying && MapController.Instance.loadedRoadId + 1 < MapController.Instance.allRoads.Count)
            {
                MapController.Instance.LoadRoadItem();

            }
        }
        if (other.name.Contains("background-"))
        {
            if (GameController.Instance.isPlaying)
            {
                MapController.Instance.LoadBGItem();
            }
        }
    }

}
