/*
 * Drives four facial blend-shape weights from a point dragged inside a circular UI panel, and
 * toggles mouth and blink presets from button codes. Start caches the panel's radius and centre.
 * Each frame, PannelControl moves the point by the drag offset and turns its position into joy and
 * fun (vertical) and angry and sorrow (horizontal) weights, then SetEmote pushes all four through
 * VRMEmote.SetEmote. The four weight fields persist between frames, so the face keeps the last
 * dragged expression after release.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using VRM;
using UniJSON;
using System;
using VrmArPlayer;
using Rand = UnityEngine.Random;

public class EmoteController : MonoBehaviour
{

    public GameObject point;
    public RectTransform backCircle;

    float radius;
    Vector2 pos;
    Vector2 mousePos;
    Vector2 center;
    /// <summary>
    /// Only one weight of each opposing pair is non-zero at a time: joy against fun, and angry
    /// against sorrow.
    /// </summary>
    float joy, angry, fun, sorrow;

    // Start is called before the first frame update
    void Start()
    {
        // Half the panel's width is used as the circle radius, and its height is never read.
        radius = backCircle.sizeDelta.x / 2;
        center = backCircle.anchoredPosition;
    }

    // Update is called once per frame
    void Update()
    {
        PannelControl();
        SetEmote();
    }

    /// <summary>
    /// Clears all four weights and recentres the point, then pushes the zeros at once instead of
    /// waiting for the next frame.
    /// </summary>
    public void ResetPointPos()
    {
        joy = angry = fun = sorrow = 0;
        point.GetComponent<RectTransform>().anchoredPosition = center;
        SetEmote();
    }

    void PannelControl()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // The drag starts from the point's current position and the press position; on touch
            // devices the first touch, when a finger is down, replaces the mouse position.
            pos = point.GetComponent<RectTransform>().anchoredPosition;
            mousePos = Input.mousePosition;
            if (Input.touchSupported == true && Input.touchCount > 0)
            {
                mousePos = Input.GetTouch(0).position;

            }
        }
        if (Input.GetMouseButton(0))
        {
            var ms = (Vector2)Input.mousePosition;
            var d = ms - mousePos;
            if (Input.touchSupported == true && Input.touchCount > 0)
            {
                var ms2 = Input.GetTouch(0).position;
                d = ms2 - mousePos;

            }
            // If the moved point would leave the circle, it stays where it is and the drag origin
            // is reset to the current press position, so later movement is measured from here. For
            // example, with radius 100, pos (90,0) and d (20,0), the distance is 110, so the point
            // stays at (90,0).
            if ((center - (pos + d)).magnitude > radius)
            {
                pos = point.GetComponent<RectTransform>().anchoredPosition;
                mousePos = Input.mousePosition;
                if (Input.touchSupported == true && Input.touchCount > 0)
                {
                    mousePos = Input.GetTouch(0).position;
                }

            }
            else
            {
                point.GetComponent<RectTransform>().anchoredPosition = pos + d;
            }
            // Normalises the point's offset by the radius. For example, with radius 100 and the
            // point at centre+(30,-60), input is (0.3,-0.6), which gives joy 0, fun 0.6, angry 0.3
            // and sorrow 0.
            Vector2 input = (point.GetComponent<RectTransform>().anchoredPosition - center) / radius;

            if (input.y > 0)
            {
                joy = input.y;
            }
            else
            {
                joy = 0;
            }
            if (input.y < 0)
            {
                fun = -input.y;
            }
            else
            {
                fun = 0;
            }

            if (input.x > 0)
            {
                angry = input.x;
            }
            else
            {
                angry = 0;
            }
            if (input.x < 0)
            {
                sorrow = -input.x;
            }
            else
            {
                sorrow = 0;
            }

        }
        if (Input.GetMouseButtonUp(0))
        {

        }
    }

    /// <summary>
    /// Runs every frame from Update, so these four presets always hold the panel-derived values,
    /// even while no drag is happening.
    /// </summary>
    void SetEmote()
    {
        VRMEmote.SetEmote(BlendShapePreset.Joy, joy);
        VRMEmote.SetEmote(BlendShapePreset.Angry, angry);
        VRMEmote.SetEmote(BlendShapePreset.Fun, fun);
        VRMEmote.SetEmote(BlendShapePreset.Sorrow, sorrow);


    }

    /// <summary>
    /// Codes 1–5 are the vowel mouth shapes and 11 and 12 are the two blinks. Any other code,
    /// including 0, selects Neutral.
    /// </summary>
    public void EditEmote(int i)
    {
        BlendShapePreset emo = BlendShapePreset.Neutral;
        if (i == 0)
        {
            emo = BlendShapePreset.Neutral;
        }
        else if (i == 1)
        {
            emo = BlendShapePreset.A;
        }
        else if (i == 2)
        {
            emo = BlendShapePreset.I;
        }
        else if (i == 3)
        {
            emo = BlendShapePreset.U;

        }
        else if (i == 4)
        {
            emo = BlendShapePreset.E;
        }
        else if (i == 5)
        {
            emo = BlendShapePreset.O;
        }
        else if (i == 11)
        {
            emo = BlendShapePreset.Blink_L;
        }
        else if (i == 12)
        {
            emo = BlendShapePreset.Blink_R;
        }

        // Works as a toggle. A weight near 0 becomes 1 and a weight near 1 becomes 0. A weight in
        // between, such as 0.5, is left unchanged.
        float threshold = 0.000001f;
        if (VRMEmote.GetEmote(emo) < threshold)
        {
            // Vowel shapes are exclusive: all five are cleared before the chosen one is set to 1.
            if (i > 0 && i < 6)//口情報
            {
                VRMEmote.SetEmote(BlendShapePreset.A, 0);
                VRMEmote.SetEmote(BlendShapePreset.I, 0);
                VRMEmote.SetEmote(BlendShapePreset.U, 0);
                VRMEmote.SetEmote(BlendShapePreset.E, 0);
                VRMEmote.SetEmote(BlendShapePreset.O, 0);
            }
            VRMEmote.SetEmote(emo, 1);
        }
        else if (VRMEmote.GetEmote(emo) > 1f - threshold)
        {
            VRMEmote.SetEmote(emo, 0);
        }
    }


}
