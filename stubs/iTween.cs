// Stand-in for iTween (a third-party tweening script): MoveTo of y, on a component that eases it over the frames of its time.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    float targetY, startY, time, delay, elapsed;
    string easeType;
    bool isLocal, running, started;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Moves the object's y (local when "islocal") to "y" over "time" seconds after "delay", eased by "easetype".</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        // A new move replaces the one running on the object.
        iTween tween = target.GetComponent<iTween>();
        if (tween == null)
            tween = target.AddComponent<iTween>();
        tween.isLocal = args.ContainsKey("islocal") && Convert.ToBoolean(args["islocal"]);
        tween.targetY = args.ContainsKey("y") ? Convert.ToSingle(args["y"]) : tween.GetY(tween.isLocal);
        tween.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        tween.easeType = args.ContainsKey("easetype") ? args["easetype"].ToString() : "linear";
        tween.elapsed = 0f;
        tween.started = false;
        tween.running = true;
    }

    void Update()
    {
        if (!running)
            return;
        elapsed += Time.deltaTime;
        if (elapsed < delay)
            return;
        if (!started)
        {
            started = true;
            startY = GetY(isLocal);
        }
        float t = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
        SetY(t >= 1f ? targetY : startY + (targetY - startY) * Ease(easeType, t));
        if (t >= 1f)
            running = false;
    }

    static float Ease(string name, float t)
    {
        switch (name)
        {
            case "easeOutExpo": return 1f - (float)Math.Pow(2, -10 * t);
            case "easeInExpo": return (float)Math.Pow(2, 10 * (t - 1));
            default: return t;
        }
    }

    float GetY(bool local)
    {
        return local ? transform.localPosition.y : transform.position.y;
    }

    void SetY(float y)
    {
        Vector3 p = isLocal ? transform.localPosition : transform.position;
        p.y = y;
        if (isLocal)
            transform.localPosition = p;
        else
            transform.position = p;
    }
}
