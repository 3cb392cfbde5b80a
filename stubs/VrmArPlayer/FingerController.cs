// VrmArPlayer.FingerController replacement, written from EditFinger's calls: bends the finger
// bones of the avatar it sits on (0 open, 1 curled; the flag spreads index and middle, the V sign).
using UnityEngine;

namespace VrmArPlayer
{
    public class FingerController : MonoBehaviour
    {
        public enum FingerType
        {
            LeftThumb, LeftIndex, LeftMiddle, LeftRing, LeftLittle, LeftAll,
            RightThumb, RightIndex, RightMiddle, RightRing, RightLittle, RightAll,
        }

        const int First = (int)HumanBodyBones.LeftThumbProximal, Count = 30;
        Transform[] bones = new Transform[Count];
        Quaternion[] rest = new Quaternion[Count];

        /// <summary>The rest pose of the three joints of each finger, from the Animator's bones.</summary>
        void Awake()
        {
            var animator = GetComponent<Animator>();
            for (int i = 0; i < Count; i++)
            {
                bones[i] = animator.GetBoneTransform((HumanBodyBones)(First + i));
                if (bones[i] != null) rest[i] = bones[i].localRotation;
            }
        }

        public void FingerRotation(FingerType type, float value, bool flag = false)
        {
            int hand = type <= FingerType.LeftAll ? 0 : 1, finger = (int)type - hand * 6;
            if (finger == 5)
            {
                for (int f = 0; f < 5; f++) Bend(hand, f, value, flag);
            }
            else
            {
                Bend(hand, finger, value, flag);
            }
        }

        /// <summary>hand 0 left, 1 right; finger 0 thumb .. 4 little.</summary>
        void Bend(int hand, int finger, float value, bool flag)
        {
            float angle = (hand == 1 ? -80 : 80) * (finger == 0 ? 0.5f : 1) * value;
            float spread = flag ? (finger == 1 ? 15 : finger == 2 ? -15 : 0) * (hand == 1 ? 1 : -1) : 0;
            for (int j = 0; j < 3; j++)
            {
                int i = hand * 15 + finger * 3 + j;
                if (bones[i] == null) continue;
                var bend = Quaternion.AngleAxis(angle, Vector3.forward);
                bones[i].localRotation = j == 0 ? rest[i] * Quaternion.AngleAxis(spread, Vector3.up) * bend : rest[i] * bend;
            }
        }
    }
}
