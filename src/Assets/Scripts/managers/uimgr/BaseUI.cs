using System;
using System.Collections.Generic;
using Assets.Scripts.managers.timermgr;
using Assets.Scripts.utility.Singleton;
using UnityEngine;

namespace Assets.Scripts.managers.uimgr
{
    public class BaseUI : MonoBehaviour
    {
        // The name the panel was opened with; UIManager sets it.
        internal string uiName;
        private List<uint> delayExecIdList = new List<uint>();

        public virtual void OnUICreate()
        {
        }

        public virtual void OnUIOpen(params object[] p)
        {
        }

        /// <summary>
        /// Destroys the panel, or with autoDestroy false only hides it.
        /// </summary>
        public virtual void Close(bool autoDestroy = true)
        {
            TSingleton<UIManager>.Instance.OnUIClose(this);
            foreach (uint id in delayExecIdList)
            {
                TSingleton<TimerManager>.Instance.CancelDelayExec(id);
            }
            delayExecIdList.Clear();
            if (autoDestroy)
            {
                Destroy(gameObject);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        protected virtual void Update()
        {
        }

        /// <summary>
        /// Like TimerManager.DelayExecByMs, but the call is dropped when the panel closes.
        /// </summary>
        protected void DelayExecByMs(float ms, Action<object[]> f)
        {
            uint id = 0;
            id = TSingleton<TimerManager>.Instance.DelayExecByMs(ms, (object[] p) =>
            {
                delayExecIdList.Remove(id);
                f(p);
            });
            delayExecIdList.Add(id);
        }
    }
}
