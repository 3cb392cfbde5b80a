// UniVRM replacement (VRM, UniHumanoid): the components that loading puts on the avatar's root.
// Their state is kept in arrays and plain objects so that Instantiate copies it.
using System;
using UnityEngine;

namespace VRM
{
    public enum BlendShapePreset
    {
        Unknown, Neutral, A, I, U, E, O, Blink, Joy, Angry, Sorrow, Fun, LookUp, LookDown, LookLeft, LookRight, Blink_L, Blink_R,
    }

    public class BlendShapeClip
    {
        public BlendShapePreset preset;
        public float value;
    }

    /// <summary>One clip per blend shape group of the file; a preset the file lacks reads 0.</summary>
    public class VRMBlendShapeProxy : MonoBehaviour
    {
        public BlendShapeClip[] clips = new BlendShapeClip[0];

        public void SetValue(BlendShapePreset preset, float value)
        {
            foreach (var c in clips)
            {
                if (c.preset == preset) c.value = value;
            }
        }

        public float GetValue(BlendShapePreset preset) => Array.Find(clips, c => c.preset == preset)?.value ?? 0;
    }

    public class OffsetOnTransform
    {
        public Transform Transform;
    }

    /// <summary>Keeps the head and the target; the eyes are not turned.</summary>
    public class VRMLookAtHead : MonoBehaviour
    {
        public OffsetOnTransform Head;
        public Transform Target;
    }

    public class VRMHumanoidDescription : MonoBehaviour
    {
        public UniHumanoid.AvatarDescription Description;
    }

    /// <summary>Destroys the materials of the renderers below it, as they were at Start, when it is destroyed.</summary>
    public class AutoDestroyMaterials : MonoBehaviour
    {
        Material[] materials = new Material[0];

        void Start()
        {
            var found = new System.Collections.Generic.List<Material>();
            foreach (var r in GetComponentsInChildren<Renderer>(true)) found.AddRange(r.sharedMaterials);
            materials = found.ToArray();
        }

        void OnDestroy()
        {
            foreach (var m in materials) Destroy(m);
        }
    }
}

namespace UniHumanoid
{
    public class BoneLimit
    {
        public HumanBodyBones humanBone;
        public string boneName;
    }

    public class AvatarDescription
    {
        public BoneLimit[] human;
    }
}
