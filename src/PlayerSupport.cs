/*
 * When a trigger enters this object and its parent holds the main player, a collider whose name
 * contains "animated_lotus_" plays the Spine animation "sen_no" once on its "Hoa" child.
 */
using UnityEngine;
using Spine.Unity;

public class PlayerSupport : MonoBehaviour
{
		void OnTriggerEnter (Collider other)
		{
				if (GameController.Instance.MainPlayer == transform.parent.gameObject.GetComponent<PlayerController> ()) {
						if (other.name.Contains ("animated_lotus_")) {
								SkeletonAnimation anim = other.transform.Find ("Hoa").gameObject.GetComponent<SkeletonAnimation> ();
								anim.state.SetAnimation (0, "sen_no", false);
						}
				}
		}
}
