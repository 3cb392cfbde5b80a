/*
 * Every test builds a fresh phone folder with Host.NewPhone, runs command scripts against it, and
 * checks the text printed by "show" and "screen" commands, the files on disk, or the host's log. A
 * test either runs one script with Host.Run or keeps a Host open, sends scripts step by step with
 * Type, and ends with Quit. The helpers Children, LocalRotation and Near pull single lines and
 * numbers out of that printed text. Load is the shared opening script for tests that need an
 * avatar, and Avatar is the path under which the loaded model is shown.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class AvatarTests
{
    /// <summary>
    /// The sample model next to the test binaries: the first-start test compares the copied file
    /// byte for byte with it, and other tests copy it into model folders.
    /// </summary>
    static readonly string Sample = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "AliciaSolid_MToon.vrm");
    /// <summary>
    /// One frame to start up, a LoadVRM call on the first VRMIcon(Clone), then three more frames;
    /// avatar tests begin with it and add their own commands after it.
    /// </summary>
    const string Load = "frames 1\ncall VRMIcon(Clone) LoadVRM\nframes 3\n";
    const string Avatar = "VRMRoot/VRM(Clone)";

    /// <summary>
    /// The model folder inside a phone directory; tests put files there, or a plain file in its
    /// place, before or during a run.
    /// </summary>
    static string Folder(string phone) => Path.Combine(phone, "storage", "VPocket");

    /// <summary>
    /// First throws when the shown block has no line starting "  children:", which fails the test
    /// instead of comparing an empty string.
    /// </summary>
    static string Children(string printed, string name) => Host.Shown(printed, name).Split('\n').First(l => l.StartsWith("  children:"));

    /// <summary>
    /// Reads the numbers labelled "local" from the first line of the block that starts with "
    /// rotation", so a missing line also throws and fails the test.
    /// </summary>
    static float[] LocalRotation(string printed, string name) => Host.Numbers(Host.Shown(printed, name).Split('\n').First(l => l.StartsWith("  rotation")), "local");

    /// <summary>Equal within 0.01, angles taken modulo 360.</summary>
    static void Near(float[] actual, params float[] expected)
    {
        // Lengths are compared first, so the loop never indexes past the end of actual.
        Assert.Equal(expected.Length, actual.Length);
        // IEEERemainder maps the difference into -180..180, so an expected 0 and an actual 359.995
        // differ by -0.005 and pass, and so do 280 and -80, which differ by exactly 360.
        for (int i = 0; i < expected.Length; i++) Assert.True(Math.Abs(Math.IEEERemainder(actual[i] - expected[i], 360)) < 0.01, $"[{string.Join(", ", actual)}] is not [{string.Join(", ", expected)}]");
    }

    [Fact]
    public void FirstStart_CopiesAndListsSample_NextStartDoesNotCopyAgain()
    {
        var phone = Host.NewPhone();
        var printed = Host.Run(phone, "frames 1\nshow VRMIcon(Clone)\nshow VRMIcon(Clone)/Text");
        // On the first start the icon has a 64 by 64 sprite, and its Text child reads Blank
        // Avatar.
        Assert.Contains("sprite=sprite 64x64", Host.Shown(printed, "VRMIcon(Clone)"));
        Assert.Contains("text=Blank Avatar", Host.Shown(printed, "Text"));
        var copy = Path.Combine(Folder(phone), "AliciaSolid_MToon.vrm");
        Assert.Equal(File.ReadAllBytes(Sample), File.ReadAllBytes(copy));
        // The copy is deleted and the same phone folder is started again; an IconRow holding only
        // VRMIcon0 shows that the sample was not copied back.
        File.Delete(copy);
        printed = Host.Run(phone, "frames 1\nshow IconRow");
        Assert.False(File.Exists(copy));
        Assert.Equal("  children: VRMIcon0", Children(printed, "IconRow"));
    }

    [Fact]
    public void SearchVRM_ListsFilesInSubfolders_AndPicksUpAddedOnes()
    {
        var phone = Host.NewPhone();
        using var host = new Host(phone);
        host.Type("frames 1");
        // These files are added after the first frame, so the icons listed next come from the
        // explicit SearchVRM call.
        Directory.CreateDirectory(Path.Combine(Folder(phone), "sub"));
        File.Copy(Sample, Path.Combine(Folder(phone), "sub", "added.vrm"));
        File.WriteAllText(Path.Combine(Folder(phone), "notes.txt"), "not a model");
        var printed = host.Type("call ModelList SearchVRM\nshow IconRow\ncall ModelList LoadVRM");
        // VRMIcon0 and two clones: the file in the subfolder is listed, while notes.txt, which
        // lacks the .vrm ending, gets no icon.
        Assert.Equal("  children: VRMIcon0, VRMIcon(Clone), VRMIcon(Clone)", Children(printed, "IconRow"));
        // The log is read only after Quit, so anything logged during shutdown is also checked for
        // exceptions.
        host.Quit();
        Assert.DoesNotContain("Exception", host.Log);
    }

    [Fact]
    public void BrokenFileInTheFolder_GetsNoIcon_TheOthersAreListedAndCounted()
    {
        var phone = Host.NewPhone();
        Directory.CreateDirectory(Folder(phone));
        File.WriteAllText(Path.Combine(Folder(phone), "broken.vrm"), "garbage");
        var printed = Host.Run(phone, "frames 1\nscreen\nshow IconRow\nshow Config");
        // The garbage file shows the error text on screen, yet startup still finishes.
        Assert.Contains("ERROR:Perse Failed", printed);
        Assert.Equal("  children: VRMIcon0, VRMIcon(Clone)", Children(printed, "IconRow"));
        // VRM_N=1 in Config: the broken file is counted no more than it is listed.
        Assert.Contains("VRM_N=1,", Host.Shown(printed, "Config"));
    }

    [Fact]
    public void OnWindows_TheModelFolderIsUnderTheAppsDataPath()
    {
        var phone = Host.NewPhone();
        Directory.CreateDirectory(Path.Combine(phone, "app", "VRM"));
        File.Copy(Sample, Path.Combine(phone, "app", "VRM", "mine.vrm"));
        // The third argument sets the platform to WindowsPlayer, and the model placed under
        // app/VRM gets one icon beyond VRMIcon0.
        var printed = Host.Run(phone, "frames 1\nshow IconRow", "WindowsPlayer");
        Assert.Equal("  children: VRMIcon0, VRMIcon(Clone)", Children(printed, "IconRow"));
    }

    [Fact]
    public void UnreadableFolder_ShowsError_AndCopyIsRetriedNextStart()
    {
        var phone = Host.NewPhone();
        Directory.CreateDirectory(Path.Combine(phone, "storage"));
        // A plain file stands where the model folder should be, so it cannot be created and the
        // start shows an error.
        File.WriteAllText(Folder(phone), "a file, not a folder");
        var printed = Host.Run(phone, "frames 1\nscreen\nshow IconRow");
        Assert.Contains("ERROR:cannot get VRM path", printed);
        Assert.Equal("  children: VRMIcon0", Children(printed, "IconRow"));
        File.Delete(Folder(phone));
        // After the blocking file is removed, the next start lists one clone, so the failed copy
        // was tried again.
        printed = Host.Run(phone, "frames 1\nshow IconRow");
        Assert.Equal("  children: VRMIcon0, VRMIcon(Clone)", Children(printed, "IconRow"));
    }

    [Fact]
    public void IconRow_DragsWithinLimits_OnlyWithMoreThanTwoIconsAndPannelOpen()
    {
        // A fresh phone has too few icons, so a 540-pixel drag leaves the row at (0, 0).
        var one = Host.Run(Host.NewPhone(), "frames 1\ndown 540 400\nmove 0 400\nshow IconRow");
        Near(Host.Numbers(Host.Shown(one, "IconRow"), "anchoredPosition"), 0, 0);

        var phone = Host.NewPhone();
        Directory.CreateDirectory(Folder(phone));
        File.Copy(Sample, Path.Combine(Folder(phone), "b.vrm"));
        File.Copy(Sample, Path.Combine(Folder(phone), "c.vrm"));
        using var host = new Host(phone);
        float X(string commands) => Host.Numbers(Host.Shown(host.Type(commands + "\nshow IconRow"), "IconRow"), "anchoredPosition")[0];
        // With two extra models the row moves: a 40-pixel drag to the left puts x strictly between
        // the limits.
        float x = X("frames 1\ndown 540 400\nmove 500 400");
        Assert.InRange(x, -399f, -1f);
        // The same drag continues 500 more pixels to the left and stops at the lower limit of
        // -400.
        Assert.Equal(-400f, X("move 0 400\nup"), 2);
        // With the mouse flag the drag works as a touch does, here 40 pixels back to the right.
        Assert.InRange(X("down 540 400 mouse\nmove 580 400\nup"), -399f, -1f);
        // A 400-pixel drag to the right stops at the upper limit of 0.
        Assert.Equal(0f, X("down 540 400\nmove 940 400\nup"), 2);
        // With the panel closed the same leftward drag leaves the row at 0.
        Assert.Equal(0f, X("call ModelList ClosePannel\ndown 540 400\nmove 0 400\nup"), 2);
        host.Quit();
    }

    [Fact]
    public void ClosePannel_And_OpenPannel_MovePannelAndSwapButtons()
    {
        var printed = Host.Run(Host.NewPhone(), "frames 1\ncall ModelList ClosePannel\nshow ModelList\nshow OpenButton\nshow CloseButton");
        // Closing moves ModelList down to y -300 and swaps which of the two buttons is active; the
        // second run shows that opening reverses both.
        Near(Host.Numbers(Host.Shown(printed, "ModelList"), "anchoredPosition"), 0, -300);
        Assert.Contains("active=True", Host.Shown(printed, "OpenButton"));
        Assert.Contains("active=False", Host.Shown(printed, "CloseButton"));
        printed = Host.Run(Host.NewPhone(), "frames 1\ncall ModelList ClosePannel\ncall ModelList OpenPannel\nshow ModelList\nshow OpenButton\nshow CloseButton");
        Near(Host.Numbers(Host.Shown(printed, "ModelList"), "anchoredPosition"), 0, 0);
        Assert.Contains("active=False", Host.Shown(printed, "OpenButton"));
        Assert.Contains("active=True", Host.Shown(printed, "CloseButton"));
    }

    [Fact]
    public void TapIcon_LoadsOneRiggedAvatar()
    {
        // A second tap after Load still leaves just one VRM(Clone) under VRMRoot, and the avatar's
        // IK targets point into ModelWorld.
        var printed = Host.Run(Host.NewPhone(), Load + "call VRMIcon(Clone) LoadVRM\nframes 3\n"
            + $"show VRMRoot\nshow {Avatar}\nshow {Avatar}/Root/Body\nshow J_Bip_C_Head/EyeTarget(Clone)\nshow EyeTarget(Clone)/EyeTarget(Clone)");
        Assert.Equal("  children: VRM(Clone)", Children(printed, "VRMRoot"));
        var avatar = Host.Shown(printed, "VRM(Clone)");
        foreach (var part in new[] { "headTarget=/ModelWorld/HeadTarget", "pelvisTarget=/ModelWorld/BodyTarget", "leftArm={target=/ModelWorld/LeftHandTarget}",
            "rightArm={target=/ModelWorld/RightHandTarget}", "leftLeg={target=/ModelWorld/LeftFootTarget", "rightLeg={target=/ModelWorld/RightFootTarget",
            "/J_Bip_C_Head/EyeTarget(Clone)/EyeTarget(Clone), enabled", "FingerController:", "VRMBlendShapeProxy:" })
        {
            Assert.Contains(part, avatar);
        }
        // The Body material uses the MToon shader with its bump scale zeroed and no bump map.
        Assert.Contains("(VRM/MToon) _BumpScale=0 _BumpMap=null", Host.Shown(printed, "Body"));
        // The eye target sits one unit in front of the head locally, and its inner target is at
        // world (0, 1.3, 2).
        Near(Host.Numbers(Host.Shown(printed, "J_Bip_C_Head/EyeTarget(Clone)"), "local"), 0, 0, 1);
        Near(Host.Numbers(Host.Shown(printed, "J_Bip_C_Head/EyeTarget(Clone)/EyeTarget(Clone)"), "position"), 0, 1.3f, 2);
    }

    [Fact]
    public void Load_RefitsTargetsByHeadHeight_AndRemembersIt()
    {
        var phone = Host.NewPhone();
        var printed = Host.Run(phone, Load + "show HeadTarget\nshow RightFootTarget");
        // The targets are scaled by 1.3 over the model's head height: 1.3 / 1.346414 ≈ 0.9655, so
        // the head target's expected y is 0.7 × 0.9655 ≈ 0.676 and the foot's is (0.048, -0.676).
        float ratio = 1.3f / 1.346414f;
        Near(Host.Numbers(Host.Shown(printed, "HeadTarget"), "local"), 0, 0.7f * ratio, 0);
        Near(Host.Numbers(Host.Shown(printed, "RightFootTarget"), "local"), 0.05f * ratio, -0.7f * ratio, 0);
        // A second run on the same phone folder expects the head target at the unscaled 0.7.
        printed = Host.Run(phone, Load + "show HeadTarget");
        Near(Host.Numbers(Host.Shown(printed, "HeadTarget"), "local"), 0, 0.7f, 0);
    }

    [Fact]
    public void BrokenFile_ShowsPerseFailed_AndLaterLoadsStillWork()
    {
        var phone = Host.NewPhone();
        using var host = new Host(phone);
        host.Type("frames 1");
        var file = Path.Combine(Folder(phone), "AliciaSolid_MToon.vrm");
        // The listed copy is overwritten with garbage after start, so the icon stays but loading
        // it fails.
        File.WriteAllText(file, "garbage");
        var printed = host.Type("call VRMIcon(Clone) LoadVRM\nframes 3\nscreen\nshow VRMRoot");
        Assert.Contains("ERROR:Perse Failed", printed);
        // "children: " with nothing after it: the failed load leaves VRMRoot empty.
        Assert.Equal("  children: ", Children(printed, "VRMRoot"));
        // Once the good file is restored, the same icon loads an avatar again in the same session.
        File.Copy(Sample, file, true);
        printed = host.Type("call VRMIcon(Clone) LoadVRM\nframes 3\nshow VRMRoot");
        Assert.Equal("  children: VRM(Clone)", Children(printed, "VRMRoot"));
        host.Quit();
    }

    [Fact]
    public void TapWhileLoading_IsIgnored()
    {
        // Two LoadVRM calls before any frame runs still give a single model under VRMRoot.
        var printed = Host.Run(Host.NewPhone(), "frames 1\ncall VRMIcon(Clone) LoadVRM\ncall VRMIcon(Clone) LoadVRM\nframes 5\nshow VRMRoot");
        Assert.Equal("  children: VRM(Clone)", Children(printed, "VRMRoot"));
    }

    [Fact]
    public void BuiltInIcon_ReplacesAvatarWithNiconiRittai_SizedByItsOwnHead()
    {
        // Loads the sample, drags the pose gizmo's Y handle, then loads the built-in model through
        // VRMIcon0.
        var printed = Host.Run(Host.NewPhone(), Load + "call MainMenu WindowActivate PosePannel\nframes 2\ndown 540 960 on ModelWorld/Gizmo/Y\nmove 640 1010\nup\n"
            + "call VRMIcon0 LoadVRM0 NiconiRittai\nframes 3\nshow VRMRoot\nshow VRMRoot/NiconiRittai(Clone)(Clone)\nshow Config");
        Assert.Equal("  children: NiconiRittai(Clone)(Clone)", Children(printed, "VRMRoot"));
        Assert.Contains("FingerController:", Host.Shown(printed, "NiconiRittai(Clone)(Clone)"));
        // Config reports scaleY=1.3 after the built-in model replaces the sample.
        Assert.Contains("scaleY=1.3,", Host.Shown(printed, "Config"));
    }

    [Fact]
    public void EmotePad_DragSetsExpressions_StopsAtCircle_ResetClears()
    {
        using var host = new Host(Host.NewPhone());
        host.Type(Load + "call MainMenu WindowActivate EmotePannel\nframes 40");
        // A drag of 100 pixels right and 60 up from the pad's centre sets Joy to 0.3 and Angry to
        // 0.5.
        var avatar = Host.Shown(host.Type($"down 540 1000\nmove 640 1060\nshow {Avatar}"), "VRM(Clone)");
        Assert.Contains("{preset=Joy, value=0.3}, {preset=Angry, value=0.5}, {preset=Sorrow, value=0}, {preset=Fun, value=0}", avatar);
        // The same drag carried on to (900, 1100) leaves EmotePoint at (100, 60) instead of
        // following the finger.
        Near(Host.Numbers(Host.Shown(host.Type("move 900 1100\nshow EmotePoint\nup"), "EmotePoint"), "anchoredPosition"), 100, 60);
        avatar = Host.Shown(host.Type($"down 540 1000\nmove 340 800\nshow {Avatar}\nup"), "VRM(Clone)");
        // A drag down and to the left zeroes Joy and Angry and sets Sorrow to 0.5 and Fun to 0.7.
        Assert.Contains("{preset=Joy, value=0}, {preset=Angry, value=0}, {preset=Sorrow, value=0.5}, {preset=Fun, value=0.7}", avatar);
        // ResetPointPos zeroes all four expressions and returns the point to (0, 0).
        var printed = host.Type($"call EmotePannel ResetPointPos\nshow {Avatar}\nshow EmotePoint");
        Assert.Contains("{preset=Joy, value=0}, {preset=Angry, value=0}, {preset=Sorrow, value=0}, {preset=Fun, value=0}", printed);
        Near(Host.Numbers(Host.Shown(printed, "EmotePoint"), "anchoredPosition"), 0, 0);
        // A drag with the mouse flag gives the same values as the first touch drag.
        avatar = Host.Shown(host.Type($"down 540 1000 mouse\nmove 640 1060\nshow {Avatar}\nup"), "VRM(Clone)");
        Assert.Contains("{preset=Joy, value=0.3}, {preset=Angry, value=0.5}", avatar);
        host.Quit();
    }

    [Fact]
    public void EditEmote_TogglesOneMouthShapeAtATime_BlinksAndNeutral()
    {
        using var host = new Host(Host.NewPhone());
        host.Type(Load + "call MainMenu WindowActivate EmotePannel\nframes 40");
        Assert.Contains("{preset=A, value=1}", host.Type($"call EmotePannel EditEmote 1\nshow {Avatar}"));
        Assert.Contains("{preset=A, value=0}, {preset=I, value=1}", host.Type($"call EmotePannel EditEmote 2\nshow {Avatar}"));
        var avatar = host.Type($"call EmotePannel EditEmote 3\ncall EmotePannel EditEmote 4\ncall EmotePannel EditEmote 5\ncall EmotePannel EditEmote 11\ncall EmotePannel EditEmote 12\ncall EmotePannel EditEmote 0\nshow {Avatar}");
        // After 3, 4 and 5, only O remains among the mouth shapes, 0 sets Neutral, and 11 and 12
        // turn on the two blinks.
        Assert.Contains("{preset=Neutral, value=1}, {preset=A, value=0}, {preset=I, value=0}, {preset=U, value=0}, {preset=E, value=0}, {preset=O, value=1}", avatar);
        Assert.Contains("{preset=Blink_L, value=1}, {preset=Blink_R, value=1}", avatar);
        // Sending 11 again turns Blink_L back off.
        Assert.Contains("{preset=Blink_L, value=0}", host.Type($"call EmotePannel EditEmote 11\nshow {Avatar}"));
        host.Quit();
    }

    [Fact]
    public void NoAvatar_ExpressionAndFingerControls_LogNoError()
    {
        using var host = new Host(Host.NewPhone());
        // Quit here takes a script: the pad drag, EditEmote, ResetPointPos and SetFinger all run
        // with no avatar loaded.
        host.Quit("frames 1\ncall MainMenu WindowActivate EmotePannel\nframes 40\ndown 540 1000\nmove 640 1100\nup\n"
            + "call EmotePannel EditEmote 1\ncall EmotePannel ResetPointPos\ncall FingerPannel SetFinger 1\nframes 2");
        Assert.Contains("search", host.Log);
        Assert.DoesNotContain("Exception", host.Log);
    }

    [Fact]
    public void EyePad_MovesEyeTarget_LookAtCameraToggles_ResetCentres()
    {
        using var host = new Host(Host.NewPhone());
        host.Type(Load + "call MainMenu WindowActivate EyePannel\nframes 40");
        var printed = host.Type("down 540 1000\nmove 660 1160\nshow J_Bip_C_Head/EyeTarget(Clone)\nup");
        // A drag of 120 pixels right and 160 up moves the eye target locally to (-1.2, 1.6, 1).
        Near(Host.Numbers(Host.Shown(printed, "J_Bip_C_Head/EyeTarget(Clone)"), "local"), -1.2f, 1.6f, 1);
        Assert.Contains("Target=/Main Camera,", host.Type($"call EyePannel LookAtCamera\nshow {Avatar}"));
        // The second LookAtCamera call turns camera-looking off, and ResetEye puts the target back
        // to (0, 0, 1).
        printed = host.Type($"call EyePannel LookAtCamera\ncall EyePannel ResetEye\nshow {Avatar}\nshow J_Bip_C_Head/EyeTarget(Clone)");
        Assert.Contains("/J_Bip_C_Head/EyeTarget(Clone), enabled", printed);
        Near(Host.Numbers(Host.Shown(printed, "J_Bip_C_Head/EyeTarget(Clone)"), "local"), 0, 0, 1);
        printed = host.Type("down 540 1000 mouse\nmove 660 1160\nshow J_Bip_C_Head/EyeTarget(Clone)\nup");
        Near(Host.Numbers(Host.Shown(printed, "J_Bip_C_Head/EyeTarget(Clone)"), "local"), -1.2f, 1.6f, 1);
        host.Quit();
    }

    [Fact]
    public void SetFinger_CurlsVSignsAndOpensEachHand_OtherNumbersDoNothing()
    {
        using var host = new Host(Host.NewPhone());
        host.Type(Load + "call MainMenu WindowActivate FingerPannel\nframes 40");
        // Sends one SetFinger call per space-separated number, then shows Index1 and Ring1 of the
        // right hand and then the left, four blocks in all.
        string Set(string numbers) => host.Type(string.Join("\n", numbers.Split(' ').Select(n => "call FingerPannel SetFinger " + n))
            + string.Concat(from s in new[] { "R", "L" } from f in new[] { "Index1", "Ring1" }
                select $"\nshow {Avatar}/Root/J_Bip_C_Hips/J_Bip_C_Spine/J_Bip_C_Chest/J_Bip_{s}_Shoulder/J_Bip_{s}_UpperArm/J_Bip_{s}_LowerArm/J_Bip_{s}_Hand/J_Bip_{s}_{f}"));
        // 1 curls the right hand, with Index1 bent -80 about z, and 3 opens it again.
        Near(LocalRotation(Set("1"), "J_Bip_R_Index1"), 0, 0, -80);
        Near(LocalRotation(Set("3"), "J_Bip_R_Index1"), 0, 0, 0);
        var printed = Set("2");
        // 2 is the right V sign: Index1 is spread 15 about y with no bend, and Ring1 stays curled.
        Near(LocalRotation(printed, "J_Bip_R_Index1"), 0, 15, 0);
        Near(LocalRotation(printed, "J_Bip_R_Ring1"), 0, 0, -80);
        // The left hand bends the other way: 11 curls Ring1 to +80, and 13 opens it.
        Near(LocalRotation(Set("11"), "J_Bip_L_Ring1"), 0, 0, 80);
        Near(LocalRotation(Set("13"), "J_Bip_L_Ring1"), 0, 0, 0);
        // 12 gives the left V sign, and the values stay the same after 4, 0 and 14, so those
        // numbers change nothing; the right V from 2 is still in place.
        foreach (var numbers in new[] { "12", "4 0 14" })
        {
            printed = Set(numbers);
            Near(LocalRotation(printed, "J_Bip_L_Index1"), 0, -15, 0);
            Near(LocalRotation(printed, "J_Bip_L_Ring1"), 0, 0, 80);
            Near(LocalRotation(printed, "J_Bip_R_Index1"), 0, 15, 0);
            Near(LocalRotation(printed, "J_Bip_R_Ring1"), 0, 0, -80);
        }
        host.Quit();
    }
}
