using UnityEngine;

/// <summary>
/// One arrow handle of a Coordinate gizmo; it is being dragged from a press on it until the
/// release.
/// </summary>
public class Axis : MonoBehaviour
{
    bool dragActive = false;

    void OnMouseDown()
    {
        dragActive = true;
    }

    void OnMouseUp()
    {
        dragActive = false;
    }

    public bool GetDragActive()
    {
        return dragActive;
    }
}
