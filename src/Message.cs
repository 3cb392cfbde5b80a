using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Message : MonoBehaviour
{
    /// <summary>
    /// Static so any script can set the overlay text; only text is drawn here.
    /// </summary>
    public static string text;
    public static string text2;
    // Start is called before the first frame update
    void Awake()
    {
        Application.lowMemory += OnLowMemory;
    }
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnGUI()
    {
        // This sets the font size on the shared skin, so other labels that use the default skin
        // get it too.
        GUI.skin.label.fontSize = 50;
        GUI.Label(new Rect(10, 500, 1000, 600), text);

    }
    void OnLowMemory()
    {
    }
    void OnDestroy()
    {
        Application.lowMemory -= OnLowMemory;
    }
}
