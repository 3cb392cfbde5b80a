/*
 * Holds app-wide state as static fields that other scripts read, and saves pose data in
 * PlayerPrefs. Each frame, Update copies whether the AR and Pose objects are active into ARMode
 * and PoseEdit. On Start, SetPreset fills ten preset slots with built-in poses, and LoadPreset
 * then overwrites any slot found in PlayerPrefs. After that, the six target objects get their
 * saved local positions and euler rotations back. SavePreset is static but writes into the shared
 * preset array, so a Config must have run Start first; calling it earlier hits a null array.
 */
using UnityEngine;

public class Config : MonoBehaviour
{
    /// <summary>
    /// One target's pose: a position and a rotation. Because it is a struct, it is copied on
    /// assignment, so changing a copy leaves the stored preset unchanged.
    /// </summary>
    public struct Posture
    {
        public Vector3 pos;
        public Quaternion rot;
    }

    /// <summary>
    /// One saved pose for all six targets. As a struct it is copied whole, so preset[n] = tp in
    /// SavePreset stores a snapshot that later changes to tp don't reach.
    /// </summary>
    public struct TargetPreset
    {
        public Posture head;
        public Posture LHand;
        public Posture RHand;
        public Posture LFoot;
        public Posture RFoot;
        public Posture body;
    }

    /// <summary>
    /// Scene objects whose active state Update mirrors into ARMode and PoseEdit. They must be
    /// assigned in the Inspector, or Update throws every frame.
    /// </summary>
    public GameObject AR;
    public GameObject Pose;

    /// <summary>
    /// Static mode flags read by other scripts. They stay false until this component's first
    /// Update. A script whose Update runs before this one in a frame sees the previous frame's
    /// value.
    /// </summary>
    public static bool ARMode=false;
    public static bool PoseEdit = false;

    /// <summary>
    /// Which targets are being edited. Nothing in this class sets them. CoordinatesManager reads
    /// them while PoseEdit is true to show its entries 0 to 5, in this order: head, left hand,
    /// right hand, left foot, right foot, body.
    /// </summary>
    public static bool EditHead = false;
    public static bool EditLeftHand = false;
    public static bool EditRightHand = false;
    public static bool EditLeftFoot = false;
    public static bool EditRightFoot = false;
    public static bool EditBody = false;

    /// <summary>
    /// Targets whose local pose Start restores from PlayerPrefs keys named after them, such as
    /// HeadPosX through HeadRotZ.
    /// </summary>
    public GameObject HeadTarget;
    public GameObject LeftHandTarget;
    public GameObject RightHandTarget;
    public GameObject LeftFootTarget;
    public GameObject RightFootTarget;
    public GameObject BodyTarget;

    /// <summary>
    /// Has no initializer, so it holds 0 until some code assigns it.
    /// </summary>
    public static float scaleX;
    /// <summary>
    /// Same value Awake stores under the ScaleY key when that key is missing; this field itself is
    /// not read from PlayerPrefs here.
    /// </summary>
    public static float scaleY=1.346414f;

    public static bool nowLoading = false;
    public static int VRM_N = 0;
    public static VrmArPlayer.FingerController fc;

    /// <summary>
    /// Components are scaled from 0–255: (101, 241, 255) gives about (0.396, 0.945, 1), fully
    /// opaque.
    /// </summary>
    public static Color OnColor = new Color(101f/255f, 241f/255f, 1, 1);
    /// <summary>
    /// White at half opacity: 128/256 is exactly 0.5, whereas 128/255 would be about 0.502.
    /// </summary>
    public static Color OffColor = new Color(1, 1, 1, 128f/256f);

    /// <summary>
    /// Ten slots, filled by SetPreset and LoadPreset during Start and replaced one at a time by
    /// SavePreset. The array is null until Start runs.
    /// </summary>
    public static TargetPreset[] preset;

