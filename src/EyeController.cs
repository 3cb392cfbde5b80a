/*
 * Aims a gaze target object from a point dragged inside a circular UI panel, using the same drag
 * and circle limit as EmoteController. Update keeps searching by tag until a target exists, unless
 * SetEyeTarget has supplied one. PannelControl then maps the point's normalised offset to the
 * target's local x and y, scaled by maxd. LookAtCamera switches the VRMLookAtHead target between
 * the main camera and this gaze target.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using VRM;
using VRMShaders;
using System;
using VrmRuntimeLoader;
using VrmArPlayer;
using Rand = UnityEngine.Random;

public class EyeController : MonoBehaviour
{
    public GameObject point;
    public RectTransform backCircle;

    Vector2 pos;
    Vector2 mousePos;
    Vector2 center;
    float radius;
    /// <summary>
    /// At full deflection, the target moves 2 units along local x or y.
    /// </summary>
    float maxd = 2f;
    GameObject eyeTarget;

    bool lookcamera = false;
    public GameObject mainCamera;

    // Start is called before the first frame update
    void Start()
    {
        radius = backCircle.sizeDelta.x / 2;
        center = backCircle.anchoredPosition;
    }

    // Update is called once per frame
    void Update()
    {
        PannelControl();
        // The tag lookup runs every frame while no target is set, so a target created later is
        // picked up automatically.
        if (eyeTarget == null)
        {
            eyeTarget = GameObject.FindWithTag("EyeTarget");
            if (eyeTarget != null)
            {
                Debug.Log(eyeTarget);
            }
        }
    }

    void PannelControl()
    {
        if (Input.GetMouseButtonDown(0))
        {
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

        }
        if (Input.GetMouseButtonUp(0))
        {
        }

        // Runs every frame, not only during a drag, so a recentre from ResetEye reaches the target
        // on the next frame.
        if (eyeTarget != null)
        {
            Vector2 input = (point.GetComponent<RectTransform>().anchoredPosition - center) / radius;
            var po = eyeTarget.transform.localPosition;
            // X is mirrored and y is not. For example, input (0.5,-0.25) gives po.x -1 and po.y
            // -0.5. The target's z is kept.
            po.x = -input.x * maxd;
            po.y = input.y * maxd;
            eyeTarget.transform.localPosition = po;

        }
    }

    public void SetEyeTarget(GameObject go)
    {
        eyeTarget = go;
    }

    public void LookAtCamera()
    {
        // Each call flips the flag. When switching back with no eyeTarget yet, the head keeps
        // looking at the camera.
        lookcamera = !lookcamera;
        if (lookcamera)
        {
            // Finds "VRMRoot" by name on every call, so that object, with a VRMLookAtHead below
            // it, must exist at that point.
            GameObject.Find("VRMRoot").GetComponentInChildren<VRM.VRMLookAtHead>().Target = mainCamera.transform;
        }
        else
        {
            if (eyeTarget != null)
            {
                GameObject.Find("VRMRoot").GetComponentInChildren<VRM.VRMLookAtHead>().Target = eyeTarget.transform;
            }

        }

    }
    /// <summary>
    /// Moves only the point. The target follows on the next PannelControl pass.
    /// </summary>
    public void ResetEye()
    {
        point.GetComponent<RectTransform>().anchoredPosition = center;
    }
}
