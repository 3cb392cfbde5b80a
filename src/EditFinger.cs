/*
 * Turns a numeric pose code into FingerRotation calls on the shared Config.fc. Codes 1–3 pose the
 * right hand and codes 11–13 pose the left hand.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using VrmRuntimeLoader;
using VrmArPlayer;

public class EditFinger : MonoBehaviour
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
    /// Codes 1 and 11 pass 1 to the whole hand, and codes 3 and 13 pass 0 to it. Codes 2 and 12
    /// pass 1 to the thumb, ring and little fingers, but pass 0 with the extra true argument to the
    /// index and middle fingers. Any other code does nothing.
    /// </summary>
    public void SetFinger(int i)
    {
        // Calls made before Config.fc is assigned are dropped, not queued.
        if (Config.fc != null)
        {
            switch (i)
            {
                case 1:
                    Config.fc.FingerRotation(FingerController.FingerType.RightAll, 1f);
                    break;
                case 2:
                    Config.fc.FingerRotation(FingerController.FingerType.RightThumb, 1f);
                    Config.fc.FingerRotation(FingerController.FingerType.RightIndex, 0f, true);
                    Config.fc.FingerRotation(FingerController.FingerType.RightMiddle, 0f, true);
                    Config.fc.FingerRotation(FingerController.FingerType.RightRing, 1f);
                    Config.fc.FingerRotation(FingerController.FingerType.RightLittle, 1f);
                    break;
                case 3:
                    Config.fc.FingerRotation(FingerController.FingerType.RightAll, 0f);
                    break;
                case 11:
                    Config.fc.FingerRotation(FingerController.FingerType.LeftAll, 1f);
                    break;
                case 12:
                    Config.fc.FingerRotation(FingerController.FingerType.LeftThumb, 1f);
                    Config.fc.FingerRotation(FingerController.FingerType.LeftIndex, 0f, true);
                    Config.fc.FingerRotation(FingerController.FingerType.LeftMiddle, 0f, true);
                    Config.fc.FingerRotation(FingerController.FingerType.LeftRing, 1f);
                    Config.fc.FingerRotation(FingerController.FingerType.LeftLittle, 1f);
                    break;
                case 13:
                    Config.fc.FingerRotation(FingerController.FingerType.LeftAll, 0f);
                    break;
            }
        }
    }
}
