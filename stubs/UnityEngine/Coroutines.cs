// Stand-in for the Unity engine: coroutines, yield instructions and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_root;
        internal string m_method;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        internal object m_wait;
        internal int m_waitFrame;
        internal double m_resumeAt;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>
    /// Here it derives from YieldInstruction, whereas Unity's WaitForSecondsRealtime is a
    /// CustomYieldInstruction with a keepWaiting property.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSecondsRealtime(float time) { m_Seconds = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
        public WaitForEndOfFrame() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_done;
        public bool isDone { get { return m_done; } }
        /// <summary>
        /// Progress here is only 0 or 1, with nothing in between; Unity reports partial progress
        /// while the operation runs.
        /// </summary>
        public float progress { get { return m_done ? 1f : 0f; } }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();

        internal sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public int frame;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (Object.IsNull(owner) || owner.m_go == null || !owner.m_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (Object.IsNull(owner) ? "null" : owner.name) + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_owner = owner, m_root = routine, m_method = method };
            co.m_stack.Push(routine);
            running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in running) if (co.m_owner == (object)owner && !co.m_done && match(co)) co.m_done = true;
        }

        // Runs the coroutine up to its next yield that waits.
        static void Advance(Coroutine co)
        {
            while (!co.m_done)
            {
                IEnumerator top = co.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { co.m_done = true; Host.Report(e); return; }
                if (co.m_done) return;
                if (!moved)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) { co.m_done = true; return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.m_stack.Push(nested); continue; }
                co.m_wait = y;
                co.m_waitFrame = Time.frameCount;
                if (y is WaitForSeconds ws) co.m_resumeAt = Time.s_time + ws.m_Seconds;
                else if (y is WaitForSecondsRealtime wr) co.m_resumeAt = Time.s_unscaledTime + wr.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.m_wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= co.m_waitFrame) return false;
            if (w is WaitForSeconds) return Time.s_time >= co.m_resumeAt;
            if (w is WaitForSecondsRealtime) return Time.s_unscaledTime >= co.m_resumeAt;
            if (w is Coroutine c) return c.m_done;
            if (w is WWW www) return www.isDone;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        // Resumes the coroutines whose waits are over (endOfFrame: those waiting for the end of the frame).
        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.m_done) continue;
                if (Object.IsNull(co.m_owner)) { co.m_done = true; continue; }
                if (co.m_owner.m_go.m_isPrefab || !Ready(co, endOfFrame)) continue;
                Advance(co);
            }
            running.RemoveAll(c => c.m_done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.s_time + time, frame = Time.frameCount });
        }

        internal static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (Object.IsNull(e.owner)) { invokes.Remove(e); continue; }
                if (Time.frameCount <= e.frame || Time.s_time < e.due) continue;
                invokes.Remove(e);
                MethodInfo m = null;
                for (Type t = e.owner.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(e.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called."); continue; }
                try { m.Invoke(e.owner, BindingFlags.DoNotWrapExceptions, null, null, null); }
                catch (Exception ex) { Host.Report(ex); }
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine co in running) co.m_done = true;
            running.Clear();
            invokes.Clear();
        }
    }
}
