/*
 * Tests the pose panel, which selects a target and moves or turns it by typed values, step
 * buttons, drags, gizmo handles and presets. Results are read from `show` output with Get and
 * compared within a tolerance by Near; restart tests run the host twice on one phone folder to
 * check what was stored.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class PoseTests
{
    /// <summary>
    /// Prefix that runs two frames and then opens the pose panel.
    /// </summary>
    const string Open = "frames 2\ncall MainMenu WindowActivate PosePannel\n";
    /// <summary>
    /// Color text of a highlighted button; a show containing it marks the selected target's button.
    /// </summary>
    const string On = "color=RGBA(0.396, 0.945, 1, 1)";

    /// <summary>A vector of a show's line: "position" or "rotation", world or "local".</summary>
    static float[] Get(string shown, string line, bool local = false)
    {
        // Takes the first line starting with the wanted word; for the local vector it reads from "
        // local " on that same line, since a search over the whole show would take the first local
        // value of any line.
        var text = shown.Split('\n').First(l => l.TrimStart().StartsWith(line + " "));
        return Host.Numbers(local ? text.Substring(text.IndexOf(" local ")) : text, local ? "local" : line);
    }

    /// <summary>Equal within 0.002 (angles: modulo 360).</summary>
    static void Near(float[] expected, float[] actual, bool angles = false)
    {
        Assert.Equal(expected.Length, actual.Length);
        for (int i = 0; i < expected.Length; i++)
        {
            var d = actual[i] - expected[i];
            // C# % keeps the sign, so adding 540 before the second % folds any difference into
            // -180..180: expected 355 and actual -5 give d = -360, then 0 + 540 = 540, 540 % 360 =
            // 180, minus 180 = 0.
            if (angles) d = ((d % 360) + 540) % 360 - 180;
            Assert.True(Math.Abs(d) < 0.002f, $"expected ({string.Join(", ", expected)}), got ({string.Join(", ", actual)})");
        }
    }

    [Fact]
    public void SelectingATarget_FillsTheFieldsAndTypedOrSteppedValuesMoveIt()
    {
        var printed = Host.Run(Host.NewPhone(), Open + "show BaseButton\ncall PosePannel SetTargetTransform HeadTarget\n"
            + "show HeadButton\nshow BaseButton\nshow PY\ntype PX 0.5\ntype RZ 30\ncall PosePannel UpdateTransform\n"
            + "call PosePannel AddNum PX\ncall PosePannel SubNum PY\ncall PosePannel AddNum2 RZ\ncall PosePannel SubNum2 RY\nshow HeadTarget");
        var baseButton = Host.Shows(printed, "BaseButton");
        // BaseButton is highlighted until HeadTarget is chosen, then HeadButton is, and PY shows
        // the head's local y as 0.70.
        Assert.Contains(On, baseButton[0]);
        Assert.DoesNotContain(On, baseButton[1]);
        Assert.Contains(On, Host.Shown(printed, "HeadButton"));
        Assert.Contains("text=0.70", Host.Shown(printed, "PY"));
        var head = Host.Shown(printed, "HeadTarget");
        // Typed 0.5 and 30, then the step buttons: AddNum adds 0.1 to PX (0.6), SubNum takes 0.1
        // from PY (0.7 to 0.6), AddNum2 adds 5 to RZ (35) and SubNum2 takes 5 from RY (0 to -5,
        // which Near accepts as 355).
        Near(new[] { 0.6f, 0.6f, 0 }, Get(head, "position", true));
        Near(new[] { 0, 355f, 35 }, Get(head, "rotation", true), true);
    }

    [Fact]
    public void Drag_MovesOrRotatesTheSelectedTarget()
    {
        var printed = Host.Run(Host.NewPhone(), Open + "call PosePannel SetTargetTransform HeadTarget\n"
            + "down 540 960\nmove 590 985\nmove 640 1010\nup\nshow HeadTarget\nshow PX\n"
            + "down 500 960 580 960\nmove 450 960 630 960\nup\nshow HeadTarget\n"
            + "call PosePannel SwitchPosRot False\ndown 540 960\nmove 640 960\nup\nshow HeadTarget\n"
            + "down 500 960 580 960\nmove 540 1000 540 920\nup\nshow HeadTarget");
        // A one-finger drag ends at world (-0.1, 1.423, 0) and PX follows; spreading two fingers
        // from 80 px apart to 180 adds 0.1 to z; after SwitchPosRot False the gestures turn it
        // instead, a 100 px drag to y 352 and a two-finger quarter turn to (8, 0, 90), position
        // untouched.
        var head = Host.Shows(printed, "HeadTarget");
        Near(new[] { -0.1f, 1.423f, 0 }, Get(head[0], "position"));
        Assert.Contains("text=-0.10", Host.Shown(printed, "PX"));
        Near(new[] { -0.1f, 1.423f, 0.1f }, Get(head[1], "position"));
        Near(new[] { 0, 352f, 0 }, Get(head[2], "rotation"), true);
        Near(new[] { 8f, 0, 90 }, Get(head[3], "rotation"), true);
        Near(new[] { -0.1f, 1.423f, 0.1f }, Get(head[3], "position"));
    }

    [Fact]
    public void Targets_ComeBackInLocalSpaceAfterARestart()
    {
        var phone = Host.NewPhone();
        // The first run turns ModelWorld by 90 about y and sets the hand's local values, runs 70
        // frames and quits; the second run on the same folder must show the same local values, not
        // ones changed by the model's turn.
        Host.Run(phone, Open + "call PosePannel SetTargetTransform ModelWorld\ntype RY 90\ncall PosePannel UpdateTransform\n"
            + "call PosePannel SetTargetTransform RightHandTarget\ntype PX 0.2\ntype RZ 90\ncall PosePannel UpdateTransform\nframes 70");
        var hand = Host.Shown(Host.Run(phone, "show RightHandTarget"), "RightHandTarget");
        Near(new[] { 0.2f, 0.1f, 0 }, Get(hand, "position", true));
        Near(new[] { 0, 0, 90f }, Get(hand, "rotation", true), true);
    }

    [Fact]
    public void EmptyField_IsLoggedAndLaterCommandsStillWork()
    {
        using var host = new Host(Host.NewPhone());
        var printed = host.Quit(Open + "call PosePannel SetTargetTransform HeadTarget\ntype PX\ncall PosePannel UpdateTransform\n"
            + "call PosePannel AddNum PX\ntype PX 0.25\ncall PosePannel UpdateTransform\nshow HeadTarget");
        // The empty PX makes both UpdateTransform and AddNum log a FormatException, two in all,
        // and the host keeps going: the next typed value still applies, while y keeps 0.7.
        Assert.Equal(2, Regex.Matches(host.Log, "System.FormatException:").Count);
        Near(new[] { 0.25f, 0.7f, 0 }, Get(Host.Shown(printed, "HeadTarget"), "position", true));
    }

    [Fact]
    public void PresetTap_PutsTheTargetsInItsPose()
    {
        var printed = Host.Run(Host.NewPhone(), Open + "call PosePannel SetTargetTransform RightHandTarget\n"
            + "call PosePannel TimerStart 1\ncall PosePannel SetPreset 1\nshow RightHandTarget\nshow LeftFootTarget\nshow RX\nshow SE(Clone)");
        var hand = Host.Shown(printed, "RightHandTarget");
        // A TimerStart followed at once by SetPreset counts as a tap: it loads preset 1 into the
        // targets, fills RX with two decimals and plays no sound.
        Near(new[] { 0.166f, 0.693f, 0.109f }, Get(hand, "position", true));
        Near(new[] { 57.591f, -92.115f, 88.936f }, Get(hand, "rotation", true), true);
        Near(new[] { -0.28f, -0.7f, -0.084f }, Get(Host.Shown(printed, "LeftFootTarget"), "position", true));
        Assert.Contains("text=57.59", Host.Shown(printed, "RX"));
        Assert.Contains("error: no object SE(Clone)", printed);
    }

    [Fact]
    public void PresetLongPress_SavesWithASoundAndTheRotationComesBackAfterARestart()
    {
        var phone = Host.NewPhone();
        // Holding for 100 frames before SetPreset saves instead, with a sound; the second run taps
        // preset 0 first, so the later tap on preset 1 has to bring back the saved rotation from
        // storage.
        var printed = Host.Run(phone, Open + "call PosePannel SetTargetTransform RightHandTarget\ntype RZ 90\n"
            + "call PosePannel UpdateTransform\ncall PosePannel TimerStart 1\nframes 100\ncall PosePannel SetPreset 1\nshow SE(Clone)");
        Assert.Contains("/SE(Clone) active=True", printed);
        printed = Host.Run(phone, Open + "call PosePannel TimerStart 0\ncall PosePannel SetPreset 0\n"
            + "call PosePannel TimerStart 1\ncall PosePannel SetPreset 1\nshow RightHandTarget");
        var hand = Host.Shown(printed, "RightHandTarget");
        Near(new[] { 0.3f, 0.1f, 0 }, Get(hand, "position", true));
        Near(new[] { 0, 0, 90f }, Get(hand, "rotation", true), true);
    }

    [Fact]
    public void SavedPreset_ComesBackWhereItWasSavedWithAnAvatarLoaded()
    {
        // With an avatar loaded the head starts at local y 0.676; a saved and reloaded preset
        // brings back the typed 0.5, with preset 0 tapped in between.
        var printed = Host.Run(Host.NewPhone(), "frames 2\ncall VRMIcon(Clone) LoadVRM\nframes 30\nshow HeadTarget\n"
            + "call MainMenu WindowActivate PosePannel\ncall PosePannel SetTargetTransform HeadTarget\ntype PY 0.5\ncall PosePannel UpdateTransform\n"
            + "call PosePannel TimerStart 2\nframes 100\ncall PosePannel SetPreset 2\ncall PosePannel TimerStart 0\ncall PosePannel SetPreset 0\n"
            + "call PosePannel TimerStart 2\ncall PosePannel SetPreset 2\nshow HeadTarget");
        var head = Host.Shows(printed, "HeadTarget");
        Near(new[] { 0, 0.676f, 0 }, Get(head[0], "position", true));
        Near(new[] { 0, 0.5f, 0 }, Get(head[1], "position", true));
    }

    [Fact]
    public void Gizmos_ShowTheSelectedTargetAndTheBaseOnlyInPoseEditing()
    {
        var printed = Host.Run(Host.NewPhone(), "frames 2\nshow ModelWorld/Gizmo\ncall MainMenu WindowActivate PosePannel\n"
            + "show ModelWorld/Gizmo\nshow HeadTarget/Gizmo\ncall PosePannel SetTargetTransform HeadTarget\nshow HeadTarget/Gizmo\n"
            + "call PosePannel SetTargetTransform LeftHandTarget\nshow HeadTarget/Gizmo\nshow LeftHandTarget/Gizmo\n"
            + "call MainMenu WindowActivate PosePannel\nframes 40\nshow LeftHandTarget/Gizmo\nshow ModelWorld/Gizmo");
        // Active flag of the i-th show of a gizmo: ModelWorld's shows only while the panel is open
        // and a target's only while selected; reopening the panel closes it and hides both after
        // 40 frames.
        string Active(string name, int i) => Host.Shows(printed, name)[i].Split(' ')[1];
        Assert.Equal("active=False", Active("ModelWorld/Gizmo", 0));
        Assert.Equal("active=True", Active("ModelWorld/Gizmo", 1));
        Assert.Equal("active=False", Active("HeadTarget/Gizmo", 0));
        Assert.Equal("active=True", Active("HeadTarget/Gizmo", 1));
        Assert.Equal("active=False", Active("HeadTarget/Gizmo", 2));
        Assert.Equal("active=True", Active("LeftHandTarget/Gizmo", 0));
        Assert.Equal("active=False", Active("LeftHandTarget/Gizmo", 1));
        Assert.Equal("active=False", Active("ModelWorld/Gizmo", 2));
    }

    [Fact]
    public void GizmoHandleDrag_MovesTheTargetAlongItsAxisFromThePress_ByFingerOrMouse()
    {
        // Runs once by finger and once by mouse; pressed on the Y handle, the drag that moved the
        // target to x -0.1 in the free drag test leaves x at 0 here.
        foreach (var by in new[] { "", " mouse" })
        {
            var printed = Host.Run(Host.NewPhone(), Open + "call PosePannel SetTargetTransform HeadTarget\n"
                + $"down 540 960 on HeadTarget/Gizmo/Y{by}\nmove 590 985\nmove 640 1010\nup\nshow HeadTarget");
            Near(new[] { 0, 1.423f, 0 }, Get(Host.Shown(printed, "HeadTarget"), "position"));
        }
    }
}
