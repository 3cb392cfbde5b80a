/*
 * Moves this object along up to three axes while the primary mouse button or a touch is held.
 * Update first samples each axis object's world up vector and keeps its x and y as an on-screen
 * direction. CoordinateControl then compares the pointer with where the press began. Each axis
 * whose Axis component reports an active drag adds the drag projected on its screen direction. The
 * sum is applied from the start position rather than added each frame.
 */
using UnityEngine;

public class Coordinate : MonoBehaviour
{
    /// <summary>
    /// Axis handles. Each must carry an Axis component, and its up direction sets the line along
    /// which dragging moves this object.
    /// </summary>
    public GameObject X;
    public GameObject Y;
    public GameObject Z;

    private Vector3 xDirectionW = new Vector3();
    private Vector3 yDirectionW = new Vector3();
    private Vector3 zDirectionW = new Vector3();
    
    /// <summary>
    /// Just the world x and y of each up vector, not normalised, so an axis with a large z
    /// component gives a short vector and a slower drag.
    /// </summary>
    private Vector2 xDirectionS = new Vector2();
    private Vector2 yDirectionS = new Vector2();
    private Vector2 zDirectionS = new Vector2();

    /// <summary>
    /// Object and pointer positions captured at the press. Every drag frame is measured from these,
    /// so rounding does not build up over frames.
    /// </summary>
    private Vector3 coordinatePos;
    private Vector3 mousePos = new Vector3();

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        xDirectionW = X.transform.up;
        yDirectionW = Y.transform.up;
        zDirectionW = Z.transform.up;
        xDirectionS.x = xDirectionW.x;
        xDirectionS.y = xDirectionW.y;
        yDirectionS.x = yDirectionW.x;
        yDirectionS.y = yDirectionW.y;
        zDirectionS.x = zDirectionW.x;
        zDirectionS.y = zDirectionW.y;

        CoordinateControl();
    }

    void CoordinateControl()
    {
        if (Input.GetMouseButtonDown(0))
        {
            coordinatePos = transform.position;
            Vector3 mpos = Input.mousePosition;
            mpos.z = 0;
            mousePos = mpos;
        }
        
        if (Input.GetMouseButton(0))
        {
            Vector3 mpos = Input.mousePosition;
            mpos.z = 0;
            Vector3 difference = mpos - mousePos;
            
            // On touch devices the first touch replaces the mouse position, but the offset is
            // still measured from the press point taken from Input.mousePosition.
            if (Input.touchSupported && Input.touchCount > 0)
            {
                Vector3 tpos = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0);
                difference = tpos - mousePos;
            }
            difference.z = 0;
            // Each active axis moves the gizmo from where the press began, by the drag projected on
            // that axis's screen direction, 0.001 world units a pixel.
            Vector3 move = Vector3.zero;
            // Example: with X.transform.up = (1, 0, 0) and a drag of 200 by 50 pixels, the dot
            // product is 200, so the object sits 0.2 units along world x from its start.
            if (X.GetComponent<Axis>().GetDragActive())
            move += xDirectionW * Vector2.Dot(difference, xDirectionS);
            if (Y.GetComponent<Axis>().GetDragActive())
            move += yDirectionW * Vector2.Dot(difference, yDirectionS);
            if (Z.GetComponent<Axis>().GetDragActive())
            move += zDirectionW * Vector2.Dot(difference, zDirectionS);
            // With no axis active the position is not assigned at all, so the object stays where
            // it is.
            if (move != Vector3.zero)
            transform.position = coordinatePos + move * 0.001f;
        }
    }
}
