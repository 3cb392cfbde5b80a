using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

using UnityEngine.UI;
using DG.Tweening;


public class VRMTransformController : MonoBehaviour
{
    public InputField PX;
    public InputField PY;
    public InputField PZ;
    public InputField RX;
    public InputField RY;
    public InputField RZ;

    public GameObject HeadTarget;
    public GameObject LeftHandTarget;

    public GameObject RightHandTarget;
    public GameObject LeftFootTarget;
    public GameObject RightFootTarget;
    public GameObject BodyTarget;

    private GameObject activeGO;

    public Transform refTransform;

    Vector2 mousePos;
    float fingerDist;
    float fingerAngle;
    bool PosOrRot = true;

    public Image PosButton;
    public Image RotButton;

    public Image headB;
    public Image leftHandB;
    public Image rightHandB;
    public Image leftFootB;
    public Image rightFootB;
    public Image baseB;
    public Image bodyB;

    void Start()
    {
        activeGO = GameObject.Find("ModelWorld");
        SetTextBox();

        SwitchButtonImage();
        SwitchTargetButtonImage();

        BTimer = new float[10];
    }

    float timer = 0;
    void Update()
    {
        if(activeGO!=null){
            DragTarget();
        }

        timer+=Time.deltaTime;

        if(timer>1){
            timer=0;
            Debug.Log("target update");

            PlayerPrefs.SetFloat("HeadPosX", HeadTarget.transform.localPosition.x);
            PlayerPrefs.SetFloat("HeadPosY", HeadTarget.transform.localPosition.y);
            PlayerPrefs.SetFloat("HeadPosZ", HeadTarget.transform.localPosition.z);

            PlayerPrefs.SetFloat("HeadRotX", HeadTarget.transform.localRotation.eulerAngles.x);
            PlayerPrefs.SetFloat("HeadRotY", HeadTarget.transform.localRotation.eulerAngles.y);
            PlayerPrefs.SetFloat("HeadRotZ", HeadTarget.transform.localRotation.eulerAngles.z);

            PlayerPrefs.SetFloat("LeftHandPosX", LeftHandTarget.transform.localPosition.x);
            PlayerPrefs.SetFloat("LeftHandPosY", LeftHandTarget.transform.localPosition.y);
            PlayerPrefs.SetFloat("LeftHandPosZ", LeftHandTarget.transform.localPosition.z);

            PlayerPrefs.SetFloat("LeftHandRotX", LeftHandTarget.transform.localRotation.eulerAngles.x);
            PlayerPrefs.SetFloat("LeftHandRotY", LeftHandTarget.transform.localRotation.eulerAngles.y);
            PlayerPrefs.SetFloat("LeftHandRotZ", LeftHandTarget.transform.localRotation.eulerAngles.z);

            PlayerPrefs.SetFloat("RightHandPosX", RightHandTarget.transform.localPosition.x);
            PlayerPrefs.SetFloat("RightHandPosY", RightHandTarget.transform.localPosition.y);
            PlayerPrefs.SetFloat("RightHandPosZ", RightHandTarget.transform.localPosition.z);

            PlayerPrefs.SetFloat("RightHandRotX", RightHandTarget.transform.localRotation.eulerAngles.x);
            PlayerPrefs.SetFloat("RightHandRotY", RightHandTarget.transform.localRotation.eulerAngles.y);
            PlayerPrefs.SetFloat("RightHandRotZ", RightHandTarget.transform.localRotation.eulerAngles.z);

            PlayerPrefs.SetFloat("LeftFootPosX", LeftFootTarget.transform.localPosition.x);
            PlayerPrefs.SetFloat("LeftFootPosY", LeftFootTarget.transform.localPosition.y);
            PlayerPrefs.SetFloat("LeftFootPosZ", LeftFootTarget.transform.localPosition.z);

            PlayerPrefs.SetFloat("LeftFootRotX", LeftFootTarget.transform.localRotation.eulerAngles.x);
            PlayerPrefs.SetFloat("LeftFootRotY", LeftFootTarget.transform.localRotation.eulerAngles.y);
            PlayerPrefs.SetFloat("LeftFootRotZ", LeftFootTarget.transform.localRotation.eulerAngles.z);

            PlayerPrefs.SetFloat("RightFootPosX", RightFootTarget.transform.localPosition.x);
            PlayerPrefs.SetFloat("RightFootPosY", RightFootTarget.transform.localPosition.y);
            PlayerPrefs.SetFloat("RightFootPosZ", RightFootTarget.transform.localPosition.z);

            PlayerPrefs.SetFloat("RightFootRotX", RightFootTarget.transform.localRotation.eulerAngles.x);
            PlayerPrefs.SetFloat("RightFootRotY", RightFootTarget.transform.localRotation.eulerAngles.y);
            PlayerPrefs.SetFloat("RightFootRotZ", RightFootTarget.transform.localRotation.eulerAngles.z);


            PlayerPrefs.SetFloat("BodyPosX", BodyTarget.transform.localPosition.x);
            PlayerPrefs.SetFloat("BodyPosY", BodyTarget.transform.localPosition.y);
            PlayerPrefs.SetFloat("BodyPosZ", BodyTarget.transform.localPosition.z);

            PlayerPrefs.SetFloat("BodyRotX", BodyTarget.transform.localRotation.eulerAngles.x);
            PlayerPrefs.SetFloat("BodyRotY", BodyTarget.transform.localRotation.eulerAngles.y);
            PlayerPrefs.SetFloat("BodyRotZ", BodyTarget.transform.localRotation.eulerAngles.z);
            PlayerPrefs.Save();
        }
    }

