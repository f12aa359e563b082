// Stands in for the screen, the mouse and the keyboard: prints the screen as text (each active text and
// button by its object's name) after each command, and reads commands from standard input, one a line.
// Several commands on one line, separated by " ; ", run in the same frame (e.g. "key LeftShift ; quit").
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class PlayerConsole
    {
        static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
        static volatile bool endOfInput;
        static float waitUntil = -1;
        static bool printPending;
        public static TextWriter output = Console.Out;

        public const string Help = "commands: click NAME | type NAME TEXT | key KEY... | link NAME N | wait SECONDS | focus on|off | screen | quit";

        // Reads commands from the reader on a thread of its own; at the end of the input the player stops.
        public static void Attach(TextReader input)
        {
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                    commands.Enqueue(line);
                endOfInput = true;
            });
            reader.IsBackground = true;
            reader.Start();
            PlayerLoop.onInput += OnInput;
            PlayerLoop.onFrameEnd += OnFrameEnd;
            printPending = true;
        }

        static void OnInput()
        {
            if (waitUntil >= 0)
            {
                if (Time.time < waitUntil)
                    return;
                waitUntil = -1;
                printPending = true;
                return;
            }
            if (commands.TryDequeue(out string line))
            {
                foreach (string command in line.Split(new[] { " ; " }, StringSplitOptions.RemoveEmptyEntries))
                    Execute(command.Trim());
                if (waitUntil < 0)
                    printPending = true;
            }
            else if (endOfInput)
                PlayerLoop.RequestQuit();
        }

        static void OnFrameEnd()
        {
            if (!printPending)
                return;
            printPending = false;
            output.Write(Screen());
            output.Flush();
        }

        public static void Execute(string command)
        {
            string[] words = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            output.WriteLine("> " + command);
            try
            {
                switch (words[0])
                {
                    case "click":
                        Click(Arg(words, 1) + (words.Length > 2 ? " " + words[2] : ""));
                        break;
                    case "type":
                        // Only the text property is set; in Unity, typing into a field and leaving
                        // it also raises onEndEdit, which setting text does not.
                        TMP_InputField field = Find<TMP_InputField>(Arg(words, 1));
                        if (field == null)
                            output.WriteLine("no input field " + words[1]);
                        else
                            field.text = words.Length > 2 ? words[2] : "";
                        break;
                    case "key":
                        foreach (string name in command.Split(' ').Skip(1).Where(w => w != ""))
                            if (Enum.TryParse(name, true, out Key key))
                                Keyboard.current.Press(key);
                            else
                                output.WriteLine("no key " + name);
                        break;
                    case "link":
                        ClickLink(Arg(words, 1), words.Length > 2 ? int.Parse(words[2]) : 1);
                        break;
                    case "wait":
                        waitUntil = Time.time + float.Parse(Arg(words, 1), CultureInfo.InvariantCulture);
                        break;
                    case "focus":
                        bool focus = Arg(words, 1) != "off";
                        foreach (GameObject go in GameObject.all.ToArray())
                            if (go && go.activeInHierarchy)
                                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                                    if (mb.isActiveAndEnabled)
                                        Lifecycle.Call(mb, "OnApplicationFocus", focus);
                        break;
                    case "screen":
                        break;
                    case "quit":
                        Application.Quit();
                        break;
                    default:
                        output.WriteLine(Help);
                        break;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static string Arg(string[] words, int i)
        {
            if (words.Length <= i)
                throw new ArgumentException("missing argument: " + Help);
            return words[i];
        }

        static void Click(string name)
        {
            // The named button is clicked even if another object covers it or a parent CanvasGroup
            // blocks raycasts; in Unity a click reaches only what the pointer's raycast hits
            // first.
            Button button = Find<Button>(name);
            if (button == null)
                output.WriteLine("no button " + name + " on the screen");
            else if (!button.IsInteractable())
                output.WriteLine(name + " is greyed out");
            else
                button.onClick.Invoke();
        }

        static void ClickLink(string name, int number)
        {
            TMP_Text text = Find<TMP_Text>(name);
            if (text == null || number < 1 || number > text.textInfo.linkCount)
            {
                output.WriteLine("no link " + number + " in " + name);
                return;
            }
            TMP_TextUtilities.ClickLink(text, number - 1);
            try
            {
                // Only handlers on the text's own object get the click, whereas Unity's event
                // system passes it up to the nearest parent with a handler when the text has none.
                foreach (IPointerClickHandler handler in text.GetComponents<IPointerClickHandler>())
                    handler.OnPointerClick(new PointerEventData(EventSystem.current));
            }
            finally
            {
                TMP_TextUtilities.ClickLink(null, -1);
            }
        }

        // The objects as drawn, back to front: roots in the order made, then their children in order (a group at alpha 0 is not seen).
        static IEnumerable<GameObject> Drawn()
        {
            var stack = new Stack<GameObject>(GameObject.all.Where(go => go && go.transform.parent == null).Reverse());
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                CanvasGroup group = go ? go.GetComponent<CanvasGroup>() : null;
                // A CanvasGroup at alpha 0 hides its subtree from lookups and clicks here, while
                // in Unity such a group still takes clicks as long as blocksRaycasts is on.
                if (!go || !go.activeSelf || group != null && group.alpha == 0f)
                    continue;
                yield return go;
                for (int i = go.transform.childCount - 1; i >= 0; i--)
                    stack.Push(go.transform.GetChild(i).gameObject);
            }
        }

        static string PathOf(GameObject go)
        {
            return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
        }

        // The front-most active object with that component whose name, or the end of whose path, is the name given.
        static T Find<T>(string name) where T : Component
        {
            return Drawn().Where(go => go.name == name || PathOf(go).EndsWith("/" + name)).Select(go => go.GetComponent<T>()).LastOrDefault(c => c != null);
        }

        public static string Screen()
        {
            var sb = new StringBuilder("==== screen ====\n");
            var shown = new HashSet<TMP_Text>();
            foreach (GameObject go in Drawn())
            {
                Button button = go.GetComponent<Button>();
                TMP_InputField field = go.GetComponent<TMP_InputField>();
                if (button != null)
                {
                    TMP_Text label = go.GetComponentInChildren<TMP_Text>();
                    string caption = label != null ? label.GetParsedText().Replace("\n", " ") : "";
                    if (label != null)
                        shown.Add(label);
                    sb.Append("[" + go.name + "] " + caption + (button.IsInteractable() ? "" : " (greyed)")).Append('\n');
                }
                else if (field != null)
                    sb.Append(go.name + ": input \"" + field.text + "\"\n");
                else
                    foreach (TMP_Text text in go.GetComponents<TMP_Text>())
                        if (!shown.Contains(text) && text.enabled && text.GetParsedText().Trim() != "")
                            sb.Append(go.name + ": " + text.GetParsedText().Trim().Replace("\n", "\n    ")).Append('\n');
            }
            return sb.Append("================\n").ToString();
        }
    }
}
