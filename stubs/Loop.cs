// Stand-in for Unity: the frame driver (StandIn), Time, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // Stand-in only: the host program advances the world frame by frame.
    public static class StandIn
    {
        internal static readonly List<(Object obj, double due)> doomed = new List<(Object, double)>();
        const double Eps = 1e-6;

        public static void Step(float deltaTime = 0.02f)
        {
            Time.frameCount++;
            Time.now += deltaTime;
            Each(null);
            Time.inFixed = true;
            Time.deltaTime = Time.fixedDeltaTime;
            // Runs as many fixed steps as the elapsed time needs; Unity caps a frame's catch-up
            // with Time.maximumDeltaTime.
            while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + Eps)
            {
                Time.fixedNow += Time.fixedDeltaTime;
                Each("FixedUpdate");
                Physics.Step();
                Coroutine.Resume(true);
            }
            Time.inFixed = false;
            Time.deltaTime = deltaTime;
            // No LateUpdate is sent afterwards, unlike Unity's frame.
            Each("Update");
            Coroutine.Resume(false);
            List<(Object obj, double due)> due;
            do
            {
                due = doomed.FindAll(d => d.due <= Time.now + Eps);
                doomed.RemoveAll(d => d.due <= Time.now + Eps);
                foreach (var d in due) Object.DestroyNow(d.obj);
            } while (due.Count > 0);
        }

        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            for (int i = (int)Math.Round(seconds / deltaTime); i > 0; i--) Step(deltaTime);
        }

        // Destroys every object at once (no messages) and resets Time and the scene name.
        public static void Reset()
        {
            foreach (var g in GameObject.all)
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            GameObject.all.Clear();
            MonoBehaviour.all.Clear();
            Coroutine.running.Clear();
            doomed.Clear();
            Time.now = Time.fixedNow = 0;
            Time.frameCount = 0;
            Time.deltaTime = 0.02f;
            SceneManagement.SceneManager.sceneName = "";
        }

        // Start for behaviours that have not had it, then the message (if any) on each active and enabled one.
        static void Each(string message)
        {
            foreach (var b in MonoBehaviour.all.ToArray())
            {
                if (b.isOn) b.EnsureStart();
                if (b.isOn && message != null) b.Call(message);
            }
        }
    }

    public static class Time
    {
        internal static double now, fixedNow;
        internal static bool inFixed;
        internal static double Now => inFixed ? fixedNow : now;
        public static float time => (float)Now;
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float seconds;
        double end = -1;
        public WaitForSecondsRealtime(float time) { seconds = time; }
        // Timed from the first check after each yield, so the object can be yielded again.
        public override bool keepWaiting
        {
            get
            {
                // Timed on the stepped game clock, not on wall-clock time as in Unity.
                if (end < 0) end = Time.now + seconds;
                if (Time.now + 1e-6 < end) return true;
                end = -1;
                return false;
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        object wait;
        double until;
        int frame;

        internal void Next()
        {
            try
            {
                if (!routine.MoveNext()) { done = true; return; }
            }
            catch (Exception e) { Debug.LogError(e); done = true; return; }
            wait = routine.Current;
            frame = Time.frameCount;
            // A yielded Coroutine or IEnumerator is not waited on; like null, it resumes the next
            // frame, while Unity waits for it to finish.
            if (wait is WaitForSeconds w) until = Time.Now + w.seconds;
            else if (wait is CustomYieldInstruction y) _ = y.keepWaiting;
        }

        // In a fixed step: those waiting for it; else anything else, from the next frame on, once its wait is over.
        bool Ready(bool fixedStep) => fixedStep ? wait is WaitForFixedUpdate
            : !(wait is WaitForFixedUpdate) && Time.frameCount > frame
              && (wait is WaitForSeconds ? Time.Now + 1e-6 >= until : !(wait is CustomYieldInstruction y) || !y.keepWaiting);

        internal static void Resume(bool fixedStep)
        {
            foreach (var c in running.ToArray()) if (!c.done && c.Ready(fixedStep)) c.Next();
            running.RemoveAll(c => c.done);
        }
    }
}
