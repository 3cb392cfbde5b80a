// FinalIK stand-in (RootMotion.FinalIK.VRIK): no solving; it keeps the bone references that
// AutoDetectReferences finds and the targets and weights it is handed.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class VRIK : MonoBehaviour
    {
        public class References
        {
            public Transform root, pelvis, spine, chest, neck, head;
            public Transform leftShoulder, leftUpperArm, leftForearm, leftHand;
            public Transform rightShoulder, rightUpperArm, rightForearm, rightHand;
            public Transform leftThigh, leftCalf, leftFoot, leftToes;
            public Transform rightThigh, rightCalf, rightFoot, rightToes;
        }

        public References references = new References();
        public IKSolverVR solver = new IKSolverVR();

        /// <summary>From this object's Animator.</summary>
        public void AutoDetectReferences()
        {
            // The Animator is read only from this object and a null result is not checked, so with
            // no Animator this throws; FinalIK looks in the children and, if no humanoid Animator
            // is found, logs a warning and returns.
            var a = GetComponent<Animator>();
            references = new References
            {
                root = transform,
                pelvis = a.GetBoneTransform(HumanBodyBones.Hips),
                spine = a.GetBoneTransform(HumanBodyBones.Spine),
                chest = a.GetBoneTransform(HumanBodyBones.Chest),
                neck = a.GetBoneTransform(HumanBodyBones.Neck),
                head = a.GetBoneTransform(HumanBodyBones.Head),
                leftShoulder = a.GetBoneTransform(HumanBodyBones.LeftShoulder),
                leftUpperArm = a.GetBoneTransform(HumanBodyBones.LeftUpperArm),
                leftForearm = a.GetBoneTransform(HumanBodyBones.LeftLowerArm),
                leftHand = a.GetBoneTransform(HumanBodyBones.LeftHand),
                rightShoulder = a.GetBoneTransform(HumanBodyBones.RightShoulder),
                rightUpperArm = a.GetBoneTransform(HumanBodyBones.RightUpperArm),
                rightForearm = a.GetBoneTransform(HumanBodyBones.RightLowerArm),
                rightHand = a.GetBoneTransform(HumanBodyBones.RightHand),
                leftThigh = a.GetBoneTransform(HumanBodyBones.LeftUpperLeg),
                leftCalf = a.GetBoneTransform(HumanBodyBones.LeftLowerLeg),
                leftFoot = a.GetBoneTransform(HumanBodyBones.LeftFoot),
                leftToes = a.GetBoneTransform(HumanBodyBones.LeftToes),
                rightThigh = a.GetBoneTransform(HumanBodyBones.RightUpperLeg),
                rightCalf = a.GetBoneTransform(HumanBodyBones.RightLowerLeg),
                rightFoot = a.GetBoneTransform(HumanBodyBones.RightFoot),
                rightToes = a.GetBoneTransform(HumanBodyBones.RightToes),
            };
        }
    }

    public class IKSolverVR
    {
        public class Spine
        {
            public Transform headTarget, pelvisTarget;
            public float pelvisPositionWeight, pelvisRotationWeight;
        }

        public class Arm
        {
            public Transform target;
        }

        public class Leg
        {
            public Transform target;
            public float positionWeight, rotationWeight;
        }

        public Spine spine = new Spine();
        public Arm leftArm = new Arm(), rightArm = new Arm();
        public Leg leftLeg = new Leg(), rightLeg = new Leg();
    }
}
