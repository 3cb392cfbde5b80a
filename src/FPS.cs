using UnityEngine;

public class FPS : MonoBehaviour
{
    float fps;
    GUIStyle st;
    // Start is called before the first frame update
    void Start()
    {
        st = new GUIStyle();
        st.normal.textColor = Color.black;
        st.fontSize = 50;
    }

    // Update is called once per frame
    void Update()
    {
        float deltaTime = Time.deltaTime;
        // Moving average that weights each new sample by 0.1; at a steady 60 fps, one 30 fps frame
        // drops the reading to 57.
        fps = fps * 0.9f + 1.0f / deltaTime * 0.1f;
    }

    void OnGUI()
    {
        GUI.skin.label.fontSize = 50;
        // Adding 0.5 before the cast rounds to the nearest integer.
        GUI.Label(new Rect(10, 10, 200, 110), ((int)(fps + 0.5)).ToString(), st);
    }
}
