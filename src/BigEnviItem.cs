/*
 * Sets up a two-child environment item: SetSprite puts a sprite on the first child's renderer, and
 * SetColorEffect either hides the second child's particle effect or shows it with a fading tint,
 * chosen by a random roll.
 */
using UnityEngine;

public class BigEnviItem : MonoBehaviour
{
    private SpriteRenderer itemSpr;
    private ParticleSystem itemEffect;


    public void SetSprite(Sprite sprite)
    {
        itemSpr = transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>();
        if (itemSpr)
        {
            itemSpr.sprite = sprite;
        }
    }

    public void SetColorEffect(Color color)
    {
        itemEffect = transform.GetChild(1).gameObject.GetComponent<ParticleSystem>();
        bool randomEffect = MapController.Instance.RandomByPercent(50);
        if (itemEffect)
        {
            if (randomEffect)
            {
                itemEffect.gameObject.SetActive(true);
                var col = itemEffect.colorOverLifetime;
                col.enabled = true;
                Gradient grad = new Gradient();
                // Both color keys use the same color, so the hue stays fixed while alpha fades
                // from 1 at birth to 0 at the end of each particle's life.
                grad.SetKeys(new GradientColorKey[] {
                new GradientColorKey(color, 0.0f),
                new GradientColorKey(color, 1.0f) },
                new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f),
                new GradientAlphaKey(0.0f, 1.0f) }
                );
                col.color = grad;
            }
            else
            {
                itemEffect.gameObject.SetActive(false);
            }
        }
    }
}
