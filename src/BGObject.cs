/*
 * Places a background tile at a given position, taking its sprite and tint from the shared
 * MapController and scaling it uniformly by a global setting.
 */
using DG.Tweening;
using UnityEngine;

public class BGObject : MonoBehaviour
{
    public void Init(Vector3 pos)
    {
        SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = MapController.Instance.backgroundSprite;
        spriteRenderer.color = MapController.Instance.backgroundColor;
        transform.position = pos;
        transform.localScale = new Vector3(GSetting.BackgroundScale, GSetting.BackgroundScale, GSetting.BackgroundScale);
    }
}
