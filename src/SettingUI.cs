/*
 * Base behaviour for popup windows: slides a child named "Window" on and off screen and can fade
 * its background. A subclass calls SettingWindow once, usually in Start, to find the window and
 * its close button and park the window off screen on the side set by windowStartPos. ShowUI then
 * slides it to the centre. The close button slides it back to where it started and deactivates it.
 * With FADE_MOVE, the background Image's alpha also moves between 0 and 1 alongside the slide, and
 * each animation takes moveTime seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SettingUI : MonoBehaviour
{
    [HideInInspector] public Image background;
    [HideInInspector] public Transform window;

    /// <summary>
    /// Sets both the off-screen parking spot and the side the window leaves through.
    /// </summary>
    public WStartPos windowStartPos = WStartPos.TOP;
    public WAnimation windowAnimation = WAnimation.MOVE;

    private Vector3 startPos;
    /// <summary>
    /// The side opposite startPos.
    /// </summary>
    private Vector3 endPos;
    private Button btnClose;

    public float moveTime = 0.2f;

    private Button btnBack;

    public void SettingWindow()
    {
        window = transform.Find("Window");
        // The fade acts on the window's own Image, so alpha changes the panel's whole background.
        background = window.gameObject.GetComponent<Image>();
        switch (windowStartPos)
        {
            case WStartPos.TOP:
                window.localPosition = UISupport.topPos;
                startPos = UISupport.topPos;
                endPos = UISupport.bottomPos;
                break;
            case WStartPos.BOTTOM:
                window.localPosition = UISupport.bottomPos;
                startPos = UISupport.bottomPos;
                endPos = UISupport.topPos;
                break;
            case WStartPos.LEFT:
                window.localPosition = UISupport.leftPos;
                startPos = UISupport.leftPos;
                endPos = UISupport.rightPos;
                break;
            case WStartPos.RIGHT:
                window.localPosition = UISupport.rightPos;
                startPos = UISupport.rightPos;
                endPos = UISupport.leftPos;
                break;
        }

        btnClose = window.Find("0.BtnClose").gameObject.GetComponent<Button>();
        // A listener is added on each call, so calling SettingWindow again adds a second one.
        btnClose.onClick.AddListener(BtnClose_Click);
    }

    public void BtnClose_Click()
    {
        HideUI();
    }

    public void ShowUI()
    {
        switch (windowAnimation)
        {
            case WAnimation.MOVE:
                StartCoroutine(_MoveIn(moveTime));
                break;
            case WAnimation.FADE_MOVE:
                StartCoroutine(_MoveIn(moveTime));
                Color color = background.color;
                // Alpha is zeroed first, so the fade starts from transparent even if an earlier
                // hide stopped part way.
                color.a = 0;
                background.color = color;
                StartCoroutine(_FadeIn(moveTime));
                break;
        }
    }

    void HideUI()
    {
        switch (windowAnimation)
        {
            case WAnimation.MOVE:
                StartCoroutine(_MoveOut(moveTime));
                break;
            case WAnimation.FADE_MOVE:
                StartCoroutine(_MoveOut(moveTime));
                StartCoroutine(_FadeOut(moveTime));
                break;
        }
    }

    IEnumerator _MoveIn(float timer)
    {
        // Starts from wherever the window is, so showing during a hide continues from the current
        // spot.
        Vector3 currPos = window.transform.localPosition;
        float currX = window.transform.localPosition.x;
        float currY = window.transform.localPosition.y;

        if (timer > 0.0f)
        {
            float t = 0.0f;
            // The step is computed once: a moveTime of 0.2 at 60 fps gives about 0.083 per frame,
            // so the slide lasts about 12 frames.
            float delta = Time.smoothDeltaTime / timer;

            while (t < 1.0f)
            {
                t += delta;
                // Both x and y slide to 0, so every start side reaches the centre.
                float xValue = Mathf.Lerp(currX, 0, t);

                currPos.x = xValue;
                currPos.y = Mathf.Lerp(currY, 0, t);

                window.transform.localPosition = currPos;
                yield return null;
            }
        }

        // Snaps exactly to the centre, which is the only move when timer is zero or less.
        currPos.x = 0;
        currPos.y = 0;
        window.transform.localPosition = currPos;
    }

    IEnumerator _MoveOut(float timer)
    {
        Vector3 currPos = window.transform.localPosition;
        float currX = window.transform.localPosition.x;
        float currY = window.transform.localPosition.y;

        if (timer > 0.0f)
        {
            float t = 0.0f;
            float delta = Time.smoothDeltaTime / timer;

            while (t < 1.0f)
            {
                t += delta;
                // Slides back to the side it came from, toward startPos.
                float xValue = Mathf.Lerp(currX, startPos.x, t);

                currPos.x = xValue;
                currPos.y = Mathf.Lerp(currY, startPos.y, t);

                window.transform.localPosition = currPos;
                yield return null;
            }
        }

        window.transform.localPosition = startPos;
        // Hiding leaves the window inactive, so each Init reactivates it before ShowUI.
        window.gameObject.SetActive(false);
    }

    IEnumerator _FadeIn(float timer)
    {
        Color currColor = background.color;
        float currApha = background.color.a;

        if (timer > 0.0f)
        {
            float t = 0.0f;
            float delta = Time.smoothDeltaTime / timer;

            while (t < 1.0f)
            {
                t += delta;
                float alpha = Mathf.Lerp(currApha, 1, t);

                currColor.a = alpha;

                background.color = currColor;
                yield return null;
            }
        }

        currColor.a = 1;
        background.color = currColor;
    }

    IEnumerator _FadeOut(float timer)
    {
        Color currColor = background.color;
        float currApha = background.color.a;

        if (timer > 0.0f)
        {
            float t = 0.0f;
            float delta = Time.smoothDeltaTime / timer;

            while (t < 1.0f)
            {
                t += delta;
                float alpha = Mathf.Lerp(currApha, 0, t);

                currColor.a = alpha;

                background.color = currColor;
                yield return null;
            }
        }

        currColor.a = 0;
        background.color = currColor;
        // With FADE_MOVE, both this and _MoveOut deactivate the window when they finish.
        window.gameObject.SetActive(false);
    }
}
