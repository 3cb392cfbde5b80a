/*
 * Relays blend shape calls to the proxy that VRMData.OnLoaded assigns; with none set, SetEmote
 * does nothing and GetEmote returns -1.
 */
using UnityEngine;
using VRM;

public static class VRMEmote
{
    public static VRMBlendShapeProxy vrmbsp = null;

    public static void SetEmote(BlendShapePreset bsp ,float f)
    {
        if (vrmbsp != null)
        {
            
            vrmbsp.SetValue(bsp, f);
        }
    }

    public static float GetEmote(BlendShapePreset bsp)
    {
        if (vrmbsp != null)
        {
            return vrmbsp.GetValue(bsp);
        }
        else
        {
            return -1.0f;
        }
    }
    
    
}
