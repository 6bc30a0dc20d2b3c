// The host's part (DESIGN.md, "The start"): plays Unity's role for the launcher scene. It builds the scene
// objects the code finds by name and does not create, passes its command line on (the launcher reads
// Environment.GetCommandLineArgs), runs frames and takes a player's hand and eye as commands on standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    public static class Program
    {
        /// <summary>
        /// The scenes the host can build. A first argument that names one picks it; otherwise the launcher's
        /// scene is built. Another program of 002 (the launcher updater, the card-editor tools) adds its scene here.
        /// </summary>
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>
        {
            { "launcher", BuildLauncherScene },
            { "launcherupdate", UpdaterScene.Build },
            { "imageedit", ToolScenes.BuildImageEditScene },
            { "textedit", ToolScenes.BuildTextEditScene },
        };

        static readonly ConcurrentQueue<string> s_Commands = new ConcurrentQueue<string>();

        public static int Main(string[] args)
        {
            // The game assembly, loaded later from the bytes of the gamedll bundle, finds its own
            // dependencies next to this binary.
            AssemblyLoadContext.Default.Resolving += ResolveBesideHost;

            string scene = args.Length > 0 && s_Scenes.ContainsKey(args[0]) ? args[0] : "launcher";
            s_Scenes[scene]();

            var reader = new Thread(ReadCommands);
            reader.IsBackground = true;
            reader.Start();

            // Commands run between frames; without any (standard input at its end) frames run until Application.Quit.
            while (!Engine.QuitRequested)
            {
                string command;
                if (s_Commands.TryDequeue(out command))
                    Execute(command);
                else
                    Engine.Step();
            }
            return 0;
        }

        /// <summary>
        /// The launcher's scene: "Main Camera" holds the launcher; the other objects are those the launcher
        /// finds by name. The launcher creates "MainMonoBehaviour" itself, and the game its own roots.
        /// </summary>
        public static void BuildLauncherScene()
        {
            Engine.CreatePlaceholder("fullCamera");
            Engine.CreatePlaceholder("MainCanvas");
            Engine.CreatePlaceholder("bgcamera").transform.SetParent(Engine.CreatePlaceholder("MainBgSky").transform, false);
            Engine.CreatePlaceholder("launcherui");
            GameObject topCanvas = Engine.CreatePlaceholder("TopInterfaceCanvas");
            Engine.CreatePlaceholder("Warning").transform.SetParent(topCanvas.transform, false);
            Engine.CreatePlaceholder("EventSystem").AddComponent<EventSystem>();

            GameObject mainCamera = Engine.CreatePlaceholder("Main Camera");
            mainCamera.AddComponent<Camera>();
            mainCamera.AddComponent<Launcher.LauncherMain>();
        }

        static Assembly ResolveBesideHost(AssemblyLoadContext context, AssemblyName name)
        {
            string path = Path.Combine(Engine.HostFolder, name.Name + ".dll");
            return File.Exists(path) ? context.LoadFromAssemblyPath(path) : null;
        }

        static void ReadCommands()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                    s_Commands.Enqueue(line.Trim());
            }
        }

        static void Execute(string command)
        {
            int space = command.IndexOf(' ');
            string verb = space < 0 ? command : command.Substring(0, space);
            string rest = space < 0 ? string.Empty : command.Substring(space + 1).Trim();
            switch (verb)
            {
                case "frames":
                    int count;
                    if (int.TryParse(rest, out count)) Engine.Run(count);
                    else Console.WriteLine("frames: a number of frames is needed");
                    break;
                case "click":
                    {
                        // click PATH [AT]: AT, when given, is the 3D object under the pointer.
                        string[] paths = SplitPaths(rest, false);
                        GameObject target = FindTarget(paths[0]);
                        GameObject under = paths[1].Length == 0 ? null : FindTarget(paths[1]);
                        if (target != null && (under != null || paths[1].Length == 0)) HostPointer.Click(target, under);
                    }
                    break;
                case "drag":
                    {
                        string[] paths = SplitPaths(rest, true);
                        GameObject from = FindTarget(paths[0]), to = FindTarget(paths[1]);
                        if (from != null && to != null) HostPointer.Drag(from, to);
                    }
                    break;
                case "type":
                    {
                        // PATH may hold spaces ("Main Camera/…"): it is the longest start of the line that
                        // names an active object; the rest is the text.
                        string path = rest, text = string.Empty;
                        while (Find(path) == null && path.LastIndexOf(' ') > 0)
                        {
                            int cut = path.LastIndexOf(' ');
                            text = rest.Substring(cut + 1);
                            path = path.Substring(0, cut);
                        }
                        GameObject target = FindTarget(path);
                        if (target != null) HostPointer.Type(target, text);
                    }
                    break;
                case "key":
                    Input.HoldKey(Input.ParseKey(rest));
                    break;
                case "tree":
                    if (rest.Length == 0)
                    {
                        foreach (GameObject root in Engine.RootObjects())
                            PrintTree(root, 0);
                    }
                    else
                    {
                        GameObject target = FindTarget(rest);
                        if (target != null) PrintTree(target, 0);
                    }
                    Console.Out.Flush();
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine("unknown command: " + command);
                    break;
            }
        }

        /// <summary>
        /// Two paths in one line, either of which may hold spaces ("Main Camera/…"): the line is cut at the first space
        /// where both halves name active objects; with none, the whole line is the first path, or, when a second is
        /// needed, it is cut at the last space.
        /// </summary>
        static string[] SplitPaths(string line, bool secondNeeded)
        {
            if (!secondNeeded && Find(line) != null) return new[] { line, string.Empty };
            for (int cut = line.IndexOf(' '); cut > 0; cut = line.IndexOf(' ', cut + 1))
                if (Find(line.Substring(0, cut)) != null && Find(line.Substring(cut + 1)) != null)
                    return new[] { line.Substring(0, cut), line.Substring(cut + 1) };
            int last = line.LastIndexOf(' ');
            return !secondNeeded || last < 0 ? new[] { line, string.Empty } : new[] { line.Substring(0, last), line.Substring(last + 1) };
        }

        static GameObject FindTarget(string path)
        {
            GameObject go = Find(path);
            if (go == null) Console.WriteLine("no active object at " + path);
            return go;
        }

        /// <summary>
        /// The active object at a host path, as GameObject.Find takes it, except that a segment NAME[N] is the N-th (from 0)
        /// active child of that name (of the roots, for the first segment), for list cells made from one template.
        /// </summary>
        static GameObject Find(string path)
        {
            if (!Regex.IsMatch(path, @"\[\d+\](/|$)")) return GameObject.Find(path);
            return Walk(Engine.RootObjects().Select(g => g.transform), path.TrimStart('/').Split('/'), 0);
        }

        static GameObject Walk(IEnumerable<Transform> level, string[] segments, int k)
        {
            Match indexed = Regex.Match(segments[k], @"^(.*)\[(\d+)\]$");
            string name = indexed.Success ? indexed.Groups[1].Value : segments[k];
            List<Transform> named = level.Where(t => t.name == name && t.gameObject.activeInHierarchy).ToList();
            if (indexed.Success)
                named = named.Skip(int.Parse(indexed.Groups[2].Value)).Take(1).ToList();
            foreach (Transform t in named)
            {
                GameObject found = k == segments.Length - 1 ? t.gameObject
                    : Walk(Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i)), segments, k + 1);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>One line per active object, indented by depth, with the contents of its Text components.</summary>
        static void PrintTree(GameObject go, int depth)
        {
            if (!go.activeInHierarchy) return;
            string line = new string(' ', depth * 2) + go.name;
            foreach (Text text in go.GetComponents<Text>())
                line += " \"" + (text.text ?? string.Empty).Replace("\n", "\\n") + "\"";
            Console.WriteLine(line);
            for (int i = 0; i < go.transform.childCount; i++)
                PrintTree(go.transform.GetChild(i).gameObject, depth + 1);
        }
    }
}
