/*
 * Drives the running scene from text lines and reports what is on screen. A background thread
 * moves input lines into a blocking queue. The per-frame RunPending then takes at most one line,
 * or instead runs an action deferred from the previous frame. Run splits a line into a command
 * word and its argument and dispatches it; every object is located by Find through the active root
 * objects. Ask shares the same queue, so a prompt uses up the next line just as a command would.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The person's input and screen: one command per line (click, type, toggle, set, drag, key,
    /// screen, pose, wait, show, quit), one per frame. A path is GameObject names joined by '/'. The
    /// end of the input quits the application.
    /// </summary>
    public sealed class Commands
    {
        /// <summary>
        /// Filled only by the reader thread and emptied by RunPending and Ask; CompleteAdding marks
        /// the end of input.
        /// </summary>
        readonly BlockingCollection<string> _lines = new BlockingCollection<string>();
        readonly TextWriter _screen;
        /// <summary>
        /// Real time, in seconds since start-up, before which no further line is taken.
        /// </summary>
        float _waitUntil;
        /// <summary>
        /// Guards against calling Application.Quit on every frame once the input has ended.
        /// </summary>
        bool _quitAsked;
        /// <summary>
        /// A single slot: Drag fills it and the next RunPending empties it.
        /// </summary>
        Action _nextFrame;

        public Commands(TextReader input, TextWriter screen)
        {
            _screen = screen;
            // Being a background thread, it does not keep the process alive while it waits on
            // ReadLine.
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null) _lines.Add(line);
                _lines.CompleteAdding();
            }) { IsBackground = true, Name = "Input" };
            reader.Start();
        }

        /// <summary>A modal dialog: shows its prompt and blocks until the next line.</summary>
        public string Ask(string prompt)
        {
            _screen.WriteLine(prompt);
            _screen.Flush();
            string line;
            // Waits with no time limit; once input has ended and the queue is empty, TryTake
            // returns false and the answer is "".
            return _lines.TryTake(out line, Timeout.Infinite) ? line : "";
        }

        public void RunPending()
        {
            // The deferred action uses up its whole frame, so a drag's release never shares a
            // frame with the next command.
            if (_nextFrame != null)
            {
                Action action = _nextFrame;
                _nextFrame = null;
                action();
                return;
            }
            string line;
            // Example: after "wait 2" at 10 s, _waitUntil is 12, so lines stay queued until real
            // time reaches 12 s.
            if (Time.realtimeSinceStartup >= _waitUntil && _lines.TryTake(out line))
                Run(line);
            // IsCompleted holds only after CompleteAdding and once the queue is empty. A final
            // "wait" sets _waitUntil before this check, so the quit waits until it has elapsed.
            if (_lines.IsCompleted && !_quitAsked && Time.realtimeSinceStartup >= _waitUntil)
            {
                _quitAsked = true;
                Application.Quit();
            }
        }

        public void Run(string line)
        {
            // At most two parts, so the argument keeps its inner spaces. For example, "type A/B
            // hello world" gives "type" and "A/B hello world".
            string[] parts = line.Trim().Split(new[] { ' ' }, 2);
            string argument = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (parts[0])
                {
                    // Only a bare "#" counts as a comment, so "# note" works but "#note" is
                    // reported as unknown.
                    case "": case "#": break;
                    case "click": Click(Find(argument)); break;
                    case "type": Type(argument); break;
                    case "toggle": Toggle(argument); break;
                    case "set": Set(argument); break;
                    case "drag": Drag(argument); break;
                    case "key": Key(argument); break;
                    case "screen": Screen(argument); break;
                    case "pose": Pose(argument); break;
                    // Parsed with the invariant culture, so "0.5" means half a second whatever the
                    // system locale.
                    case "wait": _waitUntil = Time.realtimeSinceStartup + float.Parse(argument, CultureInfo.InvariantCulture); break;
                    case "show": Show(argument); break;
                    case "quit": Application.Quit(); break;
                    default: _screen.WriteLine("Unknown command: " + parts[0]); break;
                }
            }
            catch (Exception e)
            {
                _screen.WriteLine("Command failed: " + line + ": " + e.Message);
            }
            _screen.Flush();
        }

        /// <summary>
        /// FindObjectsOfType skips inactive objects, so an inactive root can never be found. Roots
        /// whose names begin with "[" are also left out.
        /// </summary>
        static GameObject[] Roots() =>
            UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && !t.name.StartsWith("["))
                .OrderBy(t => t.GetSiblingIndex()).Select(t => t.gameObject).ToArray();

        /// <summary>The active GameObject at a path of names.</summary>
        public static GameObject Find(string path)
        {
            // "Exercise/Panel/MainPanel" splits into "Exercise" and "Panel/MainPanel".
            // Transform.Find then resolves the rest of the path below the root.
            string[] names = path.Split(new[] { '/' }, 2);
            GameObject root = Roots().FirstOrDefault(go => go.name == names[0]);
            Transform found = root == null ? null : names.Length == 1 ? root.transform : root.transform.Find(names[1]);
            // Transform.Find also returns inactive children, so activity is checked here.
            if (found == null || !found.gameObject.activeInHierarchy)
                throw new ArgumentException("no active object at " + path);
            return found.gameObject;
        }

        /// <summary>A click as the event system delivers it: pointer down, up, then click, each to the nearest handler up the hierarchy.</summary>
        public static void Click(GameObject target)
        {
            // The same event data goes to each phase, and each phase looks up its own handler, so
            // they can reach different objects.
            var data = new PointerEventData();
            Handler<IPointerDownHandler>(target)?.OnPointerDown(data);
            Handler<IPointerUpHandler>(target)?.OnPointerUp(data);
            Handler<IPointerClickHandler>(target)?.OnPointerClick(data);
        }

        static T Handler<T>(GameObject target) where T : class
        {
            // Walks from the target up to its root and returns the first component of type T on
            // the nearest object that has one.
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                T handler = t.GetComponents<T>().FirstOrDefault();
                if (handler != null) return handler;
            }
            return null;
        }

        static void Type(string argument)
        {
            string[] parts = argument.Split(new[] { ' ' }, 2);
            InputField field = Find(parts[0]).GetComponent<InputField>();
            // A hidden or non-interactable field is left unchanged without any message. A missing
            // InputField fails in Run's handler.
            if (!field.IsActive() || !field.IsInteractable()) return;
            string text = parts.Length > 1 ? parts[1] : "";
            // Sets the text and then raises onEndEdit with that same text. With no text after the
            // path, the field is cleared.
            field.text = text;
            field.onEndEdit.Invoke(text);
        }

        static void Toggle(string argument)
        {
            string[] parts = argument.Split(' ');
            UnityEngine.UI.Toggle toggle = Find(parts[0]).GetComponent<UnityEngine.UI.Toggle>();
            // Only the exact word "on" turns the toggle on; any other word turns it off.
            if (toggle.IsActive() && toggle.IsInteractable()) toggle.isOn = parts[1] == "on";
        }

        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>Moves a slider to a value, as dragging its handle does.</summary>
        static void Set(string argument)
        {
            string[] parts = argument.Split(' ');
            Slider slider = Find(parts[0]).GetComponent<Slider>();
            if (slider.IsActive() && slider.IsInteractable()) slider.value = Number(parts[1]);
        }

        /// <summary>Presses the pointer on the object, moves it by (dx, dy) pixels, and releases it on the next frame.</summary>
        void Drag(string argument)
        {
            string[] parts = argument.Split(' ');
            GameObject target = Find(parts[0]);
            var data = new PointerEventData();
            // Only the pointer position changes between press and release. No drag events are
            // sent.
            Engine.MousePosition = target.transform.position;
            Handler<IPointerDownHandler>(target)?.OnPointerDown(data);
            Engine.MousePosition += new Vector3(Number(parts[1]), Number(parts[2]));
            // Released on the next frame through _nextFrame, which RunPending runs before it reads
            // any further line.
            _nextFrame = () => Handler<IPointerUpHandler>(target)?.OnPointerUp(data);
        }

        /// <summary>The window's size in pixels.</summary>
        static void Screen(string argument)
        {
            string[] parts = argument.Split(' ');
            Engine.ScreenWidth = int.Parse(parts[0]);
            Engine.ScreenHeight = int.Parse(parts[1]);
        }

        /// <summary>Places an object: its local position (x y z) and its local rotation (Euler angles x y z, in degrees).</summary>
        static void Pose(string argument)
        {
            string[] parts = argument.Split(' ');
            Transform target = Find(parts[0]).transform;
            target.localPosition = new Vector3(Number(parts[1]), Number(parts[2]), Number(parts[3]));
            target.localEulerAngles = new Vector3(Number(parts[4]), Number(parts[5]), Number(parts[6]));
        }

        static void Key(string argument)
        {
            string[] parts = argument.Split(' ');
            KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), parts[0], true);
            // The optional second number is passed on to Engine.PressKey, and is 0 when it is
            // omitted.
            Engine.PressKey(key, parts.Length > 1 ? Number(parts[1]) : 0f);
        }

        void Show(string path)
        {
            var screen = new StringBuilder();
            // An empty path describes every root; otherwise only the object at the path.
            foreach (GameObject go in path.Length == 0 ? Roots() : new[] { Find(path) })
                screen.Append(Describe(go, 0));
            // No flush here: Run flushes after every command.
            _screen.Write(screen.ToString());
        }

        /// <summary>
        /// The lines of an active object and its children; an object faded out (alpha 0), or with nothing
        /// to show and no child to show, is left out.
        /// </summary>
        static string Describe(GameObject go, int depth)
        {
            CanvasRenderer renderer = go.GetComponent<CanvasRenderer>();
            // An inactive or fully transparent object hides its whole subtree as well.
            if (!go.activeInHierarchy || renderer != null && renderer.GetAlpha() == 0f) return "";
            var children = new StringBuilder();
            // Children are described first, so that an object with nothing of its own still
            // appears when a descendant does.
            foreach (Transform child in go.transform)
                children.Append(Describe(child.gameObject, depth + 1));
            var line = new StringBuilder();
            Text text = go.GetComponent<Text>();
            // Newlines are escaped so that every object stays on one output line.
            if (text != null && text.text.Length > 0) line.Append(": \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            InputField input = go.GetComponent<InputField>();
            if (input != null) line.Append(" [input \"").Append(input.text).Append("\"]");
            UnityEngine.UI.Toggle toggle = go.GetComponent<UnityEngine.UI.Toggle>();
            if (toggle != null) line.Append(toggle.isOn ? " [on]" : " [off]");
            Slider slider = go.GetComponent<Slider>();
            if (slider != null) line.Append(" [slider ").Append(slider.value.ToString("0.###", CultureInfo.InvariantCulture)).Append(']');
            RectTransform rect = go.transform as RectTransform;
            // The anchor and the size are printed only for a point anchor (min equal to max).
            // Example: " @(0.50, 0.50) +(0, -40) 160x30".
            if (rect != null && rect.anchorMin == rect.anchorMax)
                line.Append(" @").Append(rect.anchorMin.ToString("0.00"));
            if (rect != null && rect.anchoredPosition != Vector2.zero)
                line.Append(" +").Append(rect.anchoredPosition.ToString("0"));
            if (rect != null && rect.anchorMin == rect.anchorMax)
                line.Append(' ').Append(rect.rect.width.ToString("0", CultureInfo.InvariantCulture)).Append('x').Append(rect.rect.height.ToString("0", CultureInfo.InvariantCulture));
            Selectable selectable = go.GetComponent<Selectable>();
            if (selectable != null && !selectable.interactable) line.Append(" (disabled)");
            if (line.Length == 0 && children.Length == 0) return "";
            // Indented two spaces per level, followed by the already indented lines of the
            // children.
            return new string(' ', depth * 2) + go.name + line + "\n" + children;
        }
    }
}
