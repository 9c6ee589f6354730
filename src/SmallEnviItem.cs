/*
 * Sets up an environment item from its two children: SetSprite puts a sprite on the first child's
 * SpriteRenderer, and SetColorEffect randomly shows or hides the second child's particle effect
 * and tints it when shown.
 */
using UnityEngine;

public class SmallEnviItem : MonoBehaviour
{
    private SpriteRenderer itemSpr;
    private ParticleSystem itemEffect;

    public void SetSprite(Sprite sprite)
    {
        // The renderer is looked up again on every call, so the first child must exist or GetChild
        // throws.
        itemSpr = transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>();
        if (itemSpr)
        {
            itemSpr.sprite = sprite;
        }
    }

    public void SetColorEffect(Color color)
    {
        itemEffect = transform.GetChild(1).gameObject.GetComponent<ParticleSystem>();
        // The roll is made before the null check, so it happens even when the child has no
        // ParticleSystem.
        bool active = MapController.Instance.RandomByPercent(50);
        if (itemEffect)
        {
            if (active)
            {
                itemEffect.gameObject.SetActive(true);
                var colorOverLifetime = itemEffect.colorOverLifetime;
                colorOverLifetime.enabled = true;
                Gradient grad = new Gradient();
                // Both color keys are the same color, while alpha falls from 1 at birth to 0 at
                // the end of life, so each particle fades out.
                grad.SetKeys(new GradientColorKey[] { new GradientColorKey(color, 0.0f), new GradientColorKey(color, 1.0f) },
                                   new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) }
                            );
                colorOverLifetime.color = grad;
            }
            else
            {
                itemEffect.gameObject.SetActive(false);
                return;
            }
        }
    }
}
