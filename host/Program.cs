// The stand-in for Unity's player: boots the game from scene Start and turns typed commands, one a
// line on standard input, into frames, touches and the back key, printing what the game logs.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class Program
{
    public static int Main(string[] _args)
    {
        string data = "save";
        for (int i = 0; i + 1 < _args.Length; i++)
        {
            if (_args[i] == "--data") { data = _args[i + 1]; }
        }
        Driver.Echo = Console.WriteLine;
        Driver.Boot(Path.GetFullPath(data), Views.Register);

        string line;
        while (!Driver.HasQuit && (line = Console.ReadLine()) != null)
        {
            string[] w = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) { continue; }
            try
            {
                if (!Run(w)) { Console.WriteLine("? " + line); }
            }
            catch (FormatException)
            {
                Console.WriteLine("? " + line);
            }
        }
        return 0;
    }

    private static float F(string _s) { return float.Parse(_s, CultureInfo.InvariantCulture); }

    private static bool Run(string[] _w)
    {
        switch (_w[0])
        {
            case "wait":
                Driver.Run(_w.Length > 1 ? F(_w[1]) : 1f);
                return true;
            case "tap":
                return _w.Length > 1 && Report(Driver.Tap(_w[1]), _w[1]);
            case "drag":
                return _w.Length > 3 && Report(Driver.Drag(_w[1], F(_w[2]), F(_w[3]), _w.Length > 4 ? F(_w[4]) : 0f), _w[1]);
            case "back":
                Driver.Back();
                return true;
            case "show":
                if (_w.Length > 1)
                {
                    GameObject g = Driver.Find(_w[1]);
                    if (g == null) { return Report(false, _w[1]); }
                    Show(g, 0);
                }
                else
                {
                    foreach (GameObject g in Driver.Roots)
                    {
                        if (g.activeSelf) { Show(g, 0); }
                    }
                }
                return true;
            case "quit":
                Application.Quit();
                return true;
        }
        return false;
    }

    private static bool Report(bool _found, string _name)
    {
        if (!_found) { Console.WriteLine("no active object " + _name); }
        return true;
    }

    // One line an active object: name, sprite, text (a TextMesh's or a GUIText's), alpha, a switched
    // off animator and world position.
    private static void Show(GameObject _g, int _depth)
    {
        StringBuilder sb = new StringBuilder(new string(' ', _depth * 2) + _g.name);
        tk2dSprite sp = _g.GetComponent<tk2dSprite>();
        if (sp != null) { sb.Append(" [" + sp.CurrentSprite.name + "]"); }
        TextMesh tm = _g.GetComponent<TextMesh>();
        if (tm != null) { sb.Append(" \"" + tm.text.Replace("\n", "\\n") + "\""); }
        GUIText gt = _g.GetComponent<GUIText>();
        if (gt != null) { sb.Append(" \"" + gt.text + "\""); }
        if (sp != null && sp.color.a < 1f) { sb.Append(string.Format(CultureInfo.InvariantCulture, " alpha {0:0.00}", sp.color.a)); }
        Animator an = _g.GetComponent<Animator>();
        if (an != null && !an.enabled) { sb.Append(" animator off"); }
        sb.Append(" " + _g.transform.position);
        Console.WriteLine(sb.ToString());
        for (int i = 0; i < _g.transform.childCount; i++)
        {
            GameObject c = _g.transform.GetChild(i).gameObject;
            if (c.activeSelf) { Show(c, _depth + 1); }
        }
    }
}
