// Stands in for the Unity player: its frame loop, coroutines and yield instructions, Time, Application,
// Screen and Debug. Scripts run on the loop's thread, frame after frame, in the order Unity calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        public virtual float progress { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal object waitingFor;
        internal float resumeAt;
        internal int yieldedFrame;
        internal bool done, stopped;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Stop()
        {
            stopped = true;
            owner.coroutines.Remove(this);
        }
    }

    public static class PlayerLoop
    {
        internal static bool loading;
        internal static readonly List<GameObject> pendingActivation = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static bool quitRequested;
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;

        public static event Action onInput;
        public static event Action onFrameEnd;

        public static bool isRunning { get { return !quitRequested; } }

        // Builds a scene: objects made inside the call get their Awake/OnEnable once it returns, in the order made.
        public static void Load(Action build)
        {
            loading = true;
            try
            {
                build();
            }
            finally
            {
                loading = false;
            }
            GameObject[] made = pendingActivation.Distinct().ToArray();
            pendingActivation.Clear();
            foreach (GameObject go in made)
                if (go && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        Lifecycle.Activate(c);
        }

        internal static void Step(Coroutine co, object unused)
        {
            if (co.stopped || co.done)
                return;
            if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
            {
                co.Stop();
                return;
            }
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                co.Stop();
                return;
            }
            if (!more)
            {
                co.done = true;
                co.owner.coroutines.Remove(co);
                return;
            }
            object current = co.routine.Current;
            if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                current = co.owner.StartCoroutine(nested);
            co.waitingFor = current;
            co.yieldedFrame = Time.frameCount;
            if (current is WaitForSeconds wait)
                co.resumeAt = Time.time + wait.seconds;
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waitingFor;
            if (w is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame || Time.frameCount <= co.yieldedFrame)
                return false;
            switch (w)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= co.resumeAt;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (GameObject go in GameObject.all.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.coroutines.Count > 0)
                        foreach (Coroutine co in mb.coroutines.ToArray())
                            if (!co.stopped && !co.done && Ready(co, endOfFrame))
                                Step(co, null);
        }

        static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            foreach (GameObject go in GameObject.all.ToArray())
                if (go && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour mb && mb && mb.enabled && mb.awoken && go.activeInHierarchy)
                            yield return mb;
        }

        public static void RunFrame()
        {
            double now = clock.Elapsed.TotalSeconds;
            Time.deltaTime = (float)Math.Min(now - lastFrame, 0.333);
            lastFrame = now;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            InputSystem.Keyboard.current.NextFrame();
            onInput?.Invoke();

            foreach (MonoBehaviour mb in LiveBehaviours())
                if (!mb.started)
                {
                    mb.started = true;
                    Lifecycle.Call(mb, "Start");
                }
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (mb.started && mb.isActiveAndEnabled)
                    Lifecycle.Call(mb, "Update");
            RunCoroutines(false);
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (mb.started && mb.isActiveAndEnabled)
                    Lifecycle.Call(mb, "LateUpdate");
            DestroyPending();
            RunCoroutines(true);
            DestroyPending();
            onFrameEnd?.Invoke();
        }

        // As in Unity, objects destroyed during the frame are gone before it is drawn.
        static void DestroyPending()
        {
            foreach (Object o in pendingDestroy.ToArray())
                Object.DestroyImmediate(o);
            pendingDestroy.Clear();
        }

        // Runs frames at Application.targetFrameRate until the application quits.
        public static void Run()
        {
            while (!quitRequested)
            {
                RunFrame();
                int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
                double wait = 1.0 / rate - (clock.Elapsed.TotalSeconds - lastFrame);
                if (wait > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
            Shutdown();
        }

        // Runs frames as fast as they come until the condition holds; false when the time runs out first.
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > timeoutSeconds || quitRequested)
                    return condition();
                RunFrame();
                Thread.Sleep(1);
            }
            return true;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !quitRequested; i++)
            {
                RunFrame();
                Thread.Sleep(1);
            }
        }

        internal static void RequestQuit()
        {
            quitRequested = true;
        }

        // Unloads the scene: every object gets OnDisable and OnDestroy, as when the player closes.
        public static void Shutdown()
        {
            foreach (GameObject go in GameObject.all.ToArray().Reverse())
                if (go && go.transform.parent == null)
                    go.DestroyNow();
            GameObject.all.Clear();
            pendingDestroy.Clear();
            pendingActivation.Clear();
            quitRequested = false;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(object message, LogType type, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            try
            {
                Application.RaiseLog(text, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[log handler] " + e.Message);
            }
            Console.Error.WriteLine("[" + type + "] " + text + (type == LogType.Exception ? "\n" + stackTrace : ""));
        }

        /// <summary>
        /// Log and LogWarning pass an empty stack trace to logMessageReceived here, while Unity by
        /// default passes the script stack trace for these log types too.
        /// </summary>
        public static void Log(object message) { Write(message, LogType.Log, ""); }
        /// <summary>
        /// The context object is ignored in this stub; in Unity it links the message to that object
        /// in the Console.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(message, LogType.Warning, ""); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(message, LogType.Error, new StackTrace(1, true).ToString()); }
        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogException(Exception exception)
        {
            Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? "");
        }
    }

    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Func<bool> wantsToQuit;

        public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Rentavex_Data");
        public static string version { get; set; } = "0.0.0";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        public static SystemLanguage systemLanguage
        {
            get
            {
                string name = CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0];
                return Enum.TryParse(name, out SystemLanguage lang) ? lang : name == "Invariant" ? SystemLanguage.English : SystemLanguage.Unknown;
            }
        }

        internal static void RaiseLog(string text, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(text, stackTrace, type);
        }

        // The desktop's browser and file manager are not here: the address is printed.
        public static void OpenURL(string url)
        {
            Console.WriteLine("open " + url);
        }

        public static void Quit()
        {
            if (wantsToQuit != null)
                foreach (Func<bool> ask in wantsToQuit.GetInvocationList())
                    if (!ask())
                        return;
            PlayerLoop.RequestQuit();
        }

        public static void ResetEvents()
        {
            logMessageReceived = null;
            wantsToQuit = null;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 480;
        public static bool fullScreen { get; private set; }
        /// <summary>
        /// Always 1920 by 1080 in this stub, whereas Unity reports the display's actual current
        /// resolution.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080 }; } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The new size takes effect at once here, while Unity applies a resolution change only
            // after the current frame ends.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
    }

    public static class GUIUtility
    {
        static string buffer = "";

        // The desktop's clipboard is not here: it is kept in memory and printed when set.
        public static string systemCopyBuffer
        {
            get { return buffer; }
            set
            {
                buffer = value;
                Console.WriteLine("clipboard set (" + value.Length + " characters):\n" + value);
            }
        }
    }
}
