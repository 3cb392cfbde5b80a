/*
 * Loads a VRM model, chosen from a file path or given as a GameObject, and installs it under the
 * scene object VRMRoot with full-body IK driven by six scene target objects. LoadVRM parses the
 * file, imports it asynchronously and hands the result to OnLoaded. LoadVRM0 skips parsing and
 * passes a copy of an existing object to OnLoaded. OnLoaded strips normal maps and lets SetFinalIK
 * build an IK-ready clone, then wires blend shapes, an eye target and a finger controller onto
 * that clone. The static Config.nowLoading flag keeps file loads from overlapping, and Start must
 * have found the targets before any load finishes.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UniHumanoid;
using VRM;
using RootMotion.FinalIK;
using VrmArPlayer;

public class VRMData : MonoBehaviour
{
    /// <summary>
    /// Title shown on this object's child Text; it is display-only and plays no part in loading.
    /// </summary>
    private string fileName;
    /// <summary>
    /// Full path of the .vrm file that LoadVRM reads; when it is null or empty, LoadVRM stops after
    /// clearing VRMRoot.
    /// </summary>
    private string path;

    private GameObject parentGO;
    
   //ボーン名
    private string headBoneName;
    private string leftHandBoneName;
    private string rightHandBoneName;
    private string leftFootBoneName;
    private string rightFootBoneName;
    private string bodyBoneName;
    
     //ターゲット方向に向きを変える用
    private GameObject headTarget = null;
    private GameObject leftHandTarget = null;
    private GameObject rightHandTarget = null;
    private GameObject leftFootTarget = null;
    private GameObject rightFootTarget = null;
    private GameObject bodyTarget = null;

    /// <summary>
    /// Blend shape proxy of the current model, also published to VRMEmote.
    /// </summary>
    private VRMBlendShapeProxy vrmbsp = null;
    private GameObject VRMObj = null;
    
    /// <summary>
    /// Instantiated by SetEyeTarget, so it must be assigned in the inspector before a load reaches
    /// OnLoaded.
    /// </summary>
    public GameObject eyeTargetPrefab = null;
    // Start is called before the first frame update
    void Start()
    {
        // The six targets are looked up by name only once; SetFinalIK moves each one and assigns
        // it to the solver, so every one of them must exist in the scene.
        headTarget = GameObject.Find("HeadTarget");
        leftHandTarget = GameObject.Find("LeftHandTarget");
        rightHandTarget = GameObject.Find("RightHandTarget");
        leftFootTarget = GameObject.Find("LeftFootTarget");
        rightFootTarget = GameObject.Find("RightFootTarget");
        bodyTarget = GameObject.Find("BodyTarget");
        
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetFileName(string s)
    {
        fileName = s;
        // Writes the title into the first Text found on this object or its children.
        this.GetComponentInChildren<Text>().text = fileName;
    }
    public void SetPath(string s)
    {
        path = s;
    }

    private bool m_loadAsync = true;

    public void LoadVRM()
    {
        // Skips the request while another file load is between a successful parse and the end of
        // OnLoaded.
        if(Config.nowLoading)return;
        
        parentGO = GameObject.Find("VRMRoot");
        // Every existing model under VRMRoot is scheduled for destruction first, so an empty path
        // or a failed parse leaves VRMRoot empty once the frame ends.
        foreach (Transform child in parentGO.transform)
        {
            Destroy(child.gameObject);
            
            Debug.Log("destroy "+child.gameObject.name);
        }
        
        
        if (string.IsNullOrEmpty(path)) return;
        var bytes = File.ReadAllBytes(path);

        VRMImporterContext context = new VRMImporterContext(path);

        try
        {
            context.ParseVrm(bytes);
        }
        
        catch
        {
            // Parse errors return before nowLoading is set, so another load can be tried right
            // away.
            Message.text = "ERROR:Perse Failed";
            return;
        }
        
        // Set only once parsing has succeeded; cleared at the end of OnLoaded, or here below if
        // starting the async import throws.
        Config.nowLoading = true;
        
        if (m_loadAsync)
        {
            var startTime = Time.time;

                try
                {
                    // The callback receives the imported root and runs OnLoaded; the logged time
                    // is the game time elapsed since the import started.
                    VRMImporter.LoadVrmAsync(context, go =>
                    {
                            var time = Time.time - startTime;
                            Debug.LogFormat("LoadVrmAsync {0:0.0} seconds", time);
                            OnLoaded(go);
                    });
                }
                catch
                {
                    Message.text = "ERROR:Load VRM Async Failed";
                    Config.nowLoading = false;
                    return;
                }

        }
        else
        {
            VRMImporter.LoadFromBytes(context);
            OnLoaded(context.Root);
        }
    }
    
    /// <summary>
    /// File loads and LoadVRM0 both run these steps; only the clone returned by SetFinalIK stays in
    /// the scene.
    /// </summary>
    void OnLoaded(GameObject go)//読み込みが終わった後の処理
    {
        
        // Releases assets that are no longer referenced, such as those of models destroyed earlier
        // in LoadVRM.
        Resources.UnloadUnusedAssets();
            
            parentGO = GameObject.Find("VRMRoot");
            //ノーマルマップを削除
            RemoveNormalMap(go);
            GameObject child = SetFinalIK(go);
            
            go.transform.position = parentGO.transform.position;
            go.transform.rotation = parentGO.transform.rotation;
            
            go.transform.SetParent(parentGO.transform);
            
            // From here on only the clone is used, because SetFinalIK has already scheduled go for
            // destruction.
            VRMObj = (child);
            vrmbsp = child.GetComponent<VRMBlendShapeProxy>();
            // Publishing the proxy statically lets VRMEmote drive the newest model's expressions.
            VRMEmote.vrmbsp = vrmbsp;

            // SetEyeTarget runs twice: the first marker sits under the head bone and the second
            // under the first, so with unit scales the look-at target ends up two units ahead of
            // the head along its local Z axis.
            Transform VRMEyeTarget = SetEyeTarget(child.GetComponent<VRM.VRMLookAtHead>().Head.Transform);
            child.GetComponent<VRM.VRMLookAtHead>().Target = SetEyeTarget(VRMEyeTarget);
            
            // The finger controller lives on the clone and is shared through Config.fc.
            Config.fc = child.AddComponent<FingerController>();
            
            Config.nowLoading = false;
    }

    void RemoveNormalMap(GameObject go)
    {
        var transforms = go.GetComponentsInChildren<Transform>();
        Debug.Log(transforms.Length);
            foreach (var t in transforms)
            {
                // Every Renderer on the model root and its descendants is visited.
                var renderers = t.GetComponents<Renderer>();
                foreach(var r in renderers)
                {
                    if (r != null)
                    {
                        // Renderer.materials returns per-renderer material instances, so the
                        // change does not reach shared material assets.
                        var materials = r.materials;
                        foreach(var m in materials)
                        {
                            // Materials using any other shader keep their normal maps.
                            if (m.shader.name == "VRM/MToon")
                            {
                                m.SetFloat("_BumpScale", 0); // disable normal map
                                m.SetTexture("_BumpMap", null);
                            }                                  
                        }
                    }
                } 
            }
    }

    Transform SetEyeTarget(Transform head)
    {
        // One unit forward along the parent's local Z axis.
        Vector3 eyeTargetPos = new Vector3(0f, 0f, 1f);
        GameObject child = Instantiate(eyeTargetPrefab,head);
        child.transform.localPosition = eyeTargetPos;
        return child.transform;
    }

    /// <summary>
    /// Leaves head_y at 1.0 if the description has no Head bone; the height is read from go's own
    /// head bone, not from another object of the same name still in the scene.
    /// </summary>
    GameObject SetFinalIK(GameObject go)
    {
        
        float head_y = 1.0f;
        foreach(var bone in go.GetComponent<VRMHumanoidDescription>().Description.human)
        {
            if (bone.humanBone == HumanBodyBones.Head)
            {
                headBoneName = bone.boneName;
                // World height of the head bone at the model's import position; it serves as the
                // new model's size when the targets are scaled.
                head_y = go.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head).position.y;
                Debug.Log("head position : "+head_y);
                
            }
            
        }
        // Fixed pivot for scaling the targets, read before any target is moved.
        Vector3 modelPos = GameObject.Find("ModelWorld").transform.position;
        
        // 一時的にFinalIKを付けたクローンを作成。AutoDetectReferences。
        go.AddComponent<VRIK>();
        //マテリアル情報追加
        

        go.AddComponent<AutoDestroyMaterials>();

        VRIK ik = go.GetComponent<VRIK>();
        // References are detected on go before cloning, so the clone created next already carries
        // them in its VRIK.
        ik.AutoDetectReferences();

        // 自身はDestroy
        // Destroyはフレーム完了後に行われるので数フレームは残っている。
        GameObject child = Instantiate(go);
        
        // From here on the solver of the clone is configured, not that of go.
        ik = child.GetComponent<VRIK>();
        
        // 位置を調整して配置完了。
        parentGO = GameObject.Find("VRMRoot");
        child.transform.position = parentGO.transform.position;
        child.transform.rotation = parentGO.transform.rotation;

        child.transform.SetParent(parentGO.transform);
        // go is destroyed only at the end of the frame.
        Destroy(go);
        
        //ターゲットをIKに合わせる
        headTarget.transform.position = modelPos + (headTarget.transform.position - modelPos) * head_y / PlayerPrefs.GetFloat("ScaleY");
        // The head target just moved, like each target below, scales about modelPos by head_y over
        // the ScaleY stored by the previous load: with a stored 1.5, a head_y of 1.2 and a target
        // 1.5 above modelPos, it ends up 1.2 above.
        ik.solver.spine.headTarget = headTarget.transform;
        leftHandTarget.transform.position = modelPos + (leftHandTarget.transform.position - modelPos) * head_y / PlayerPrefs.GetFloat("ScaleY");
        ik.solver.leftArm.target = leftHandTarget.transform;
        rightHandTarget.transform.position = modelPos + (rightHandTarget.transform.position - modelPos) * head_y / PlayerPrefs.GetFloat("ScaleY");
        ik.solver.rightArm.target = rightHandTarget.transform;
        leftFootTarget.transform.position = modelPos + (leftFootTarget.transform.position - modelPos) * head_y / PlayerPrefs.GetFloat("ScaleY");
        ik.solver.leftLeg.target = leftFootTarget.transform;
        // The feet follow their targets fully in both position and rotation.
        ik.solver.leftLeg.positionWeight = 1.0f;
        ik.solver.leftLeg.rotationWeight = 1.0f;
        
        rightFootTarget.transform.position = modelPos + (rightFootTarget.transform.position - modelPos) * head_y / PlayerPrefs.GetFloat("ScaleY");
        ik.solver.rightLeg.target = rightFootTarget.transform;
        ik.solver.rightLeg.positionWeight = 1.0f;
        ik.solver.rightLeg.rotationWeight = 1.0f;
        bodyTarget.transform.position = modelPos + (bodyTarget.transform.position - modelPos) * head_y / PlayerPrefs.GetFloat("ScaleY");
        ik.solver.spine.pelvisTarget = bodyTarget.transform;
        // The pelvis is pinned to bodyTarget at full position and rotation weight.
        ik.solver.spine.pelvisPositionWeight = 1.0f;
        ik.solver.spine.pelvisRotationWeight = 1.0f;
        
        //モデルに合わせて足の大きさ調整
        Config.scaleY = head_y;
        // Saved as the divisor for the next load, so the targets rescale from this model's size to
        // the next one.
        PlayerPrefs.SetFloat("ScaleY", head_y);
        
        return child;
        
    }
    /// <summary>
    /// Installs a copy of an existing model without parsing a file and without checking or setting
    /// Config.nowLoading.
    /// </summary>
    public void LoadVRM0(GameObject vrm)
    {
        parentGO = GameObject.Find("VRMRoot");
        foreach (Transform child in parentGO.transform)
        {
            // Previous models are scheduled for destruction and remain until the frame ends.
            Destroy(child.gameObject);
            
            Debug.Log("destroy "+child.gameObject.name);
        }
        
        var child2 = Instantiate(vrm);
        
        // Only the copy gets components and is destroyed inside SetFinalIK; vrm itself is left as
        // passed.
        OnLoaded(child2);
        
    }
}
