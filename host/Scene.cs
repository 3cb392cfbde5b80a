/*
 * Builds the scene and hands each script its object references directly through public fields. The
 * order is: the cameras and the webcam quad; the prefabs, including the NiconiRittai model read
 * from a VRM file in StreamingAssets; the model world with its six targets; the canvas with the
 * menu, the edit panels and the model list; and the controllers that tie them together. Make, UI,
 * Prefab, Target and Gizmo are small builders that the single public Build uses. Program's Find
 * looks objects up by the names given here, so renaming an object changes what commands must say.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using VRM;

/// <summary>
/// Builds what the Unity scene holds, wired as the scripts expect: the model world with its
/// targets and gizmos, the cameras, the menu and its panels, the backgrounds and the prefabs.
/// </summary>
public static class Scene
{
    static GameObject Make(string name, GameObject parent, params Type[] types)
    {
        var go = new GameObject(name, types);
        // SetParent with worldPositionStays false means the local position and rotation set
        // afterwards are relative to the parent; a null parent leaves the object at the root.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    static GameObject UI(string name, GameObject parent, float x, float y, params Type[] types)
    {
        var go = Make(name, parent, Append(types, typeof(RectTransform)));
        go.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        // Layer 5 is Unity's built-in UI layer.
        go.layer = 5;
        return go;
    }

    /// <summary>
    /// Returns a new, longer array; the caller's params array is left as it was.
    /// </summary>
    static Type[] Append(Type[] types, Type type)
    {
        var all = new Type[types.Length + 1];
        types.CopyTo(all, 0);
        all[types.Length] = type;
        return all;
    }

    static GameObject Prefab(string name, params Type[] types)
    {
        var go = new GameObject(name, types);
        // Not parented; it stays at the root of the scene.
        Engine.MakePrefab(go);
        return go;
    }

    static GameObject Target(GameObject world, string name, Vector3 position, Vector3 euler)
    {
        var target = Make(name, world);
        target.transform.localPosition = position;
        target.transform.localRotation = Quaternion.Euler(euler);
        return target;
    }

    /// <summary>A Coordinate on the object, with its gizmo: X, Y and Z handles whose up is their axis.</summary>
    static GameObject Gizmo(GameObject target)
    {
        var gizmo = Make("Gizmo", target);
        var coordinate = target.AddComponent<Coordinate>();
        coordinate.X = Make("X", gizmo, typeof(Axis));
        // Each handle's local up is turned onto its axis. -90 degrees about Z takes up (0, 1, 0)
        // to +X, 90 degrees about X takes it to +Z, and Y keeps the identity rotation.
        coordinate.X.transform.localRotation = Quaternion.Euler(0, 0, -90);
        coordinate.Y = Make("Y", gizmo, typeof(Axis));
        coordinate.Z = Make("Z", gizmo, typeof(Axis));
        coordinate.Z.transform.localRotation = Quaternion.Euler(90, 0, 0);
        return gizmo;
    }

    public static void Build()
    {
        var mainCamera = Make("Main Camera", null, typeof(Camera));
        mainCamera.tag = "MainCamera";
        // Placed 2.5 in front of the origin and turned 180 degrees about Y, so it looks along -Z
        // toward the model world.
        mainCamera.transform.position = new Vector3(0, 0.8f, 2.5f);
        mainCamera.transform.rotation = Quaternion.Euler(0, 180, 0);
        var webCamCamera = Make("WebCamCamera", null, typeof(Camera));
        // Far from the model at z = -100. The camera faces +Z, so the quad 10 units ahead sits at
        // z = -90 in front of it.
        webCamCamera.transform.position = new Vector3(0, 0, -100);
        webCamCamera.GetComponent<Camera>().orthographic = true;
        var quad = Make("WebCam", webCamCamera, typeof(Renderer));
        quad.transform.localPosition = new Vector3(0, 0, 10);
        quad.GetComponent<Renderer>().sharedMaterials = new[] { new Material(Shader.Find("Unlit/Texture")) { name = "WebCamMaterial" } };

        var eyeTarget = Prefab("EyeTarget");
        eyeTarget.tag = "EyeTarget";
        // An icon prefab: image, button and VRMData, with a Text child 150 below; the same layout
        // is repeated by hand for VRMIcon0 below.
        var icon = Prefab("VRMIcon", typeof(RectTransform), typeof(Image), typeof(Button), typeof(VRMData));
        icon.GetComponent<VRMData>().eyeTargetPrefab = eyeTarget;
        UI("Text", icon, 0, -150, typeof(Text));
        var se = Prefab("SE", typeof(AudioSource), typeof(TempAudio));
        var sample = new VRMImporterContext();
        // File.ReadAllBytes throws if the file is missing, and Build stops there before the world
        // or the UI is made.
        sample.ParseVrm(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "AliciaSolid_MToon.vrm")));
        // Built synchronously, then renamed and made a prefab so the list can hand it out as its
        // built-in model.
        var niconiRittai = VRMImporter.LoadFromBytes(sample);
        niconiRittai.name = "NiconiRittai";
        Engine.MakePrefab(niconiRittai);

        // The world sits at y 0.673 and VRMRoot at local -0.673, so VRMRoot lands on world y 0.
        // The target offsets are local to the world, so HeadTarget ends up at world y 1.373.
        var world = Make("ModelWorld", null, typeof(DotweenEdit));
        world.transform.position = new Vector3(0, 0.673f, 0);
        Make("VRMRoot", world).transform.localPosition = new Vector3(0, -0.673f, 0);
        var head = Target(world, "HeadTarget", new Vector3(0, 0.7f, 0), new Vector3(0, 0, 0));
        // The hands are tilted ±60 degrees about Z and the feet ±20 degrees about Y, mirrored left
        // against right.
        var leftHand = Target(world, "LeftHandTarget", new Vector3(-0.3f, 0.1f, 0), new Vector3(0, 0, 60));
        var rightHand = Target(world, "RightHandTarget", new Vector3(0.3f, 0.1f, 0), new Vector3(0, 0, -60));
        var leftFoot = Target(world, "LeftFootTarget", new Vector3(-0.05f, -0.7f, 0), new Vector3(0, -20, 0));
        var rightFoot = Target(world, "RightFootTarget", new Vector3(0.05f, -0.7f, 0), new Vector3(0, 20, 0));
        var body = Target(world, "BodyTarget", new Vector3(0, 0.2f, 0), new Vector3(0, 0, 0));
        Make("ARGround", null, typeof(RealOrientation));
        var ar = Make("AR", null);
        // AR starts inactive; Config.AR receives it below.
        ar.SetActive(false);

        var canvas = UI("Canvas", null, 540, 960, typeof(Canvas));
        var menu = UI("MenuItems", canvas, 0, 860);
        string[] itemNames = { "ModelButton", "EmoteButton", "EyeButton", "FingerButton", "PoseButton", "BGButton", "ARButton", "CaptureButton", "HideButton" };
        var items = new GameObject[itemNames.Length];
        // Nine buttons spaced 120 apart: x runs from 0 * 120 - 480 = -480 to 8 * 120 - 480 = 480.
        for (int i = 0; i < items.Length; i++) items[i] = UI(itemNames[i], menu, i * 120 - 480, 0, typeof(Image), typeof(Button));

        // Every panel under EditPannel sits at (0, 0), so they overlap.
        var edit = UI("EditPannel", canvas, 0, 300);
        var emote = UI("EmotePannel", edit, 0, 0, typeof(EmoteController));
        var emoteCircle = UI("EmoteCircle", emote, 0, 0, typeof(Image));
        // The 400 by 400 circle is the backCircle area the controller reads; the point image is a
        // sibling of the circle, not its child.
        emoteCircle.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 400);
        emote.GetComponent<EmoteController>().backCircle = emoteCircle.GetComponent<RectTransform>();
        emote.GetComponent<EmoteController>().point = UI("EmotePoint", emote, 0, 0, typeof(Image));
        var eye = UI("EyePannel", edit, 0, 0, typeof(EyeController));
        var eyeCircle = UI("EyeCircle", eye, 0, 0, typeof(Image));
        eyeCircle.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 400);
        eye.GetComponent<EyeController>().backCircle = eyeCircle.GetComponent<RectTransform>();
        eye.GetComponent<EyeController>().point = UI("EyePoint", eye, 0, 0, typeof(Image));
        eye.GetComponent<EyeController>().mainCamera = mainCamera;
        var finger = UI("FingerPannel", edit, 0, 0, typeof(EditFinger));

        var pose = UI("PosePannel", edit, 0, 0, typeof(VRMTransformController));
        var transformController = pose.GetComponent<VRMTransformController>();
        // The six fields are 150 apart: PX at 0 * 150 - 375 = -375, RZ at 5 * 150 - 375 = 375.
        InputField Field(string name, int i) => UI(name, pose, i * 150 - 375, 200, typeof(InputField)).GetComponent<InputField>();
        transformController.PX = Field("PX", 0);
        transformController.PY = Field("PY", 1);
        transformController.PZ = Field("PZ", 2);
        transformController.RX = Field("RX", 3);
        transformController.RY = Field("RY", 4);
        transformController.RZ = Field("RZ", 5);
        // Buttons are 120 apart, from PosButton at -540 to BodyButton at 8 * 120 - 540 = 420.
        Image Button(string name, int i) => UI(name, pose, i * 120 - 540, 0, typeof(Image), typeof(Button)).GetComponent<Image>();
        transformController.PosButton = Button("PosButton", 0);
        transformController.RotButton = Button("RotButton", 1);
        transformController.headB = Button("HeadButton", 2);
        transformController.leftHandB = Button("LeftHandButton", 3);
        transformController.rightHandB = Button("RightHandButton", 4);
        transformController.leftFootB = Button("LeftFootButton", 5);
        transformController.rightFootB = Button("RightFootButton", 6);
        transformController.baseB = Button("BaseButton", 7);
        transformController.bodyB = Button("BodyButton", 8);
        // Ten buttons, Preset0 to Preset9, from x -450 to 450; no controller field refers to them.
        for (int i = 0; i < 10; i++) UI("Preset" + i, pose, i * 100 - 450, -200, typeof(Image), typeof(Button));
        transformController.HeadTarget = head;
        transformController.LeftHandTarget = leftHand;
        transformController.RightHandTarget = rightHand;
        transformController.LeftFootTarget = leftFoot;
        transformController.RightFootTarget = rightFoot;
        transformController.BodyTarget = body;
        // Targets are placed relative to the model world, so refTransform points at it.
        transformController.refTransform = world.transform;
        // The AudioSource of the SE prefab object itself, not of an instance of it.
        transformController.se = se.GetComponent<AudioSource>();

        var backgrounds = Make("Backgrounds", null, typeof(ChangeBackGround));
        var bgList = new GameObject[7];
        // Seven backgrounds, BG0 to BG6, each with a Renderer; the matching BGButton0 to BGButton6
        // below run from x -360 to 360.
        for (int i = 0; i < bgList.Length; i++) bgList[i] = Make("BG" + i, backgrounds, typeof(Renderer));
        backgrounds.GetComponent<ChangeBackGround>().GBList = bgList;
        var bg = UI("BGPannel", edit, 0, 0);
        for (int i = 0; i < bgList.Length; i++) UI("BGButton" + i, bg, i * 120 - 360, 0, typeof(Image), typeof(Button));
        var other = UI("OtherPannel", edit, 0, 0, typeof(OtherSetting));
        // An empty array, so OtherSetting is given no menu objects.
        other.GetComponent<OtherSetting>().menu = new GameObject[0];

        var thumbnail = UI("ThumbnailPannel", canvas, 0, -700);
        var list = UI("ModelList", thumbnail, 0, 0, typeof(VRMLoad));
        var load = list.GetComponent<VRMLoad>();
        // The list's own object is its parentPannel.
        load.parentPannel = list;
        load.iconParentObj = UI("IconRow", list, 0, 0);
        // A hand-built copy of the icon prefab already placed in the row, labelled NiconiRittai,
        // beside any icons the list makes from VRMIconPrefab.
        var icon0 = UI("VRMIcon0", load.iconParentObj, -200, 0, typeof(Image), typeof(Button), typeof(VRMData));
        icon0.GetComponent<VRMData>().eyeTargetPrefab = eyeTarget;
        UI("Text", icon0, 0, -150, typeof(Text)).GetComponent<Text>().text = "NiconiRittai";
        load.VRMIconPrefab = icon;
        load.NiconiRittai = niconiRittai;
        load.activePosition = new Vector2(0, 0);
        // Hidden is 300 below active.
        load.hiddenPosition = new Vector2(0, -300);
        load.Open = UI("OpenButton", thumbnail, 440, 200, typeof(Image), typeof(Button)).GetComponent<Button>();
        // Open and Close share the spot (440, 200); Open starts inactive, so only Close shows at
        // first.
        load.Open.gameObject.SetActive(false);
        load.Close = UI("CloseButton", thumbnail, 440, 200, typeof(Image), typeof(Button)).GetComponent<Button>();

        var anten = UI("Anten", canvas, 0, 0, typeof(Image));
        // Starts inactive; CaptureScreenShot gets it as anten below.
        anten.SetActive(false);
        var mainMenu = Make("MainMenu", null, typeof(MainMenuController));
        var menuController = mainMenu.GetComponent<MainMenuController>();
        // Six panels, in this order, against the nine menu items.
        menuController.pannel = new[] { emote, eye, finger, pose, bg, other };
        menuController.items = items;
        menuController.EditPannel = edit.GetComponent<RectTransform>();
        menuController.ThumbnailPannel = thumbnail.GetComponent<RectTransform>();

        var capture = Make("Capture", null, typeof(CaptureScreenShot), typeof(AudioSource));
        var captureScreenShot = capture.GetComponent<CaptureScreenShot>();
        captureScreenShot.camera = mainCamera.GetComponent<Camera>();
        captureScreenShot.canvas = canvas.GetComponent<Canvas>();
        captureScreenShot.anten = anten;
        // Capture uses its own AudioSource, separate from the SE prefab's.
        captureScreenShot.se = capture.GetComponent<AudioSource>();
        // WebCam goes on the quad and is given the webcam camera, not the main camera.
        quad.AddComponent<WebCam>().maincamera = webCamCamera.GetComponent<Camera>();

        var config = Make("Config", null, typeof(Config)).GetComponent<Config>();
        config.AR = ar;
        config.Pose = pose;
        config.HeadTarget = head;
        config.LeftHandTarget = leftHand;
        config.RightHandTarget = rightHand;
        config.LeftFootTarget = leftFoot;
        config.RightFootTarget = rightFoot;
        config.BodyTarget = body;

        // Seven coordinates, in order: the six targets, then ModelWorld itself, which also gets a
        // Coordinate and a gizmo.
        var gizmos = new[] { Gizmo(head), Gizmo(leftHand), Gizmo(rightHand), Gizmo(leftFoot), Gizmo(rightFoot), Gizmo(body), Gizmo(world) };
        Make("CoordinatesManager", null, typeof(CoordinatesManager)).GetComponent<CoordinatesManager>().coordinates = gizmos;
        Make("FPS", null, typeof(FPS));
        Make("Message", null, typeof(Message));
    }
}
