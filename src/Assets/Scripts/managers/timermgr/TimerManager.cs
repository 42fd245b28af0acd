/*
 * Queues delayed calls and returns an id for each. CancelDelayExec removes entries by that id.
 * Update subtracts the elapsed milliseconds, or one per frame, from every entry. When an entry's
 * remainder reaches zero or below, Update removes it and calls it with its saved arguments.
 * Destroy drops all pending calls.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.utility.CommonInterface;
using Assets.Scripts.utility.Singleton;
using UnityEngine;

namespace Assets.Scripts.managers.timermgr
{
    /// <summary>
    /// Delayed calls, counted down in Update on scaled time or in frames. A call added during
    /// Update is first counted at the next Update.
    /// </summary>
    public class TimerManager : TSingleton<TimerManager>, IManager, IInit, IUpdate, IDestroy
    {
        private class DelayExec
        {
            public uint id;
            public bool byFrame;
            public float remain;
            public Action<object[]> func;
            public object[] param;
            public bool isDone;
        }

        private List<DelayExec> delayExecList = new List<DelayExec>();
        /// <summary>
        /// The first id handed out is 1.
        /// </summary>
        private uint lastId;

        private TimerManager()
        {
        }

        public void Init()
        {
        }

        public void Destroy()
        {
            delayExecList.Clear();
        }

        public uint DelayExecByMs(float ms, Action<object[]> f, params object[] p)
        {
            return Add(false, ms, f, p);
        }

        public uint DelayExecByFrame(int frames, Action<object[]> f, params object[] p)
        {
            return Add(true, frames, f, p);
        }

        public void CancelDelayExec(uint id)
        {
            for (int i = delayExecList.Count - 1; i >= 0; i--)
            {
                if (delayExecList[i].id == id)
                {
                    // Marked done so that, if a callback cancels it during Update, Update's
                    // snapshot skips it too.
                    delayExecList[i].isDone = true;
                    delayExecList.RemoveAt(i);
                }
            }
        }

        public void Update()
        {
            // Time.deltaTime is scaled seconds, e.g. about 16.7 ms at 60 fps.
            float deltaMs = Time.deltaTime * 1000f;
            // Callbacks may add or cancel entries while this loop walks the snapshot.
            DelayExec[] current = delayExecList.ToArray();
            foreach (DelayExec exec in current)
            {
                if (exec.isDone)
                {
                    continue;
                }
                // At 60 fps a 40 ms delay goes 40 → 23.3 → 6.7 → -10 and fires on the third
                // Update. A frame count of 1, 0 or less fires on the first Update, never at once.
                exec.remain -= exec.byFrame ? 1 : deltaMs;
                if (exec.remain > 0)
                {
                    continue;
                }
                exec.isDone = true;
                delayExecList.Remove(exec);
                // A throwing callback is logged and the remaining entries are still processed.
                try
                {
                    exec.func?.Invoke(exec.param);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private uint Add(bool byFrame, float remain, Action<object[]> f, object[] p)
        {
            lastId++;
            delayExecList.Add(new DelayExec { id = lastId, byFrame = byFrame, remain = remain, func = f, param = p });
            return lastId;
        }
    }
}