    /// <summary>
    /// Awake runs before any Start in the same scene load, so the ScaleY key already holds a value
    /// when those Start methods run. An existing value is never overwritten.
    /// </summary>
    private void Awake()
    {
        if (!PlayerPrefs.HasKey("ScaleY"))
        {
            // Writes the same number as the scaleY field's initializer.
            PlayerPrefs.SetFloat("ScaleY", 1.346414f);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Presets are built before the targets are restored. SetPreset also calls LoadPreset, so
        // saved slots are in place before any target is touched.
        SetPreset();

        // Only the X position key is checked. The other five keys for this target are read with
        // GetFloat, which returns 0 for a missing key, so the six values are expected to have been
        // saved together.
        if (PlayerPrefs.HasKey("HeadPosX"))
        {
            // Position and rotation are both restored in local space, as they were saved.
            HeadTarget.transform.localPosition =new Vector3( PlayerPrefs.GetFloat("HeadPosX"), PlayerPrefs.GetFloat("HeadPosY"), PlayerPrefs.GetFloat("HeadPosZ"));
            // Rotation is stored here as three euler angles in degrees, unlike the presets, which
            // store all four quaternion components.
            HeadTarget.transform.localEulerAngles = new Vector3(PlayerPrefs.GetFloat("HeadRotX"), PlayerPrefs.GetFloat("HeadRotY"), PlayerPrefs.GetFloat("HeadRotZ"));
        }

        if (PlayerPrefs.HasKey("LeftHandPosX"))
        {
            LeftHandTarget.transform.localPosition =new Vector3( PlayerPrefs.GetFloat("LeftHandPosX"), PlayerPrefs.GetFloat("LeftHandPosY"), PlayerPrefs.GetFloat("LeftHandPosZ"));
            LeftHandTarget.transform.localEulerAngles = new Vector3(PlayerPrefs.GetFloat("LeftHandRotX"), PlayerPrefs.GetFloat("LeftHandRotY"), PlayerPrefs.GetFloat("LeftHandRotZ"));
        }

        if (PlayerPrefs.HasKey("RightHandPosX"))
        {
            RightHandTarget.transform.localPosition = new Vector3(PlayerPrefs.GetFloat("RightHandPosX"), PlayerPrefs.GetFloat("RightHandPosY"), PlayerPrefs.GetFloat("RightHandPosZ"));
            RightHandTarget.transform.localEulerAngles = new Vector3(PlayerPrefs.GetFloat("RightHandRotX"), PlayerPrefs.GetFloat("RightHandRotY"), PlayerPrefs.GetFloat("RightHandRotZ"));
        }

        if (PlayerPrefs.HasKey("LeftFootPosX"))
        {
            LeftFootTarget.transform.localPosition = new Vector3(PlayerPrefs.GetFloat("LeftFootPosX"), PlayerPrefs.GetFloat("LeftFootPosY"), PlayerPrefs.GetFloat("LeftFootPosZ"));
            LeftFootTarget.transform.localEulerAngles = new Vector3(PlayerPrefs.GetFloat("LeftFootRotX"), PlayerPrefs.GetFloat("LeftFootRotY"), PlayerPrefs.GetFloat("LeftFootRotZ"));
        }

        if (PlayerPrefs.HasKey("RightFootPosX"))
        {
            RightFootTarget.transform.localPosition = new Vector3(PlayerPrefs.GetFloat("RightFootPosX"), PlayerPrefs.GetFloat("RightFootPosY"), PlayerPrefs.GetFloat("RightFootPosZ"));
            RightFootTarget.transform.localEulerAngles = new Vector3(PlayerPrefs.GetFloat("RightFootRotX"), PlayerPrefs.GetFloat("RightFootRotY"), PlayerPrefs.GetFloat("RightFootRotZ"));
        }

        if (PlayerPrefs.HasKey("BodyPosX"))
        {
            BodyTarget.transform.localPosition =new Vector3( PlayerPrefs.GetFloat("BodyPosX"), PlayerPrefs.GetFloat("BodyPosY"), PlayerPrefs.GetFloat("BodyPosZ"));
            BodyTarget.transform.localEulerAngles = new Vector3(PlayerPrefs.GetFloat("BodyRotX"), PlayerPrefs.GetFloat("BodyRotY"), PlayerPrefs.GetFloat("BodyRotZ"));
        }
    }

    // Update is called once per frame
    void Update()
    {
        // activeSelf reports only the object's own flag, so ARMode can be true while a parent
        // object is inactive.
        ARMode = AR.activeSelf;
        PoseEdit = Pose.activeSelf;
    }

    void SetPreset()
    {
        // Fixed at 10. LoadPreset's loop bound and the valid range of n for SavePreset both depend
        // on this size.
        preset = new TargetPreset[10];

        // Slot 0 default: head 0.7 up; hands at ±0.3 x and 0.1 up, rolled ±60 degrees about z;
        // left and right feet at -0.05 and 0.05 x and 0.7 down, turned -20 and 20 degrees about y;
        // body 0.2 up.
        preset[0].head.pos = new Vector3(0, 0.7f, 0);
        preset[0].head.rot = Quaternion.Euler(0, 0, 0);
        preset[0].LHand.pos = new Vector3(-0.3f, 0.1f, 0);
        preset[0].LHand.rot = Quaternion.Euler(0, 0, 60);
        preset[0].RHand.pos = new Vector3(0.3f, 0.1f, 0);
        preset[0].RHand.rot = Quaternion.Euler(0, 0, -60);
        preset[0].LFoot.pos = new Vector3(-0.05f, -0.7f, 0);
        preset[0].LFoot.rot = Quaternion.Euler(0, -20, 0);
        preset[0].RFoot.pos = new Vector3(0.05f, -0.7f, 0);
        preset[0].RFoot.rot = Quaternion.Euler(0, 20, 0);
        preset[0].body.pos = new Vector3(0, 0.2f, 0);
        preset[0].body.rot = Quaternion.Euler(0, 0, 0);

        // Slot 1 is the only built-in slot that differs from slot 0. Head and body move back on z,
        // the feet spread wider, and the right hand is raised to 0.693 with a strongly turned
        // rotation.
        preset[1].head.pos = new Vector3(0, 0.69f, -0.119f);
        preset[1].head.rot = Quaternion.Euler(0, 0, 0);
        preset[1].LHand.pos = new Vector3(-0.22f, 0.159f, -0.024f);
        preset[1].LHand.rot = Quaternion.Euler(0.558f, -3.5f, 14.906f);
        preset[1].RHand.pos = new Vector3(0.166f, 0.693f, 0.109f);
        preset[1].RHand.rot = Quaternion.Euler(57.591f, -92.11501f, 88.936f);
        preset[1].LFoot.pos = new Vector3(-0.28f, -0.7f, -0.084f);
        preset[1].LFoot.rot = Quaternion.Euler(0, -27.549f, 0);
        preset[1].RFoot.pos = new Vector3(0.209f, -0.7f, -0.205f);
        preset[1].RFoot.rot = Quaternion.Euler(0, 49.32f, 0);
        preset[1].body.pos = new Vector3(0, 0.2f, -0.1f);
        preset[1].body.rot = Quaternion.Euler(0, 0, 0);

        // Slots 2 to 9 repeat slot 0 value for value, so every unsaved slot among them starts from
        // that same pose.
        preset[2].head.pos = new Vector3(0, 0.7f, 0);
        preset[2].head.rot = Quaternion.Euler(0, 0, 0);
        preset[2].LHand.pos = new Vector3(-0.3f, 0.1f, 0);
        preset[2].LHand.rot = Quaternion.Euler(0, 0, 60);
        preset[2].RHand.pos = new Vector3(0.3f, 0.1f, 0);
        preset[2].RHand.rot = Quaternion.Euler(0, 0, -60);
        preset[2].LFoot.pos = new Vector3(-0.05f, -0.7f, 0);
        preset[2].LFoot.rot = Quaternion.Euler(0, -20, 0);
        preset[2].RFoot.pos = new Vector3(0.05f, -0.7f, 0);
        preset[2].RFoot.rot = Quaternion.Euler(0, 20, 0);
        preset[2].body.pos = new Vector3(0, 0.2f, 0);
        preset[2].body.rot = Quaternion.Euler(0, 0, 0);

        preset[3].head.pos = new Vector3(0, 0.7f, 0);
        preset[3].head.rot = Quaternion.Euler(0, 0, 0);
        preset[3].LHand.pos = new Vector3(-0.3f, 0.1f, 0);
        preset[3].LHand.rot = Quaternion.Euler(0, 0, 60);
        preset[3].RHand.pos = new Vector3(0.3f, 0.1f, 0);
        preset[3].RHand.rot = Quaternion.Euler(0, 0, -60);
        preset[3].LFoot.pos = new Vector3(-0.05f, -0.7f, 0);
        preset[3].LFoot.rot = Quaternion.Euler(0, -20, 0);
        preset[3].RFoot.pos = new Vector3(0.05f, -0.7f, 0);
        preset[3].RFoot.rot = Quaternion.Euler(0, 20, 0);
        preset[3].body.pos = new Vector3(0, 0.2f, 0);
        preset[3].body.rot = Quaternion.Euler(0, 0, 0);

        preset[4].head.pos = new Vector3(0, 0.7f, 0);
        preset[4].head.rot = Quaternion.Euler(0, 0, 0);
        preset[4].LHand.pos = new Vector3(-0.3f, 0.1f, 0);
        preset[4].LHand.rot = Quaternion.Euler(0, 0, 60);
        preset[4].RHand.pos = new Vector3(0.3f, 0.1f, 0);
        preset[4].RHand.rot = Quaternion.Euler(0, 0, -60);
        preset[4].LFoot.pos = new Vector3(-0.05f, -0.7f, 0);
        preset[4].LFoot.rot = Quaternion.Euler(0, -20, 0);
        preset[4].RFoot.pos = new Vector3(0.05f, -0.7f, 0);
        preset[4].RFoot.rot = Quaternion.Euler(0, 20, 0);
        preset[4].body.pos = new Vector3(0, 0.2f, 0);
        preset[4].body.rot = Quaternion.Euler(0, 0, 0);

        preset[5].head.pos = new Vector3(0, 0.7f, 0);
        preset[5].head.rot = Quaternion.Euler(0, 0, 0);
        preset[5].LHand.pos = new Vector3(-0.3f, 0.1f, 0);
        preset[5].LHand.rot = Quaternion.Euler(0, 0, 60);
        preset[5].RHand.pos = new Vector3(0.3f, 0.1f, 0);
        preset[5].RHand.rot = Quaternion.Euler(0, 0, -60);
        preset[5].LFoot.pos = new Vector3(-0.05f, -0.7f, 0);
        preset[5].LFoot.rot = Quaternion.Euler(0, -20, 0);
        preset[5].RFoot.pos = new Vector3(0.05f, -0.7f, 0);
        preset[5].RFoot.rot = Quaternion.Euler(0, 20, 0);
        preset[5].body.pos = new Vector3(0, 0.2f, 0);
        preset[5].body.rot = Quaternion.Euler(0, 0, 0);

        preset[6].head.pos = new Vector3(0, 0.7f, 0);
        preset[6].head.rot = Quaternion.Euler(0, 0, 0);
        preset[6].LHand.pos = new Vector3(-0.3f, 0.1f, 0);
        preset[6].LHand.rot = Quaternion.Euler(0, 0, 60);
        preset[6].RHand.pos = new Vector3(0.3f, 0.1f, 0);
        preset[6].RHand.rot = Quaternion.Euler(0, 0, -60);
        preset[6].LFoot.pos = new Vector3(-0.05f, -0.7f, 0);
        preset[6].LFoot.rot = Quaternion.Euler(0, -20, 0);
        preset[6].RFoot.pos = new Vector3(0.05f, -0.7f, 0);
        preset[6].RFoot.rot = Quaternion.Euler(0, 20, 0);
        preset[6].body.pos = new Vector3(0, 0.2f, 0);
        preset[6].body.rot = Quaternion.Euler(0, 0, 0);

        preset[7].head.pos = new Vector3(0, 0.7f, 0);
        preset[7].head.rot = Quaternion.Euler(0, 0, 0);
        preset[7].LHand.pos = new Vector3(-0.3f, 0.1f, 0);
        preset[7].LHand.rot = Quaternion.Euler(0, 0, 60);
        preset[7].RHand.pos = new Vector3(0.3f, 0.1f, 0);
        preset[7].RHand.rot = Quaternion.Euler(0, 0, -60);
        preset[7].LFoot.pos = new Vector3(-0.05f, -0.7f, 0);
        preset[7].LFoot.rot = Quaternion.Euler(0, -20, 0);
        preset[7].RFoot.pos = new Vector3(0.05f, -0.7f, 0);
        preset[7].RFoot.rot = Quaternion.Euler(0, 20, 0);
        preset[7].body.pos = new Vector3(0, 0.2f, 0);
        preset[7].body.rot = Quaternion.Euler(0, 0, 0);

        preset[8].head.pos = new Vector3(0, 0.7f, 0);
        preset[8].head.rot = Quaternion.Euler(0, 0, 0);
        preset[8].LHand.pos = new Vector3(-0.3f, 0.1f, 0);
        preset[8].LHand.rot = Quaternion.Euler(0, 0, 60);
        preset[8].RHand.pos = new Vector3(0.3f, 0.1f, 0);
        preset[8].RHand.rot = Quaternion.Euler(0, 0, -60);
        preset[8].LFoot.pos = new Vector3(-0.05f, -0.7f, 0);
        preset[8].LFoot.rot = Quaternion.Euler(0, -20, 0);
        preset[8].RFoot.pos = new Vector3(0.05f, -0.7f, 0);
        preset[8].RFoot.rot = Quaternion.Euler(0, 20, 0);
        preset[8].body.pos = new Vector3(0, 0.2f, 0);
        preset[8].body.rot = Quaternion.Euler(0, 0, 0);

        preset[9].head.pos = new Vector3(0, 0.7f, 0);
        preset[9].head.rot = Quaternion.Euler(0, 0, 0);
        preset[9].LHand.pos = new Vector3(-0.3f, 0.1f, 0);
        preset[9].LHand.rot = Quaternion.Euler(0, 0, 60);
        preset[9].RHand.pos = new Vector3(0.3f, 0.1f, 0);
        preset[9].RHand.rot = Quaternion.Euler(0, 0, -60);
        preset[9].LFoot.pos = new Vector3(-0.05f, -0.7f, 0);
        preset[9].LFoot.rot = Quaternion.Euler(0, -20, 0);
        preset[9].RFoot.pos = new Vector3(0.05f, -0.7f, 0);
        preset[9].RFoot.rot = Quaternion.Euler(0, 20, 0);
        preset[9].body.pos = new Vector3(0, 0.2f, 0);
        preset[9].body.rot = Quaternion.Euler(0, 0, 0);

        // Must run after the defaults above. A slot without saved keys then keeps its built-in
        // pose, while a saved slot is overwritten in full.
        LoadPreset();
    }

    void LoadPreset()
    {
        // Walks all ten slots; this bound must match the array size set in SetPreset.
        for (int i = 0; i < 10; i++)
        {
            // The slot index becomes the key suffix: slot 3 reads Preset_h_px3, Preset_lh_py3 and
            // so on.
            string n = i.ToString();
            // The head x key stands for the whole slot. SavePreset writes all 42 keys together.
            // Any other key missing after this check would read as 0.
            if (PlayerPrefs.HasKey("Preset_h_px"+n))
            {
                preset[i].head.pos.x = PlayerPrefs.GetFloat("Preset_h_px" + n);
                preset[i].head.pos.y = PlayerPrefs.GetFloat("Preset_h_py" + n);
                preset[i].head.pos.z = PlayerPrefs.GetFloat("Preset_h_pz" + n);
                // All four quaternion components are read back.
                preset[i].head.rot.x = PlayerPrefs.GetFloat("Preset_h_rx" + n);
                preset[i].head.rot.y = PlayerPrefs.GetFloat("Preset_h_ry" + n);
                preset[i].head.rot.z = PlayerPrefs.GetFloat("Preset_h_rz" + n);
                // Components go straight into the struct with no normalisation, so the quaternion
                // is exactly the one SavePreset wrote.
                preset[i].head.rot.w = PlayerPrefs.GetFloat("Preset_h_rw" + n);

                preset[i].LHand.pos.x = PlayerPrefs.GetFloat("Preset_lh_px" + n);
                preset[i].LHand.pos.y = PlayerPrefs.GetFloat("Preset_lh_py" + n);
                preset[i].LHand.pos.z = PlayerPrefs.GetFloat("Preset_lh_pz" + n);
                preset[i].LHand.rot.x = PlayerPrefs.GetFloat("Preset_lh_rx" + n);
                preset[i].LHand.rot.y = PlayerPrefs.GetFloat("Preset_lh_ry" + n);
                preset[i].LHand.rot.z = PlayerPrefs.GetFloat("Preset_lh_rz" + n);
                preset[i].LHand.rot.w = PlayerPrefs.GetFloat("Preset_lh_rw" + n);

                preset[i].RHand.pos.x = PlayerPrefs.GetFloat("Preset_rh_px" + n);
                preset[i].RHand.pos.y = PlayerPrefs.GetFloat("Preset_rh_py" + n);
                preset[i].RHand.pos.z = PlayerPrefs.GetFloat("Preset_rh_pz" + n);
                preset[i].RHand.rot.x = PlayerPrefs.GetFloat("Preset_rh_rx" + n);
                preset[i].RHand.rot.y = PlayerPrefs.GetFloat("Preset_rh_ry" + n);
                preset[i].RHand.rot.z = PlayerPrefs.GetFloat("Preset_rh_rz" + n);
                preset[i].RHand.rot.w = PlayerPrefs.GetFloat("Preset_rh_rw" + n);

                preset[i].LFoot.pos.x = PlayerPrefs.GetFloat("Preset_lf_px" + n);
                preset[i].LFoot.pos.y = PlayerPrefs.GetFloat("Preset_lf_py" + n);
                preset[i].LFoot.pos.z = PlayerPrefs.GetFloat("Preset_lf_pz" + n);
                preset[i].LFoot.rot.x = PlayerPrefs.GetFloat("Preset_lf_rx" + n);
                preset[i].LFoot.rot.y = PlayerPrefs.GetFloat("Preset_lf_ry" + n);
                preset[i].LFoot.rot.z = PlayerPrefs.GetFloat("Preset_lf_rz" + n);
                preset[i].LFoot.rot.w = PlayerPrefs.GetFloat("Preset_lf_rw" + n);

                preset[i].RFoot.pos.x = PlayerPrefs.GetFloat("Preset_rf_px" + n);
                preset[i].RFoot.pos.y = PlayerPrefs.GetFloat("Preset_rf_py" + n);
                preset[i].RFoot.pos.z = PlayerPrefs.GetFloat("Preset_rf_pz" + n);
                preset[i].RFoot.rot.x = PlayerPrefs.GetFloat("Preset_rf_rx" + n);
                preset[i].RFoot.rot.y = PlayerPrefs.GetFloat("Preset_rf_ry" + n);
                preset[i].RFoot.rot.z = PlayerPrefs.GetFloat("Preset_rf_rz" + n);
                preset[i].RFoot.rot.w = PlayerPrefs.GetFloat("Preset_rf_rw" + n);

                preset[i].body.pos.x = PlayerPrefs.GetFloat("Preset_b_px" + n);
                preset[i].body.pos.y = PlayerPrefs.GetFloat("Preset_b_py" + n);
                preset[i].body.pos.z = PlayerPrefs.GetFloat("Preset_b_pz" + n);
                preset[i].body.rot.x = PlayerPrefs.GetFloat("Preset_b_rx" + n);
                preset[i].body.rot.y = PlayerPrefs.GetFloat("Preset_b_ry" + n);
                preset[i].body.rot.z = PlayerPrefs.GetFloat("Preset_b_rz" + n);
                preset[i].body.rot.w = PlayerPrefs.GetFloat("Preset_b_rw" + n);
            }
        }
    }

    /// <summary>
    /// Updates the in-memory slot and writes 42 floats per slot: 6 targets × (3 position + 4
    /// rotation). The key names must match the ones used in LoadPreset.
    /// </summary>
    public static void SavePreset(int n, TargetPreset tp)
    {
        // Throws IndexOutOfRangeException for n outside 0 to 9 before any key is written, and
        // NullReferenceException if Start has not yet created the array.
        preset[n] = tp;
        // Suffix example: n = 7 writes Preset_h_px7 through Preset_b_rw7, the same names
        // LoadPreset reads for slot 7.
        string N = n.ToString();

        // Keys combine a target prefix (h, lh, rh, lf, rf, b) with a component (px, py, pz, rx,
        // ry, rz, rw). Changing either scheme here and not in LoadPreset would stop saved slots
        // from being found.
        PlayerPrefs.SetFloat("Preset_h_px" + N, tp.head.pos.x);
        PlayerPrefs.SetFloat("Preset_h_py" + N, tp.head.pos.y);
        PlayerPrefs.SetFloat("Preset_h_pz" + N, tp.head.pos.z);
        // The rotation is written as its quaternion components, not euler angles.
        PlayerPrefs.SetFloat("Preset_h_rx" + N, tp.head.rot.x);
        PlayerPrefs.SetFloat("Preset_h_ry" + N, tp.head.rot.y);
        PlayerPrefs.SetFloat("Preset_h_rz" + N, tp.head.rot.z);
        PlayerPrefs.SetFloat("Preset_h_rw" + N, tp.head.rot.w);

        PlayerPrefs.SetFloat("Preset_lh_px" + N, tp.LHand.pos.x);
        PlayerPrefs.SetFloat("Preset_lh_py" + N, tp.LHand.pos.y);
        PlayerPrefs.SetFloat("Preset_lh_pz" + N, tp.LHand.pos.z);
        PlayerPrefs.SetFloat("Preset_lh_rx" + N, tp.LHand.rot.x);
        PlayerPrefs.SetFloat("Preset_lh_ry" + N, tp.LHand.rot.y);
        PlayerPrefs.SetFloat("Preset_lh_rz" + N, tp.LHand.rot.z);
        PlayerPrefs.SetFloat("Preset_lh_rw" + N, tp.LHand.rot.w);

        PlayerPrefs.SetFloat("Preset_rh_px" + N, tp.RHand.pos.x);
        PlayerPrefs.SetFloat("Preset_rh_py" + N, tp.RHand.pos.y);
        PlayerPrefs.SetFloat("Preset_rh_pz" + N, tp.RHand.pos.z);
        PlayerPrefs.SetFloat("Preset_rh_rx" + N, tp.RHand.rot.x);
        PlayerPrefs.SetFloat("Preset_rh_ry" + N, tp.RHand.rot.y);
        PlayerPrefs.SetFloat("Preset_rh_rz" + N, tp.RHand.rot.z);
        PlayerPrefs.SetFloat("Preset_rh_rw" + N, tp.RHand.rot.w);

        PlayerPrefs.SetFloat("Preset_lf_px" + N, tp.LFoot.pos.x);
        PlayerPrefs.SetFloat("Preset_lf_py" + N, tp.LFoot.pos.y);
        PlayerPrefs.SetFloat("Preset_lf_pz" + N, tp.LFoot.pos.z);
        PlayerPrefs.SetFloat("Preset_lf_rx" + N, tp.LFoot.rot.x);
        PlayerPrefs.SetFloat("Preset_lf_ry" + N, tp.LFoot.rot.y);
        PlayerPrefs.SetFloat("Preset_lf_rz" + N, tp.LFoot.rot.z);
        PlayerPrefs.SetFloat("Preset_lf_rw" + N, tp.LFoot.rot.w);

        PlayerPrefs.SetFloat("Preset_rf_px" + N, tp.RFoot.pos.x);
        PlayerPrefs.SetFloat("Preset_rf_py" + N, tp.RFoot.pos.y);
        PlayerPrefs.SetFloat("Preset_rf_pz" + N, tp.RFoot.pos.z);
        PlayerPrefs.SetFloat("Preset_rf_rx" + N, tp.RFoot.rot.x);
        PlayerPrefs.SetFloat("Preset_rf_ry" + N, tp.RFoot.rot.y);
        PlayerPrefs.SetFloat("Preset_rf_rz" + N, tp.RFoot.rot.z);
        PlayerPrefs.SetFloat("Preset_rf_rw" + N, tp.RFoot.rot.w);

        PlayerPrefs.SetFloat("Preset_b_px" + N, tp.body.pos.x);
        PlayerPrefs.SetFloat("Preset_b_py" + N, tp.body.pos.y);
        PlayerPrefs.SetFloat("Preset_b_pz" + N, tp.body.pos.z);
        PlayerPrefs.SetFloat("Preset_b_rx" + N, tp.body.rot.x);
        PlayerPrefs.SetFloat("Preset_b_ry" + N, tp.body.rot.y);
        PlayerPrefs.SetFloat("Preset_b_rz" + N, tp.body.rot.z);
        PlayerPrefs.SetFloat("Preset_b_rw" + N, tp.body.rot.w);

    }
}
