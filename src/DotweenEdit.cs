using UnityEngine;
using DG.Tweening;

public class DotweenEdit : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Takes a target position; the body is empty, so calls currently have no effect.
    /// </summary>
    public void SetTargetPosition(Vector3 pos)
    {

    }
}