    public void SetTargetTransform(GameObject go){
        PX.text = go.transform.localPosition.x.ToString("F2");
        PY.text = go.transform.localPosition.y.ToString("F2");
        PZ.text = go.transform.localPosition.z.ToString("F2");

        RX.text = go.transform.localRotation.eulerAngles.x.ToString("F2");
        RY.text = go.transform.localRotation.eulerAngles.y.ToString("F2");
        RZ.text = go.transform.localRotation.eulerAngles.z.ToString("F2");

        activeGO = go;

        Config.EditHead = false;
        Config.EditLeftHand = false;
        Config.EditRightHand = false;
        Config.EditLeftFoot = false;
        Config.EditRightFoot = false;
        Config.EditBody = false;

        if(activeGO==HeadTarget){
            Config.EditHead = true;
        }else if(activeGO==LeftHandTarget){
            Config.EditLeftHand = true;
        }else if(activeGO==RightHandTarget){
            Config.EditRightHand = true;
        }else if(activeGO==LeftFootTarget){
            Config.EditLeftFoot = true;
        }else if(activeGO==RightFootTarget){
            Config.EditRightFoot = true;
        }else if(activeGO==BodyTarget){
            Config.EditBody = true;
        }

        SwitchTargetButtonImage();
    }

    public void UpdateTransform(){
        if(activeGO!=null){
            activeGO.transform.localPosition = new Vector3(float.Parse(PX.text), float.Parse(PY.text), float.Parse(PZ.text));
            activeGO.transform.localRotation = Quaternion.Euler(new Vector3(float.Parse(RX.text), float.Parse(RY.text), float.Parse(RZ.text)));
        }
    }

    public void AddNum(InputField field){
        float i = float.Parse(field.text);
        i+=0.1f;
        field.text = i.ToString();
        UpdateTransform();
    }

    public void SubNum(InputField field){
        float i = float.Parse(field.text);
        i-=0.1f;
        field.text = i.ToString();
        UpdateTransform();
    }

    public void AddNum2(InputField field){
        float i = float.Parse(field.text);
        i+=5;
        field.text = i.ToString();
        UpdateTransform();
    }

    public void SubNum2(InputField field){
        float i = float.Parse(field.text);
        i-=5;
        field.text = i.ToString();
        UpdateTransform();
    }

    float[] BTimer;
    public void TimerStart(int index){
        BTimer[index] = Time.time;
    }

