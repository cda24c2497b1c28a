// Plain stand-in for More Effective Coroutines (MEC), written for this project.
// Coroutines are independent of GameObjects (they survive scene loads). RunCoroutine runs to the first yield at once;
// after that each coroutine advances once per Stubs.Engine.Frame. A yielded value is the local time to resume at:
// 0 (or any past time) means the next frame, Timing.WaitForSeconds(s) means s seconds from now, and
// Timing.WaitUntilDone(handle) waits until that coroutine has ended.
using System;
using System.Collections.Generic;

namespace MEC {
    public struct CoroutineHandle {
        internal readonly int id;

        internal CoroutineHandle(int id) {
            this.id = id;
        }
    }

    public static class Timing {
        private sealed class Routine {
            internal int id;
            internal IEnumerator<float> body;
            internal double resumeAt;
            internal int waitingFor;           // id of the coroutine this one waits on, 0 for none
            internal int lastTick;             // tick in which it last ran, so it runs at most once per frame
            internal bool done;
        }

        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly HashSet<int> running = new HashSet<int>();
        private static Routine current;
        private static double localTime;
        private static int tick;
        private static int nextId;
        private static bool hooked;
        private static bool inTick;

        // Local time of the frame being run: Engine.Frame comes at the end of a frame, so between two Frame events
        // the current frame's deltaTime is already part of "now".
        private static double Now {
            get { return inTick ? localTime : localTime + UnityEngine.Time.deltaTime; }
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine) {
            if (!hooked) {
                Stubs.Engine.Frame += Tick;
                hooked = true;
            }
            // Its first step belongs to the current frame, so this frame's Tick must not run it again.
            var r = new Routine { id = ++nextId, body = coroutine, lastTick = inTick ? tick : tick + 1 };
            routines.Add(r);
            running.Add(r.id);
            Step(r);
            return new CoroutineHandle(r.id);
        }

        /// <summary>Yield this to wait the given seconds.</summary>
        public static float WaitForSeconds(float waitTime) {
            return (float)(Now + waitTime);
        }

        /// <summary>Yield this (from inside a coroutine) to wait until the other coroutine has ended.</summary>
        public static float WaitUntilDone(CoroutineHandle otherCoroutine) {
            current.waitingFor = otherCoroutine.id;
            return float.NaN;
        }

        /// <summary>Drops every coroutine and restarts local time (for Engine.Reset, which has cleared the Frame event).</summary>
        internal static void Reset() {
            routines.Clear();
            running.Clear();
            current = null;
            localTime = 0.0;
            inTick = false;
            hooked = false;
        }

        private static void Tick(float dt) {
            tick++;
            localTime += dt;
            inTick = true;
            try {
                RunDue();
            } finally {
                inTick = false;
            }
            routines.RemoveAll(r => r.done);
        }

        // Passes repeat so that a coroutine waiting on one that ended later in the list resumes in the same frame;
        // each coroutine still runs at most once per frame.
        private static void RunDue() {
            bool ran = true;
            while (ran) {
                ran = false;
                foreach (Routine r in routines.ToArray()) {
                    if (r.done || r.lastTick == tick) continue;
                    if (r.waitingFor != 0) {
                        if (running.Contains(r.waitingFor)) continue;
                        r.waitingFor = 0;
                    } else if (localTime + 1e-5 < r.resumeAt) {
                        continue;
                    }
                    r.lastTick = tick;
                    Step(r);
                    ran = true;
                }
            }
        }

        private static void Step(Routine r) {
            Routine outer = current;
            current = r;
            bool more;
            try {
                more = r.body.MoveNext();
            } catch (Exception e) {
                // MEC logs an exception thrown by a coroutine and ends that coroutine.
                Stubs.Engine.Write("Exception in MEC coroutine: " + e);
                more = false;
            } finally {
                current = outer;
            }
            if (!more) {
                r.done = true;
                running.Remove(r.id);
                return;
            }
            float value = r.body.Current;
            r.resumeAt = float.IsNaN(value) ? 0.0 : value;
        }
    }
}
