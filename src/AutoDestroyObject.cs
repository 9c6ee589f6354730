/*
 * Removes a spawned effect object once its effect has run. InitParticle hands the object back to
 * the object pool after the particle system's duration. InitTale destroys it outright after the
 * trail time or the particle duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoDestroyObject : MonoBehaviour
{
    public void InitParticle()
    {
        ParticleSystem ps = gameObject.GetComponent<ParticleSystem>();
        if (ps)
        {
            StartCoroutine(AutoDestroy(ps.duration));
        }
    }

    public void InitTale()
    {
        TrailRenderer trail = gameObject.GetComponent<TrailRenderer>();
        if (trail)
        {
            // With both a trail and particles, two timers run, and the earlier one destroys the
            // object.
            StartCoroutine(DestroyAfter(trail.time));
        }

        ParticleSystem ps = gameObject.GetComponent<ParticleSystem>();
        if (ps)
        {
            StartCoroutine(DestroyAfter(ps.duration));
        }
    }

    IEnumerator AutoDestroy(float sec)
    {
        yield return new WaitForSeconds(sec);
        ObjectPoolExtensions.Recycle(this);
    }

    IEnumerator DestroyAfter(float sec)
    {
        yield return new WaitForSeconds(sec);
        Destroy(gameObject);
    }
}
