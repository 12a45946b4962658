// Stand-in for the Unity player that hosts the scripts: it builds the scene with the given builder,
// runs the frames, and takes the user's input as typed commands, one a line (see README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using SimpleFileBrowser;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace UnityEngine
{
    public class Host
    {
        class CommandError : Exception
        {
            public CommandError(string message) : base(message) { }
        }

        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        readonly Action buildScene;

        /// <summary>Reads the settings, builds the scene and runs its first frame.</summary>
        public Host(Action buildScene, TextWriter output, TextWriter log)
        {
            this.buildScene = buildScene;
            Engine.Reset();
            Engine.Out = output;
            Engine.Log = log;
            Application.Configure();
            FileBrowser.Answer(null);
            AudioListener.volume = 1;
            var dir = AppContext.BaseDirectory.TrimEnd('/');
            var path = Environment.GetEnvironmentVariable("PATH") ?? "";
            if (!path.Split(':').Contains(dir)) Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
            Load();
        }

        /// <summary>True once the application has quit.</summary>
        public bool Quit => Engine.quit;

        void Load()
        {
            Engine.building = true;
            try { buildScene(); }
            finally { Engine.building = false; }
            foreach (var g in Engine.objects.ToArray())
                if (g.transform.parent is null) Engine.Awake(g);
            Frame();
        }

        void Frame(Action uiEvent = null)
        {
            Engine.Frame(uiEvent);
            if (!Engine.reload) return;
            Engine.reload = false;
            Engine.Unload();
            Load();
        }

        public void Run(TextReader input)
        {
            string line;
            while (!Quit && (line = input.ReadLine()) != null) Execute(line);
        }

        public void Execute(string line)
        {
            var a = Split(line);
            if (a.Count == 0) return;
            Engine.Out.WriteLine("> " + line);
            try { Command(a); }
            catch (CommandError e) { Engine.Out.WriteLine("! " + e.Message); }
        }

        void Command(List<string> a)
        {
            string Arg(int i) => i < a.Count ? a[i] : throw new CommandError(a[0] + ": missing argument");
            switch (a[0])
            {
                case "click":
                    var button = Need<Button>(Arg(1));
                    Input.mouse = true;
                    // Unlike a real click, which the player builds from pointer events, this runs
                    // one frame with the mouse flagged as in use. The next frame then invokes
                    // onClick directly, but only if the button is still active and interactable by
                    // then.
                    Frame();
                    Frame(() => { if (Usable(button, a[1])) button.onClick.Invoke(); });
                    break;
                case "type":
                    var field = Need<TMP_InputField>(Arg(1));
                    var text = Arg(2);
                    // The whole text is set in one frame and onEndEdit is raised by hand. There
                    // are no keystrokes in between, whereas typing in the player changes the text
                    // one character at a time.
                    Frame(() => { if (Usable(field, a[1])) { field.text = text; field.onEndEdit.Invoke(field.text); } });
                    break;
                case "toggle":
                    var toggle = Need<Toggle>(Arg(1));
                    Frame(() => { if (Usable(toggle, a[1])) toggle.isOn = !toggle.isOn; });
                    break;
                case "slide":
                case "seek":
                    var slider = Need<Slider>(Arg(1));
                    var value = float.Parse(Arg(2), Invariant);
                    var trigger = a[0] == "seek" ? slider.GetComponent<EventTrigger>() : null;
                    Frame(() =>
                    {
                        if (!Usable(slider, a[1])) return;
                        trigger?.pointerDown.Invoke();
                        slider.value = value;
                        trigger?.pointerUp.Invoke();
                    });
                    break;
                case "choose":
                    var dropdown = Need<TMP_Dropdown>(Arg(1));
                    var option = int.Parse(Arg(2), Invariant);
                    if (option < 0 || option >= dropdown.options.Count) throw new CommandError("no option " + option);
                    Frame(() => { if (Usable(dropdown, a[1])) dropdown.value = option; });
                    break;
                case "key":
                    if (!Enum.TryParse<KeyCode>(Arg(1), out var key)) throw new CommandError("no key " + a[1]);
                    Input.keys.Add(key);
                    Frame();
                    break;
                case "drag":
                    var row = Need<Transform>(Arg(1));
                    var list = Need<ReorderableList>(Arg(2));
                    var index = int.Parse(Arg(3), Invariant);
                    // A drag here is a single drop inside one frame, with no drag events leading
                    // up to it. A refused drop is reported on the output instead of being raised
                    // as a command error.
                    Frame(() => { if (!list.Drop(row, index)) Engine.Out.WriteLine("! " + a[2] + " is full: the drop is refused"); });
                    break;
                case "pick":
                case "cancel":
                    if (FileBrowser.openTitle == null) throw new CommandError("no dialog is open");
                    var folder = a[0] == "pick" ? Path.GetFullPath(Arg(1)) : null;
                    if (folder != null && !Directory.Exists(folder)) throw new CommandError("no folder " + folder);
                    // The dialog is answered inside a frame, so a coroutine waiting in
                    // WaitForLoadDialog sees openTitle cleared in that same frame.
                    Frame(() => FileBrowser.Answer(folder));
                    break;
                case "wait":
                    // Time is not real here: the seconds become a whole number of fixed
                    // Engine.Step frames, run back to back. With a step of 0.02, for example,
                    // "wait 0.5" rounds to 25 frames, where the player would let half a second of
                    // wall time pass.
                    var frames = (int)Math.Round(double.Parse(Arg(1), Invariant) / Engine.Step);
                    for (var i = 0; i < frames && !Quit; i++) Frame();
                    break;
                case "show":
                    Engine.Out.Write(Screen());
                    break;
                case "inspect":
                    Engine.Out.Write(Inspect(Need<Transform>(Arg(1)).gameObject));
                    break;
                case "quit":
                    Engine.quit = true;
                    break;
                default:
                    throw new CommandError("unknown command " + a[0]);
            }
        }

        static bool Usable(Selectable control, string path)
        {
            if (control && control.gameObject.activeInHierarchy && control.interactable) return true;
            Engine.Out.WriteLine("! " + path + " is not active or not interactable");
            return false;
        }

        static List<string> Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (var ch in line)
            {
                if (ch == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(ch) && !quoted) { if (any) words.Add(word.ToString()); word.Clear(); any = false; }
                else { word.Append(ch); any = true; }
            }
            if (any) words.Add(word.ToString());
            return words;
        }

        static T Need<T>(string path) where T : Component
        {
            var go = Find(path) ?? throw new CommandError("nothing active at " + path);
            return go.GetComponent<T>() ?? throw new CommandError(path + " has no " + typeof(T).Name);
        }

        /// <summary>
        /// Each step of the path is the first active object below the one before, in creation
        /// order, with that name or showing that label.
        /// </summary>
        public static GameObject Find(string path)
        {
            GameObject at = null;
            foreach (var step in path.Split('/'))
            {
                var above = at;
                at = Engine.objects.FirstOrDefault(g => g.activeInHierarchy && (above is null || Below(g, above)) && (g.name == step || Label(g) == step));
                if (at is null) return null;
            }
            return at;
        }

        static bool Below(GameObject g, GameObject above)
        {
            for (var t = g.transform.parent; t is not null; t = t.parent)
                if (ReferenceEquals(t.gameObject, above)) return true;
            return false;
        }

        /// <summary>The text of the first TMP text or input field on the object or its children.</summary>
        static string Label(GameObject g) =>
            new[] { g }.Concat(g.transform.children.Select(c => c.gameObject))
                .Select(x => x.GetComponent<TMP_Text>()?.text ?? x.GetComponent<TMP_InputField>()?.text)
                .FirstOrDefault(t => t != null);

        /// <summary>Each active object that shows something, indented by depth, under a header.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            var displays = Display.displays;
            sb.AppendLine($"[full screen: {(UnityEngine.Screen.fullScreen ? "on" : "off")} | displays: {displays.Count(d => d.active)} of {displays.Length} active | dialog: {FileBrowser.openTitle ?? "none"}]");
            foreach (var g in Engine.objects.ToArray())
                if (g.transform.parent is null) Show(g, 0, sb);
            return sb.ToString();
        }

        static void Show(GameObject g, int depth, StringBuilder sb)
        {
            if (!g.activeInHierarchy) return;
            var below = new StringBuilder();
            foreach (Transform child in g.transform) Show(child.gameObject, depth + 1, below);
            var shows = g.components.Select(Describe).Where(d => d != null).ToList();
            if (shows.Count == 0 && below.Length == 0) return;
            sb.Append(new string(' ', 2 * depth)).Append(g.name);
            foreach (var d in shows) sb.Append(' ').Append(d);
            sb.AppendLine().Append(below);
        }

        static string Quote(string s) => "\"" + s.Replace("\r", "").Replace("\n", "\\n") + "\"";

        static string Describe(Component c) => c switch
        {
            TMP_Text t when t.enabled => Quote(t.text),
            Text t when t.enabled => Quote(t.text),
            TMP_InputField f => "[input " + Quote(f.text) + (f.interactable ? "" : ", locked") + "]",
            Toggle t => t.isOn ? "[x]" : "[ ]",
            Slider s => "[slider " + s.value.ToString("0.00", Invariant) + "]",
            Image i when i.enabled => "[fill " + i.fillAmount.ToString("0.00", Invariant) + "]",
            TMP_Dropdown d => "[choice " + d.value + ": " + (d.value < d.options.Count ? d.options[d.value] : "") + "]",
            Button b => b.interactable ? "[button]" : "[button, off]",
            _ => null
        };

        /// <summary>The public fields and properties of each component on the object.</summary>
        public static string Inspect(GameObject g)
        {
            var sb = new StringBuilder();
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            foreach (var c in g.components)
            {
                sb.AppendLine(c.GetType().Name);
                var members = c.GetType().GetFields(flags).Select(f => (f.Name, f.DeclaringType, Get: (Func<object>)(() => f.GetValue(c))))
                    .Concat(c.GetType().GetProperties(flags).Where(p => p.GetIndexParameters().Length == 0)
                        .Select(p => (p.Name, p.DeclaringType, Get: (Func<object>)(() => p.GetValue(c)))));
                foreach (var m in members.Where(m => m.DeclaringType != typeof(Object) && m.DeclaringType != typeof(Component)))
                {
                    string shown;
                    try { shown = Format(m.Get(), 0); } catch (Exception e) { shown = "(" + (e.InnerException ?? e).Message + ")"; }
                    sb.AppendLine("  " + m.Name + " = " + shown);
                }
            }
            return sb.ToString();
        }

        static string Format(object v, int depth) => v switch
        {
            null => "null",
            Object o => o ? o.name : "null",
            string s => Quote(s),
            IFormattable f when v.GetType().IsPrimitive || v is Enum => f.ToString(null, Invariant),
            Vector2 or Vector3 or Color => v.ToString(),
            IEnumerable e when depth == 0 => "[" + string.Join(", ", e.Cast<object>().Take(20).Select(x => Format(x, 1))) + "]",
            _ => v.GetType().IsValueType ? JsonConvert.SerializeObject(v) : v.GetType().Name
        };
    }
}
