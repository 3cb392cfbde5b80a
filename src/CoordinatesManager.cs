/*
 * Shows a gizmo for each target being edited, driven each frame by Config's static flags. Start
 * hides every entry. While PoseEdit is true, Update shows entries 0 to 5 only when their edit
 * flags are set, and entry 6 whenever PoseEdit is true. The array needs at least seven elements.
 */
using UnityEngine;

public class CoordinatesManager : MonoBehaviour
{
    public GameObject[] coordinates;

    // Start is called before the first frame update
    void Start()
    {
        foreach(GameObject coordinate in coordinates)
        {
            coordinate.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {


        if (!Config.PoseEdit)
        {
            foreach (GameObject coordinate in coordinates)
            {
                coordinate.SetActive(false);
            }
        }
        else
        {
            coordinates[0].SetActive(Config.EditHead);
            coordinates[1].SetActive(Config.EditLeftHand);
            coordinates[2].SetActive(Config.EditRightHand);
            coordinates[3].SetActive(Config.EditLeftFoot);
            coordinates[4].SetActive(Config.EditRightFoot);
            coordinates[5].SetActive(Config.EditBody);
        }

        // Sits outside both branches, so entry 6 follows PoseEdit alone.
        coordinates[6].SetActive(Config.PoseEdit);
    }
}
