/*
 * Sets up the Engine from the command-line arguments and builds the scene, then reads commands
 * from standard input, one per line, until input ends or a quit command arrives. PlayerPrefs are
 * saved at the end. Run splits each line into words and dispatches it: input commands (down, move,
 * up, tilt), reflective calls on scene objects, typing into input fields, and printing with show
 * and screen. Find resolves names against Engine.Objects and is shared by call, type, show and
 * argument conversion. Format turns values into text and recurses into collections and plain
 * objects. The startup order is Configure, then Scene.Build, then Begin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start program: the phone's folder and platform, the scene, then typed commands, one a
/// line, each running at least one frame of the loop.
/// </summary>
public static class Program
{
    /// <summary>
    /// Used both for parsing numbers from commands and for printing them, so "0.5" reads and prints
    /// the same on any host locale.
    /// </summary>
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    public static int Main(string[] args)
    {
        string phone = null;
        var platform = RuntimePlatform.Android;
        // "--platform NAME" may appear anywhere among the arguments; every other argument is taken
        // as the phone folder, and the last one wins.
        for (int i = 0; i < args.Length; i++)
        {
            // Enum.Parse is case-sensitive, so the name must match a RuntimePlatform member
            // exactly; an unknown name throws before any setup.
            if (args[i] == "--platform") platform = Enum.Parse<RuntimePlatform>(args[++i]);
            else phone = args[i];
        }
        if (phone == null)
        {
            Console.Error.WriteLine("usage: host PHONE_FOLDER [--platform NAME]");
            return 2;
        }
        // Sets both the current thread and the default for new threads, so code that formats with
        // the current culture also prints dots, not commas.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = Invariant;
        Engine.Configure(Path.GetFullPath(phone), platform, Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
        Scene.Build();
        Engine.Begin();
        string line;
        // Lines are trimmed before dispatch. The loop stops when ReadLine returns null (end of
        // input) or when Run returns false, which only quit does.
        while ((line = Console.ReadLine()) != null && Run(line.Trim()))
        {
        }
        PlayerPrefs.Save();
        return 0;
    }

    static bool Run(string line)
    {
        // Splitting on single spaces and dropping empty entries keeps repeated spaces from making
        // empty words; tabs are not separators.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        try
        {
            switch (words[0])
            {
                case "quit":
                    return false;
                case "frames":
                    // Runs exactly N frames, none when N is 0 or negative, and returns early so no
                    // extra frame follows.
                    for (int i = int.Parse(words[1]); i > 0; i--) Engine.Frame();
                    return true;
                case "down":
                    // Syntax is "down x1 y1 [x2 y2 ...] [on NAME] [mouse]". For "down 100 200 on
                    // ModelButton mouse", mouse is true and the last word is dropped, so on = 3;
                    // Take(2) gives the point (100, 200), and the target is Find("ModelButton").
                    bool mouse = words[^1] == "mouse";
                    if (mouse) words = words[..^1];
                    int on = Array.IndexOf(words, "on");
                    Engine.Press(Points(on < 0 ? words.Skip(1) : words.Skip(1).Take(on - 1)), on < 0 ? null : Find(words[on + 1]), mouse);
                    break;
                case "move":
                    Engine.Move(Points(words.Skip(1)));
                    break;
                case "up":
                    Engine.Release();
                    break;
                case "tilt":
                    Engine.Tilt(new Vector3(Number(words[1]), Number(words[2]), Number(words[3])));
                    break;
                case "call":
                    Call(Find(words[1]), words[2], words.Skip(3).ToArray());
                    break;
                case "type":
                    // The text is everything after the first occurrence of the name in the raw
                    // line, trimmed, so inner spaces are kept: "type PX 1.5" sets "1.5".
                    Find(words[1]).GetComponent<InputField>().text = line.Substring(line.IndexOf(words[1]) + words[1].Length).Trim();
                    break;
                case "show":
                    // show and screen run one frame before printing, so the output reflects that
                    // frame; they return directly, so no frame follows.
                    Engine.Frame();
                    // Substring(5) drops "show" and the space after it, so names that contain
                    // spaces work, as in "show Main Camera".
                    Show(Find(line.Substring(5).Trim()));
                    return true;
                case "screen":
                    Engine.Frame();
                    foreach (var label in Engine.Labels) Console.WriteLine(label);
                    return true;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    return true;
            }
        }
        catch (Exception e)
        {
            // Bad numbers, missing words (index out of range) and unknown objects all land here; a
            // failed command runs no frame.
            Console.WriteLine("error: " + e.Message);
            return true;
        }
        // down, move, up, tilt, call and type each get one frame after they act.
        Engine.Frame();
        return true;
    }

    static float Number(string s) => float.Parse(s, Invariant);

    static Vector2[] Points(IEnumerable<string> numbers)
    {
        var n = numbers.Select(Number).ToArray();
        // Numbers are taken in pairs, and an odd trailing number is dropped: "1 2 3" gives the
        // single point (1, 2).
        return Enumerable.Range(0, n.Length / 2).Select(i => new Vector2(n[2 * i], n[2 * i + 1])).ToArray();
    }

    /// <summary>Any object of the scene, active or not, or a prefab, by name or path; Name#k is the k-th of that name.</summary>
    static GameObject Find(string name)
    {
        // A '#' at position 0 is not read as an index. "Text#2" gives k = 2 and the name "Text".
        int k = 1, hash = name.LastIndexOf('#');
        if (hash > 0)
        {
            k = int.Parse(name.Substring(hash + 1));
            name = name.Substring(0, hash);
        }
        // Matches the exact name, or any path ending in "/name", so "VRMIcon0/Text" picks the Text
        // under VRMIcon0; which match counts as the k-th depends on the order of Engine.Objects.
        var found = Engine.Objects.Where(go => go.name == name || PathOf(go).EndsWith("/" + name)).Skip(k - 1).FirstOrDefault();
        return found ?? throw new ArgumentException("no object " + name);
    }

    /// <summary>
    /// Builds "/Root/Child/..." by recursing up to the object with no parent.
    /// </summary>
    static string PathOf(GameObject go) => go.transform.parent == null ? "/" + go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

    /// <summary>What a button's click does: a public method of one of the object's components, or of the object.</summary>
    static void Call(GameObject go, string method, string[] args)
    {
        // Components are tried in GetComponents order and the GameObject last. The first target
        // with a public method of that name and argument count is used, even if converting its
        // arguments then throws.
        foreach (var target in go.GetComponents<Component>().Cast<object>().Append(go))
        {
            var m = target.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            if (m == null) continue;
            var values = m.GetParameters().Select((p, i) => Argument(p.ParameterType, args[i])).ToArray();
            try
            {
                var result = m.Invoke(target, values);
                // Non-void results are printed through Format; void methods print nothing.
                if (m.ReturnType != typeof(void)) Console.WriteLine(Format(result, 0));
            }
            catch (TargetInvocationException e)
            {
                // An exception inside the invoked method is only logged, so the command still
                // counts as done and a frame follows. Conversion errors happen before Invoke and
                // go to Run's catch instead.
                Debug.LogException(e.InnerException);
            }
            return;
        }
        throw new ArgumentException("no method " + method + " with " + args.Length + " arguments on " + go.name);
    }

    static object Argument(Type type, string word)
    {
        if (type == typeof(GameObject)) return word == "null" ? null : Find(word);
        // The word "null" passes null. Otherwise the first component on the named object that is
        // assignable to the parameter type is passed, or null if there is none.
        if (typeof(Component).IsAssignableFrom(type)) return word == "null" ? null : Find(word).GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType);
        if (type.IsEnum) return Enum.Parse(type, word);
        // Strings, numbers and bools go through Convert.ChangeType with the invariant culture, so
        // "2.5" converts to a float parameter.
        return Convert.ChangeType(word, type, Invariant);
    }

    static void Show(GameObject go)
    {
        var t = go.transform;
        Console.WriteLine($"{PathOf(go)} active={go.activeSelf} inHierarchy={go.activeInHierarchy} tag={go.tag} layer={go.layer}");
        Console.WriteLine($"  position {Format(t.position, 0)} local {Format(t.localPosition, 0)}");
        Console.WriteLine($"  rotation {Format(t.eulerAngles, 0)} local {Format(t.localEulerAngles, 0)}");
        Console.WriteLine($"  scale {Format(t.lossyScale, 0)} local {Format(t.localScale, 0)}");
        Console.WriteLine("  children: " + string.Join(", ", t.Cast<Transform>().Select(c => c.name)));
        // GetComponents lists the Transform first, and it is skipped, except a RectTransform,
        // whose UI values are worth printing.
        foreach (var c in go.GetComponents<Component>().Skip(t is RectTransform ? 0 : 1))
        {
            var values = new List<string>();
            // Static members are listed only for types from this host's assembly or from Config's.
            var statics = c.GetType().Assembly == typeof(Program).Assembly || c.GetType().Assembly == typeof(Config).Assembly;
            // Walks from the component's own type up its base types and stops before Component, or
            // before Transform for a RectTransform, so each declared member is listed once.
            for (var type = c.GetType(); type != typeof(Component) && type != typeof(Transform); type = type.BaseType)
            {
                var flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly | (statics ? BindingFlags.Static : 0);
                foreach (var f in type.GetFields(flags)) values.Add(f.Name + "=" + Format(f.GetValue(f.IsStatic ? null : c), 0));
                foreach (var p in type.GetProperties(flags))
                {
                    // Indexers, all properties of Renderers, and gameObject are left out.
                    if (p.GetIndexParameters().Length == 0 && !(c is Renderer) && p.Name != "gameObject") values.Add(p.Name + "=" + Format(p.GetValue(c), 0));
                }
            }
            Console.WriteLine($"  {c.GetType().Name}: {string.Join(", ", values)}");
        }
    }

    static string Format(object v, int depth)
    {
        switch (v)
        {
            case null:
                return "null";
            case UnityEngine.Object o when o == null:
                return "null";
            case float f:
                // Negative zero becomes 0 so that it prints "0", not "-0"; at most three decimals
                // are printed: 0.12345 gives "0.123", and 2 gives "2".
                return (f == 0 ? 0 : f).ToString("0.###", Invariant);
            case Vector3 p:
                return $"({Format(p.x, 0)}, {Format(p.y, 0)}, {Format(p.z, 0)})";
            case Vector2 p:
                return $"({Format(p.x, 0)}, {Format(p.y, 0)})";
            case Quaternion q:
                // Quaternions are printed as their Euler angles.
                return Format(q.eulerAngles, 0);
            case Color c:
                return $"RGBA({Format(c.r, 0)}, {Format(c.g, 0)}, {Format(c.b, 0)}, {Format(c.a, 0)})";
            case Sprite s:
                return $"sprite {s.texture.width}x{s.texture.height}";
            case WebCamTexture w:
                return $"{w.name} {w.width}x{w.height} {(w.isPlaying ? "playing" : "stopped")}";
            case Texture x:
                // Trim removes the leading space when the texture has an empty name.
                return $"{x.name} {x.width}x{x.height}".Trim();
            case Material m:
                return $"{m.name} ({m.shader?.name}) _BumpScale={Format(m.GetFloat("_BumpScale"), 0)} _BumpMap={Format(m.GetTexture("_BumpMap"), 0)} _MainTex={Format(m.mainTexture, 0)}";
            case GameObject g:
                return PathOf(g);
            case Component c:
                return PathOf(c.gameObject);
            case UnityEngine.Object o:
                return o.name;
            // Strings are matched before IEnumerable so they don't print as lists of characters.
            case string s:
                return s;
            case IEnumerable e:
                return "[" + string.Join(", ", e.Cast<object>().Select(x => Format(x, depth + 1))) + "]";
        }
        var type = v.GetType();
        // depth grows with each nested collection or field, so objects nested more than two levels
        // deep fall back to plain ToString; this stops runaway recursion.
        if (type.IsPrimitive || type.IsEnum || depth > 2) return Convert.ToString(v, Invariant);
        // GetFields() also returns public static fields, and the filter keeps only the instance
        // ones.
        return "{" + string.Join(", ", type.GetFields().Where(f => !f.IsStatic).Select(f => f.Name + "=" + Format(f.GetValue(v), depth + 1))) + "}";
    }
}