    public void SavePreset(int index){
        Config.TargetPreset tp = new Config.TargetPreset();

        tp.head.pos = HeadTarget.transform.localPosition * 1.346414f / Config.scaleY;
        tp.head.rot = HeadTarget.transform.localRotation;
        tp.LHand.pos = LeftHandTarget.transform.localPosition * 1.346414f / Config.scaleY;
        tp.LHand.rot = LeftHandTarget.transform.localRotation;
        tp.RHand.pos = RightHandTarget.transform.localPosition * 1.346414f / Config.scaleY;
        tp.RHand.rot = RightHandTarget.transform.localRotation;
        tp.LFoot.pos = LeftFootTarget.transform.localPosition * 1.346414f / Config.scaleY;
        tp.LFoot.rot = LeftFootTarget.transform.localRotation;
        tp.RFoot.pos = RightFootTarget.transform.localPosition * 1.346414f / Config.scaleY;
        tp.RFoot.rot = RightFootTarget.transform.localRotation;
        tp.body.pos = BodyTarget.transform.localPosition * 1.346414f / Config.scaleY;
        tp.body.rot = BodyTarget.transform.localRotation;

        Debug.Log("Save"+index);

        Config.SavePreset(index, tp);

    }

    public AudioSource se;
    public void SetPreset(int index){
        Debug.Log("time:"+(Time.time - BTimer[index]));
        if(Time.time - BTimer[index]>1.5f){
            Instantiate(se);
            SavePreset(index);
            return;
        }

        // The targets are ModelWorld's children, so a preset scales about its centre, their local
        // origin.
        HeadTarget.transform.localPosition = Config.preset[index].head.pos * Config.scaleY / 1.346414f;

        HeadTarget.transform.localRotation = Config.preset[index].head.rot;
        LeftHandTarget.transform.localPosition = Config.preset[index].LHand.pos * Config.scaleY / 1.346414f;
        LeftHandTarget.transform.localRotation = Config.preset[index].LHand.rot;
        RightHandTarget.transform.localPosition = Config.preset[index].RHand.pos * Config.scaleY / 1.346414f;
        RightHandTarget.transform.localRotation = Config.preset[index].RHand.rot;
        LeftFootTarget.transform.localPosition = Config.preset[index].LFoot.pos * Config.scaleY / 1.346414f;
        LeftFootTarget.transform.localRotation = Config.preset[index].LFoot.rot;
        RightFootTarget.transform.localPosition = Config.preset[index].RFoot.pos * Config.scaleY / 1.346414f;
        RightFootTarget.transform.localRotation = Config.preset[index].RFoot.rot;
        BodyTarget.transform.localPosition = Config.preset[index].body.pos * Config.scaleY / 1.346414f;
        BodyTarget.transform.localRotation = Config.preset[index].body.rot;

        if(activeGO!=null){
            SetTextBox();
        }

    }

    private void SetTextBox(){
        PX.text = activeGO.transform.localPosition.x.ToString("F2");
        PY.text = activeGO.transform.localPosition.y.ToString("F2");
        PZ.text = activeGO.transform.localPosition.z.ToString("F2");
        RX.text = activeGO.transform.localRotation.eulerAngles.x.ToString("F2");
        RY.text = activeGO.transform.localRotation.eulerAngles.y.ToString("F2");
        RZ.text = activeGO.transform.localRotation.eulerAngles.z.ToString("F2");
    }

