/*
 * Slides menu items and two panels, edit and thumbnail, with DOTween, and switches which of the
 * pannel objects is active. Start records the shown world positions, deactivates every pannel
 * object and parks both panels off-screen at local y 1500 and -2000. HideMenu sends items and
 * panels away and clears itemOn, and the next left press in Update tweens everything back to the
 * recorded positions. WindowActivate toggles one pannel object and slides the two panels around
 * that change.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour
{
    public GameObject[] pannel;
    public GameObject[] items;
    /// <summary>
    /// Indexed in step with items, holding each item's world position captured in Start.
    /// </summary>
    private List<Vector3> initPos;

    public RectTransform EditPannel;
    Vector3 initEPos;
    public RectTransform ThumbnailPannel;
    Vector3 initTPos;

    bool itemOn = true;



    // Start is called before the first frame update
    void Start()
    {
        foreach (var item in pannel)
        {
            item.SetActive(false);
        }
        initPos = new List<Vector3>();
        foreach (var item in items)
        {
            initPos.Add(item.GetComponent<RectTransform>().position);
        }

        initEPos = EditPannel.GetComponent<RectTransform>().position;
        // Both panels start hidden, and only their recorded positions are used to bring them back.
        EditPannel.GetComponent<RectTransform>().localPosition = new Vector3(0, 1500, 0);
        initTPos = ThumbnailPannel.GetComponent<RectTransform>().position;
        ThumbnailPannel.GetComponent<RectTransform>().localPosition = new Vector3(0, -2000, 0);
        

    }

    // Update is called once per frame
    void Update()
    {
        // Any left press anywhere restores a hidden menu, because the press position is never
        // checked.
        if (Input.GetMouseButtonDown(0))
        {
            // i keeps initPos aligned with the foreach over items.
            int i = 0;
            if (!itemOn)
            {
                foreach (var item in items)
                {

                    item.GetComponent<RectTransform>().DOMove(initPos[i], 0.5f);
                    i++;
                }
                EditPannel.GetComponent<RectTransform>().DOMove(initEPos, 0.5f);
                ThumbnailPannel.GetComponent<RectTransform>().DOMove(initTPos, 0.5f);
                itemOn = true;
            }
        }
    }

    public void WindowActivate(GameObject go)
    {
        float immediateAni = 0;
        float recoverAni = 0.5f;
        bool pannelOn = false;

        // pannelOn becomes true if any pannel object is currently active.
        foreach (GameObject g in pannel)
        {
            if (g.activeSelf)
            {
                pannelOn = true;
                break;
            }
        }

        // When go is already open, both panels slide out over 0.5 s and go is deactivated in
        // OnComplete. Only the thumbnail tween is joined to the sequence, and both durations are
        // equal.
        if (go.activeSelf)
        {
            Sequence sequence = DOTween.Sequence();
            EditPannel.GetComponent<RectTransform>().DOLocalMove(new Vector3(0, 1500, 0), recoverAni);
            sequence.Join(ThumbnailPannel.GetComponent<RectTransform>().DOLocalMove(new Vector3(0, -2000, 0), recoverAni));
            sequence.OnComplete(() => go.SetActive(!go.activeSelf));            
        }
        else if (!pannelOn)
        {
            // When nothing is open, go is activated right away and the panels slide back in over
            // 0.5 s.
            foreach (GameObject g in pannel)
            {
                g.SetActive(false);
            }
            go.SetActive(!go.activeSelf);
            EditPannel.GetComponent<RectTransform>().DOMove(initEPos, recoverAni);
            ThumbnailPannel.GetComponent<RectTransform>().DOMove(initTPos, recoverAni);
        }
        else
        {
            // When another pannel object is open, the panels move out with zero duration. The swap
            // to go and the move back in happen in OnComplete, also with zero duration.
            Sequence sequence = DOTween.Sequence();
            EditPannel.GetComponent<RectTransform>().DOLocalMove(new Vector3(0, 1500, 0), immediateAni);
            sequence.Join(ThumbnailPannel.GetComponent<RectTransform>().DOLocalMove(new Vector3(0, -2000, 0), immediateAni));
            sequence.OnComplete(() =>
            {
                foreach (GameObject g in pannel)
                {
                    g.SetActive(false);
                }
                go.SetActive(!go.activeSelf);
                EditPannel.GetComponent<RectTransform>().DOMove(initEPos, immediateAni);
                ThumbnailPannel.GetComponent<RectTransform>().DOMove(initTPos, immediateAni);
            });
        }
    }

    public void HideMenu()
    {
        if (itemOn)
        {
            foreach (var item in items)
            {

                // Every item is sent to the same local point, (0,800,0).
                item.GetComponent<RectTransform>().DOLocalMove(new Vector3(0, 800, 0), 0.5f);
            }
            itemOn = false;
        }
        // The panels are hidden even when the items were already hidden.
        EditPannel.GetComponent<RectTransform>().DOLocalMove(new Vector3(0, 1500, 0), 0.5f);
        ThumbnailPannel.GetComponent<RectTransform>().DOLocalMove(new Vector3(0, -2000, 0), 0.5f);
    }

}
