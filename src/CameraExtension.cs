using UnityEngine;

/// <summary>
/// Shows or hides one layer in a camera's culling mask.
/// </summary>
public static class CameraExtension
{
    public static void LayerCullingHide(this Camera camera, string layerName)
    {
        camera.cullingMask &= ~(1 << LayerMask.NameToLayer(layerName));
    }

    public static void LayerCullingShow(this Camera camera, string layerName)
    {
        camera.cullingMask |= 1 << LayerMask.NameToLayer(layerName);
    }
}
