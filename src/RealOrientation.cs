/*
 * On iOS and Android in AR mode, smooths the accelerometer into an up vector each frame, aligns
 * this object to it, composes that with ModelWorld's rotation, and points physics gravity the
 * opposite way. Outside AR mode it resets both the filter and the local rotation.
 */
using UnityEngine;

/// <summary>
/// 実世界の物理法則に従った配置
/// </summary>
public class RealOrientation : MonoBehaviour
{
    RuntimePlatform platform;
    GameObject rootObj;
    Vector3 v;

    void Start()
    {
        rootObj = GameObject.Find("ModelWorld");
        platform = Application.platform;
        if (platform == RuntimePlatform.Android)
        {
        }

    }
    private void Update()
    {
        Vector3 deviceUp;
        deviceUp = new Vector3();
        if (platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.Android)
        {
            if (Config.ARMode)
            {
                // The y and z readings are negated before filtering.
                deviceUp.x = Input.acceleration.x;
                deviceUp.y = -Input.acceleration.y;
                deviceUp.z = -Input.acceleration.z;            
                // Exponential smoothing keeps 80% of the previous value each frame. For example, v
                // (0,1,0) with deviceUp (0,0,1) becomes (0,0.8,0.2).
                v = v * 0.8f + deviceUp * 0.2f;
                transform.up = v;
                Debug.Log(transform.up + " : " + deviceUp);
                // Composed after setting up, so ModelWorld's rotation is applied on top of the
                // tilt alignment.
                transform.rotation = transform.rotation*rootObj.transform.rotation;
                // Gravity points opposite the filtered up vector; the reading is in g, so it is
                // scaled to m/s².
                Physics.gravity = -v * 9.81f;
            }
            else
            {
                // Zeroing v makes the filter start fresh when AR mode is next entered.
                v = Vector3.zero;
                transform.localRotation = Quaternion.identity;
            }
        }
        else
        {
        }


    }
}
