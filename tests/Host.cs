using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the start program as a person would: a phone folder, typed commands in, what it prints
/// out (and its log on standard error).
/// </summary>
public sealed class Host : IDisposable
{
    readonly Process process;

    public Host(string phone, string platform = null)
    {
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = phone,
        };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "host.dll"));
        start.ArgumentList.Add(phone);
        if (platform != null)
        {
            start.ArgumentList.Add("--platform");
            start.ArgumentList.Add(platform);
        }
        process = Process.Start(start);
        process.ErrorDataReceived += (s, e) => { lock (process) Log += e.Data + "\n"; };
        process.BeginErrorReadLine();
    }

    public string Log { get; private set; } = "";

    /// <summary>A new, empty phone.</summary>
    public static string NewPhone()
    {
        var phone = Path.Combine(Path.GetTempPath(), "vpocket-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(phone);
        return phone;
    }

    /// <summary>Types the commands, then quits; returns what was printed.</summary>
    public static string Run(string phone, string commands, string platform = null)
    {
        using var host = new Host(phone, platform);
        return host.Quit(commands);
    }

    /// <summary>Types the commands and waits until they have run; returns what they printed.</summary>
    public string Type(string commands)
    {
        process.StandardInput.WriteLine(commands);
        process.StandardInput.WriteLine("show Message");
        var printed = "";
        string line;
        while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("  Message:")) printed += line + "\n";
        return printed;
    }

    public string Quit(string commands = "")
    {
        process.StandardInput.WriteLine(commands);
        process.StandardInput.WriteLine("quit");
        var printed = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return printed;
    }

    /// <summary>Every `show` of the object whose path ends with the name, in order.</summary>
    public static string[] Shows(string printed, string name) =>
        Regex.Split(printed, "\n(?=/)").Where(b => b.Split(" active=")[0].EndsWith("/" + name)).ToArray();

    /// <summary>The last `show` of the object.</summary>
    public static string Shown(string printed, string name) => Shows(printed, name).LastOrDefault() ?? throw new Exception("not shown: " + name);

    /// <summary>A value in a show: `position (x, y, z)` or `name=value`, the numbers of a vector as floats.</summary>
    public static float[] Numbers(string shown, string key)
    {
        var m = Regex.Match(shown, Regex.Escape(key) + @"[ =]\(([^)]*)\)");
        if (!m.Success) throw new Exception(key + " not in " + shown);
        return m.Groups[1].Value.Split(", ").Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
    }

    public void Dispose()
    {
        if (!process.HasExited) process.Kill();
        process.Dispose();
    }
}
