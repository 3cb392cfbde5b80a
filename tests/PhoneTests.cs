/*
 * Checks the screenshot, web camera, tilt and sound-effect features by running the host on a fresh
 * phone folder and reading its `show` output, its log and the files it leaves behind. Some tests
 * plant a file where a folder is expected, or the reverse, to make one step fail.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class PhoneTests
{
    static string Active(string shown) => shown.Split(' ')[1];

    [Fact]
    public void Screenshot_HidesTheUiSavesAPhotoThenFlashes()
    {
        var phone = Host.NewPhone();
        // One second early, because the time in the photo's name keeps only whole seconds.
        var before = DateTime.Now.AddSeconds(-1);
        using var host = new Host(phone);
        var printed = host.Quit("frames 2\ncall Capture StartCapture\nshow Canvas\nshow Anten\nframes 10\nshow Anten\nshow Anten\nshow Canvas");
        Assert.Contains("[phone] MediaActionSound.play", host.Log);
        // Canvas is disabled just after StartCapture and enabled after ten frames; Anten is active
        // in the first two shows and inactive in the last.
        var canvas = Host.Shows(printed, "Canvas");
        Assert.Contains("Canvas: enabled=False", canvas[0]);
        Assert.Contains("Canvas: enabled=True", canvas[1]);
        Assert.Equal(new[] { "active=True", "active=True", "active=False" }, Host.Shows(printed, "Anten").Select(Active));
        // Exactly one photo lands in storage/DCIM/VPocket, named with a time inside the test; its
        // bytes are compared with fixed values, mediastore.txt lists its path and no .png is left
        // in data.
        var photo = Assert.Single(Directory.GetFiles(Path.Combine(phone, "storage", "DCIM", "VPocket")));
        var taken = DateTime.ParseExact(Regex.Match(Path.GetFileName(photo), @"^Screenshot(\d{14})\.png$").Groups[1].Value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        Assert.InRange(taken, before, DateTime.Now);
        var png = File.ReadAllBytes(photo);
        Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
        Assert.Equal(new byte[] { 0, 0, 4, 56, 0, 0, 7, 128 }, png.Skip(16).Take(8));
        Assert.Contains(photo, File.ReadAllLines(Path.Combine(phone, "mediastore.txt")));
        Assert.Empty(Directory.GetFiles(Path.Combine(phone, "data"), "*.png"));
    }

    [Fact]
    public void Screenshot_HidesTheMainCamerasUiLayerUntilTheCopyIsDone()
    {
        var printed = Host.Run(Host.NewPhone(), "frames 2\ncall Capture StartCapture\nshow Main Camera\nframes 3\nshow Main Camera");
        var camera = Host.Shows(printed, "Main Camera");
        Assert.True(camera.Length == 2, printed);
        // Bit 5 of the culling mask must be clear just after capture starts, and three frames
        // later the mask is -1, every bit set.
        Assert.Equal(0, int.Parse(Regex.Match(camera[0], @"cullingMask=(-?\d+)").Groups[1].Value) & 1 << 5);
        Assert.Contains("cullingMask=-1", camera[1]);
    }

    [Fact]
    public void Screenshot_ThatCannotBeWrittenOrCopied_ShowsTheErrorAndBringsTheUiBack()
    {
        var phone = Host.NewPhone();
        // Folders named as the next 60 seconds' screenshots would be keep the file from being
        // written in data; the format quotes Screenshot and .png as literal text.
        for (int s = 0; s < 60; s++) Directory.CreateDirectory(Path.Combine(phone, "data", DateTime.Now.AddSeconds(s).ToString("'Screenshot'yyyyMMddHHmmss'.png'")));
        var printed = Host.Run(phone, "frames 2\ncall Capture StartCapture\nframes 10\nscreen\nshow Canvas");
        Assert.Contains("ERROR:CaptureScreenshot", printed);
        Assert.Contains("Canvas: enabled=True", Host.Shown(printed, "Canvas"));

        // A plain file where DCIM/VPocket belongs makes the copy fail instead, and the screenshot
        // stays behind in data.
        phone = Host.NewPhone();
        Directory.CreateDirectory(Path.Combine(phone, "storage", "DCIM"));
        File.WriteAllText(Path.Combine(phone, "storage", "DCIM", "VPocket"), "a file, not a folder");
        printed = Host.Run(phone, "frames 2\ncall Capture StartCapture\nframes 10\nscreen\nshow Canvas");
        Assert.Contains("ERROR:copy failed!", printed);
        Assert.Contains("Canvas: enabled=True", Host.Shown(printed, "Canvas"));
        Assert.Single(Directory.GetFiles(Path.Combine(phone, "data"), "Screenshot*.png"));
    }

    [Fact]
    public void WebCam_PlaysIntoTheQuadScaledToTheCameraAndStops()
    {
        var printed = Host.Run(Host.NewPhone(), "frames 2\ncall WebCam StartWebCam\nframes 10\nshow WebCam\ncall WebCam StopWebCam\nshow WebCam\n"
            + "call WebCam StartWebCam\nframes 10\nshow WebCam");
        // The scale follows the 1280x720 picture at height 10: 1280 / 720 × 10 = 17.778, with y at
        // -10 on the phone; stopping keeps the same texture, marked stopped.
        var quad = Host.Shows(printed, "WebCam");
        Assert.Contains("_MainTex=Camera 0 1280x720 playing", quad[0]);
        Assert.Contains("scale (17.778, -10, 1)", quad[0]);
        Assert.Contains("_MainTex=Camera 0 1280x720 stopped", quad[1]);
        Assert.Contains("_MainTex=Camera 0 1280x720 playing", quad[2]);
        Assert.Contains("rotation (0, 0, 270)", quad[2]);
    }

    [Fact]
    public void OffThePhone_TheQuadIsNotFlippedAndTiltIsIgnored()
    {
        var printed = Host.Run(Host.NewPhone(), "frames 2\ncall WebCam StartWebCam\nframes 10\nshow WebCam\n"
            + "call AR SetActive True\ntilt 1 0 0\nshow ARGround", "WindowsEditor");
        Assert.Contains("scale (17.778, 10, 1)", Host.Shown(printed, "WebCam"));
        Assert.Contains("rotation (0, 0, 0)", Host.Shown(printed, "ARGround"));
    }

    [Fact]
    public void Tilt_TurnsTheGroundFilteredInArAndResetsOutside()
    {
        var printed = Host.Run(Host.NewPhone(), "frames 2\ncall AR SetActive True\ntilt 0 -1 0\nframes 60\ntilt 1 0 0\nshow ARGround\n"
            + "call AR SetActive False\nshow ARGround\ncall AR SetActive True\nshow ARGround");
        // After 60 frames at one tilt, a single show after a new tilt must sit part way, between
        // 330.5 and 330.8; leaving AR resets to identity, printed as 0 or 360, and entering again
        // shows 270 with no frames run.
        var ground = Host.Shows(printed, "ARGround").Select(s => Host.Numbers(s, "rotation")[2]).ToArray();
        Assert.InRange(ground[0], 330.5f, 330.8f);
        Assert.True(ground[1] == 0 || ground[1] == 360, "identity out of AR, got z " + ground[1]);
        Assert.InRange(ground[2], 269.99f, 270.01f);
    }

    [Fact]
    public void SoundEffect_IsGoneAfterFiveSecondsAndNotBefore()
    {
        var printed = Host.Run(Host.NewPhone(), "frames 2\ncall MainMenu WindowActivate PosePannel\ncall PosePannel TimerStart 1\nframes 100\n"
            + "call PosePannel SetPreset 1\nframes 298\nshow SE(Clone)\nshow SE(Clone)");
        // Of the two back-to-back shows after 298 frames, exactly one finds the sound object, and
        // its output must come before the other's error.
        Assert.Single(Host.Shows(printed, "SE(Clone)"));
        Assert.True(printed.IndexOf("/SE(Clone) active=True") < printed.IndexOf("error: no object SE(Clone)"), printed);
    }
}