    void DragTarget(){
        if(PosOrRot){
            if( Input.touchCount == 1 || !Input.touchSupported ){
                fingerDist = 0;

                if(Input.GetMouseButtonDown(0))
                {
                    mousePos = Input.mousePosition;
                    if(Input.touchSupported){
                        mousePos = Input.GetTouch(0).position;
                    }
                }

                if(Input.GetMouseButton(0))
                {
                    if(mousePos.magnitude==0){
                        return;
                    }

                    Vector2 current = Input.mousePosition;
                    Vector2 dp = current - mousePos;

                    if(Input.touchSupported){
                        Vector2 pos = Input.GetTouch(0).position;
                        dp = pos - mousePos;
                    }

                    Vector3 vec = new Vector3();
                    vec.x = -dp.x;
                    vec.y = dp.y;
                     
                    if(activeGO!=null){
                        activeGO.transform.position += vec * 0.001f;
                        Debug.Log(vec);
                        Debug.Log(activeGO.transform.position);
                        SetTextBox();
                    }

                    mousePos = current;
                }

                if(Input.GetMouseButtonUp(0))
                {
                }
            }else if( Input.touchCount == 2 ){
                mousePos = Vector2.zero;
                if(fingerDist==0){
                    fingerDist = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
                }
                float previous = fingerDist;
                fingerDist = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
                Vector3 vec = new Vector3();
                vec.z = fingerDist - previous;
                if(activeGO!=null){
                    activeGO.transform.position += vec * 0.001f;
                    SetTextBox();
                }
            }else
            {
                fingerDist = 0;
                mousePos = Vector2.zero;
            }
        }else{

            if( Input.touchCount == 1 || !Input.touchSupported ){
                fingerAngle = 0f;

                if(Input.GetMouseButtonDown(0))
                {
                    mousePos = Input.mousePosition;
                    if(Input.touchSupported){
                        mousePos = Input.GetTouch(0).position;
                    }
                }

                if(Input.GetMouseButton(0))
                {
                    if(mousePos.magnitude==0){
                        return;
                    }

                    Vector2 current = Input.mousePosition;
                    Vector2 dp = current - mousePos;

                    if(Input.touchSupported){
                        Vector2 pos = Input.GetTouch(0).position;
                        dp = pos - mousePos;
                    }

                    Vector3 vec = new Vector3();
                    vec.x = -dp.x;
                    vec.y = dp.y;
                     
                    if(activeGO!=null){
                        Vector3 axis = new Vector3();
                        axis.x = -vec.y;
                        axis.y = vec.x;

                        activeGO.transform.RotateAround (activeGO.transform.position, axis, vec.magnitude * 0.08f);
                        SetTextBox();
                    }

                    mousePos = current;
                }
            }else if( Input.touchCount == 2 ){
                mousePos = Vector2.zero;
                if(fingerAngle==0f){
                    Vector2 dp = Input.GetTouch (0).position - Input.GetTouch (1).position;
                    fingerAngle = Mathf.Atan2(dp.y, dp.x);
                }
                float previous = fingerAngle;
                Vector2 dp2 = Input.GetTouch (0).position - Input.GetTouch (1).position;
                fingerAngle = Mathf.Atan2 (dp2.y, dp2.x);
                if(activeGO!=null){

                    Vector3 axis = new Vector3(0,0,-1);
                    activeGO.transform.RotateAround (activeGO.transform.position, axis, 180/Mathf.PI * ( fingerAngle - previous));
                    SetTextBox();
                }
            }else
            {
                fingerAngle = 0;
                mousePos = Vector2.zero;
            }
        }
    }

    public void SwitchPosRot(bool b){
        PosOrRot = b;
        SwitchButtonImage();
    }

    void SwitchButtonImage(){
        if(PosOrRot){
            PosButton.color = Config.OnColor;
            RotButton.color = Config.OffColor;

        }else{
            PosButton.color = Config.OffColor;
            RotButton.color = Config.OnColor;
        }
    }

    void SwitchTargetButtonImage(){
        headB.color = Config.OffColor;
        leftHandB.color = Config.OffColor;
        rightHandB.color = Config.OffColor;
        leftFootB.color = Config.OffColor;
        rightFootB.color = Config.OffColor;
        baseB.color = Config.OffColor;
        bodyB.color = Config.OffColor;

        if(activeGO==HeadTarget){
            headB.color = Config.OnColor;
        }else if(activeGO==LeftHandTarget){
            leftHandB.color = Config.OnColor;
        }else if(activeGO==RightHandTarget){
            rightHandB.color = Config.OnColor;
        }else if(activeGO==LeftFootTarget){
            leftFootB.color = Config.OnColor;
        }else if(activeGO==RightFootTarget){
            rightFootB.color = Config.OnColor;
        }else if(activeGO==BodyTarget){
            bodyB.color = Config.OnColor;
        }else{
            baseB.color = Config.OnColor;
        }
    }
}
