using JetBrains.Annotations;
using UnityEngine;

public class TempAudio : MonoBehaviour
{
    public float time = 5f;
    // Start is called before the first frame update
    void Start()
    {
        // Destroys its own GameObject time seconds after Start, so time must be set before Start
        // runs.
        Destroy(gameObject, time);
    }
    // Update is called once per frame
    void Update()
    {
    }
}
