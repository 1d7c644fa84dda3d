using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Console start: builds the scene, then runs one command a line from standard input or from a file
    /// named on the command line. Option --prefs DIR names the PlayerPrefs folder (default ./prefs).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string prefs = "prefs", file = null;
            for (int i = 0; i < args.Length; i++)
                if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
                else file = args[i];
            TextReader input = file != null ? new StreamReader(file) : Console.In;
            var host = GameHost.Start(prefs, Console.Out);
            string line;
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null) host.Run(line);
            return 0;
        }
    }

    /// <summary>
    /// The engine's part: loads the scene and runs frames at the fixed simulated step between commands.
    /// Everything printed (game logs and command results) goes to the output and is returned by Run.
    /// </summary>
    public partial class GameHost
    {
        readonly StringBuilder captured = new StringBuilder();
        TextWriter output;

        public SceneBuilder Scene { get; private set; }

        public static GameHost Start(string prefsFolder, TextWriter output)
        {
            var host = new GameHost { output = output };
            Engine.Reset();
            ResetStatics();
            Engine.Log = new Tee(host);
            Directory.CreateDirectory(prefsFolder);
            PlayerPrefs.SetFolder(prefsFolder);
            Engine.BeginSceneLoad();
            host.Scene = new SceneBuilder();
            host.Scene.Build();
            Engine.EndSceneLoad();
            Engine.Frame();
            Engine.Frame();
            return host;
        }

        static Dictionary<FieldInfo, object> firstStatics;

        /// <summary>
        /// A start is a fresh app start: the game's static fields (flags, singletons, event listeners) go
        /// back to the values they had at the first start in this process (tests restart in one process);
        /// a static list gets back the items it held then.
        /// </summary>
        static void ResetStatics()
        {
            bool first = firstStatics == null;
            if (first) firstStatics = new Dictionary<FieldInfo, object>();
            foreach (var type in typeof(GameManager).Assembly.GetTypes())
                if (!type.ContainsGenericParameters)
                    foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsLiteral)
                            if (first) firstStatics[f] = f.GetValue(null) is IList list ? new ArrayList(list) : f.GetValue(null);
                            else if (firstStatics[f] is ArrayList items) { var now = (IList)f.GetValue(null); now.Clear(); foreach (var item in items) now.Add(item); }
                            else f.SetValue(null, firstStatics[f]);
        }

        /// <summary>Runs one command line and returns what it printed.</summary>
        public string Run(string commandLine)
        {
            captured.Clear();
            var words = commandLine.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (words.Length > 0 && !words[0].StartsWith("#"))
            {
                try { Execute(words); }
                catch (Exception e) { Print("error: " + e); }
            }
            return captured.ToString();
        }

        void Print(string line) => Engine.Log.WriteLine(line);

        sealed class Tee : TextWriter
        {
            readonly GameHost host;
            public Tee(GameHost host) => this.host = host;
            public override Encoding Encoding => Encoding.UTF8;
            public override void Write(char value) { host.output.Write(value); host.captured.Append(value); }
            public override void Write(string value) { host.output.Write(value); host.captured.Append(value); }
        }
    }
}
