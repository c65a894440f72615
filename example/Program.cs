// The host's part, as Unity's player would do it: builds the scenes, runs the frames, turns typed commands
// into input and button clicks, and prints what the game shows.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Reads one command per line: the first word picks the action and the rest of the line is a name
/// or numbers. Only "press", "wait" and an empty line advance frames.
/// </summary>
public static class Program
{
    /// <summary>
    /// Standard input drives the game; tests pass a StringReader to Run instead.
    /// </summary>
    public static void Main() => Run(Console.In);

    // Starts the game in MainMenu and runs the commands until the input ends or the game quits.
    public static void Run(TextReader input)
    {
        // The engine is reset and the scenes registered before the first load, and one frame runs
        // after it so MainMenu is up before any command is read.
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        Engine.Frame();
        string line;
        while (!Engine.quit && (line = input.ReadLine()) != null) Execute(line.Trim());
        // The window closes: Unity sends OnApplicationQuit.
        if (!Engine.quit) Engine.SendAll("OnApplicationQuit");
    }

    public static void Execute(string line)
    {
        // Empty entries are dropped, so repeated spaces never produce empty words.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The name is every word after the command joined with single spaces, or null when there
        // is none; "show Main Camera" gives "Main Camera".
        string command = words.Length > 0 ? words[0] : "", name = words.Length > 1 ? string.Join(' ', words.Skip(1)) : null;
        // Invariant culture reads "0.4" with a dot on any machine; a missing word throws
        // IndexOutOfRangeException and a non-number throws FormatException, and both are caught at
        // the end.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        try
        {
            switch (command)
            {
                case "": Engine.Frame(); break;
                case "click":
                    string value = words.Length > 2 ? words[^1] : null;
                    // "click Brightness 0.4" gives button "Brightness" and value "0.4"; if the
                    // second word is no known button, the whole name is used instead, so
                    // several-word names still match.
                    string button = value != null && Scenes.clicks.ContainsKey(words[1]) ? words[1] : name;
                    // A bare "click" looks up "" and prints "No button '' here"; a button whose
                    // owner is inactive counts as missing, and an exception from its action is
                    // reported without ending the loop.
                    if (Scenes.clicks.TryGetValue(button ?? "", out var click) && click.owner.activeInHierarchy)
                        try { click.act(value); } catch (Exception e) { Engine.Report(e); }
                    else Console.WriteLine("No button '" + button + "' here");
                    break;
                // Press is followed by one frame so that frame sees the key going down; hold and
                // release only change the input state.
                case "press": Input.Press(name); Engine.Frame(); break;
                case "hold": Input.Hold(name); break;
                case "release": Input.Release(name); break;
                case "axis": Input.SetAxis(words[1], Number(2)); break;
                case "mouse": Input.mousePosition = new Vector3(Number(1), Number(2)); break;
                // Frames of fixedDeltaTime run until the seconds are reached or the game quits;
                // the 0.001 margin stops a last frame being added when rounding leaves t just
                // below the target.
                case "wait": for (float t = 0; t < Number(1) - 0.001f && !Engine.quit; t += Time.fixedDeltaTime) Engine.Frame(); break;
                case "show": Show(name); break;
                default: Console.WriteLine("Unknown command: " + line); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("Missing or bad number in: " + line); }
    }

    /// <summary>
    /// With no name it prints the scene's tree; with a name it prints that object's components and
    /// their public values.
    /// </summary>
    static void Show(string name)
    {
        if (name == null)
        {
            Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
            foreach (GameObject o in Scenes.Live().Where(o => o.transform.parent == null)) Tree(o, "  ");
            return;
        }
        GameObject g = Scenes.Find(name);
        if (g == null) { Console.WriteLine("No object '" + name + "'"); return; }
        Console.WriteLine(g.name + (g.activeInHierarchy ? "" : " (inactive)") + " tag=" + g.tag + " layer=" + g.layer);
        foreach (Component c in g.GetComponents<Component>())
        {
            Console.WriteLine("  " + c.GetType().Name);
            // Public instance fields and readable, non-indexed properties, leaving out those
            // declared by UnityEngine.Object and Component.
            var members = c.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => (m is FieldInfo || (m is PropertyInfo p && p.GetIndexParameters().Length == 0 && p.CanRead))
                    && m.DeclaringType != typeof(UnityEngine.Object) && m.DeclaringType != typeof(Component));
            foreach (MemberInfo m in members)
            {
                object v;
                // A getter that throws is skipped rather than ending the listing.
                try { v = m is FieldInfo f ? f.GetValue(c) : ((PropertyInfo)m).GetValue(c); } catch { continue; }
                Console.WriteLine("    " + m.Name + " = " + Format(v, 0));
            }
        }
    }

    static void Tree(GameObject o, string indent)
    {
        // An inactive object hides its whole subtree.
        if (!o.activeInHierarchy) return;
        string text = o.GetComponent<TMPro.TextMeshProUGUI>()?.text;
        // The cast to Vector2 drops z; any UI text is added in quotes.
        Console.WriteLine(indent + o.name + " " + (Vector2)o.transform.position + (string.IsNullOrEmpty(text) ? "" : " \"" + text + "\""));
        for (int i = 0; i < o.transform.childCount; i++) Tree(o.transform.GetChild(i).gameObject, indent + "  ");
    }

    static string Format(object v, int depth)
    {
        switch (v)
        {
            case null: return "null";
            case string s: return "\"" + s + "\"";
            // "0.###" prints at most three decimals, so 0.30000001 shows as "0.3".
            case float f: return f.ToString("0.###", CultureInfo.InvariantCulture);
            case UnityEngine.Object o: return o.ToString();
            // Dictionaries come before IEnumerable, and strings before both, since each of them is
            // also enumerable.
            case IDictionary d: return "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => k + ": " + Format(d[k], depth + 1))) + "}";
            case IEnumerable e: return "[" + string.Join(", ", e.Cast<object>().Select(x => Format(x, depth + 1))) + "]";
        }
        Type t = v.GetType();
        // Value types, types with their own ToString, and anything nested deeper than two levels
        // use ToString; other classes print their public fields, such as {posX=1, ...}.
        if (!t.IsClass || t.GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object) || depth > 2) return v.ToString();
        return "{" + string.Join(", ", t.GetFields().Select(f => f.Name + "=" + Format(f.GetValue(v), depth + 1))) + "}";
    }
}
