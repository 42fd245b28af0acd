/*
 * Runs the tutorial guide as a fixed sequence of step objects that are built once from a
 * registered type list. OnAllManagerInit subscribes to the start, restart and grid-colour events,
 * then creates the steps. Init must run before it, because that is where the list is created. Each
 * Update either advances past a finished step or ticks the current one. Other game code asks the
 * manager whether a grid tap is correct or whether scoring should pause, and it relays the latest
 * colour-change data back out as an eliminate event.
 */
using Assets.Scripts.Guide;
using Assets.Scripts.Guide.LogicGuideNode;
using Assets.Scripts.Logic;
using Assets.Scripts.utility.CommonInterface;
using Assets.Scripts.utility.Singleton;
using Core.Events;
using System;
using System.Collections.Generic;
using UnityEngine;
using EventType = Core.Events.EventType;
namespace Assets.Scripts.managers.guidermgr
{
    public class GuiderManager : TSingleton<GuiderManager>,IManager,IInit,IUpdate,IDestroy,IOnAllManagerInit,IBeforeAllManagerDestroy
    {
        /// <summary>
        /// Holds the guide steps in play order, appended once by RegisterLogicGuideNode; Update
        /// walks through it with curGuideNodeIndex.
        /// </summary>
        private List<GuideNodeBase> guideNodeList;
        private bool isInGuide;
        /// <summary>
        /// A value of -1 means no step is active; otherwise it indexes guideNodeList.
        /// CheckIsStopGuideCalculateScore and CheckIsClickCorrect test this field rather than
        /// isInGuide.
        /// </summary>
        private int curGuideNodeIndex;
        /// <summary>
        /// Holds the most recent grid colour data from the UI event until SendGridColorChange_Data
        /// forwards it; it stays null until the first event arrives.
        /// </summary>
        private List<ColorArea> clear_data;
        private GuiderManager()
        {}

        public void BeforeAllManagerDestroy()
        {
            EventManager.Instance.UnRegisterEventHandler<Action>(EventType.Logic_StartGuide, OnStartGuide);
            EventManager.Instance.UnRegisterEventHandler<Action>(EventType.Logic_REStartGuide, OnReStartGuide);
            EventManager.Instance.UnRegisterEventHandler<Action<List<ColorArea>>>(EventType.UI_OnGridColorChange_Data, OnGridColorChange_Data);
        }

        public void Destroy()
        {
            guideNodeList.Clear();
            isInGuide = false;
            curGuideNodeIndex = -1;
        }

        public void Init()
        {
            guideNodeList = new List<GuideNodeBase>();
            isInGuide = false;
            curGuideNodeIndex = -1;
        }

        public void OnAllManagerInit()
        {
            EventManager.Instance.RegisterEventHandler<Action>(EventType.Logic_StartGuide, OnStartGuide);
            EventManager.Instance.RegisterEventHandler<Action>(EventType.Logic_REStartGuide, OnReStartGuide);
            EventManager.Instance.RegisterEventHandler<Action<List<ColorArea>>>(EventType.UI_OnGridColorChange_Data, OnGridColorChange_Data);
            // Relies on Init having already created guideNodeList, because the steps are appended
            // to it.
            RegisterLogicGuideNode();
        }
        private void RegisterLogicGuideNode()
        {
            // Each listed type is created through its parameterless constructor, and the list
            // order becomes the order in which the steps play.
            foreach (var type in LogicGuideNodeRegisterInfo.LogicGuideNodeClsNameList)
            {
                GuideNodeBase node = Activator.CreateInstance(type) as GuideNodeBase;
                guideNodeList.Add(node);
            }
        }
        public void Update()
        {
            if (!isInGuide || curGuideNodeIndex <= -1)
            {
                return;
            }
            try
            {
                // When a step reports IsEnd, the manager calls End, advances the index and Starts
                // the next step in the same frame; that step's own Update first runs on the
                // following frame. With three steps, ending step 2 moves the index to 3, which
                // equals Count, so the guide stops and the index resets to -1.
                if (guideNodeList[curGuideNodeIndex].IsEnd())
                {
                    guideNodeList[curGuideNodeIndex].End();
                    curGuideNodeIndex++;
                    if (curGuideNodeIndex >= guideNodeList.Count)
                    {
                        isInGuide = false;
                        curGuideNodeIndex = -1;
                    }
                    else
                    {
                        guideNodeList[curGuideNodeIndex].Start();
                    }
                }
                else
                {
                    guideNodeList[curGuideNodeIndex].Update();
                }
            }
            catch (Exception e)
            {
                // An exception from a step is logged rather than propagated, so the manager's
                // caller keeps running.
                Debug.LogException(e);
            }
        }
        private void OnStartGuide()
        {
            if (isInGuide)
            {
                Debug.LogWarning("Already in Guide!");
                return;
            }
            // With no registered steps the event is ignored and isInGuide stays false.
            if (guideNodeList.Count <= 0)
            {
                return;
            }
            isInGuide = true;
            curGuideNodeIndex = 0;
            guideNodeList[curGuideNodeIndex].Start();
        }
        public void OnReStartGuide()
        {
            if (isInGuide)
            {
                Debug.LogWarning("Already in Guide!");
                return;
            }
            if (guideNodeList.Count <= 0)
            {
                return;
            }
            isInGuide = true;
            curGuideNodeIndex = 0;
            // Unlike OnStartGuide, every step is reset through ReEnd before the first one starts.
            for(int i = 0;i < guideNodeList.Count; i++)
            {
                guideNodeList[i].ReEnd();
            }
            guideNodeList[curGuideNodeIndex].Start();
        }

        public bool GetIsInGuide()
        {
            return isInGuide;
        }
        /// <summary>
        /// Returns true only while the active step is a NewLogicGuideNode_4 and its
        /// ComparedStep(12) holds; any other step, or no active step, gives false.
        /// </summary>
        public bool CheckIsStopGuideCalculateScore()
        {
            if(curGuideNodeIndex == -1)
            {
                return false;
            }
            if (guideNodeList[curGuideNodeIndex] is NewLogicGuideNode_4 lg4)
            {
                return lg4.ComparedStep(12);
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Compares the tapped grid with the index the active step expects. A NewLogicGuideNode_2
        /// is checked only until it reports IsEnd, and with no active step the result is false.
        /// </summary>
        public bool CheckIsClickCorrect(int gridIndex)
        {
            if (curGuideNodeIndex != -1)
            {
                if(guideNodeList[curGuideNodeIndex] is NewLogicGuideNode_2 lg2 && !lg2.IsEnd())
                {
                    return lg2.GetCurNeedClickGridIndex() == gridIndex;
                }
                else if(guideNodeList[curGuideNodeIndex] is NewLogicGuideNode_4 lg4)
                {
                    return lg4.GetCurNeedClickGridIndex() == gridIndex;
                }
            }
            return false;
        }
        private void OnGridColorChange_Data(List<ColorArea> data)
        {
            clear_data = data;
        }
        /// <summary>
        /// Sends whatever data was last stored, which is null if no colour change has arrived yet.
        /// </summary>
        public void SendGridColorChange_Data()
        {
            EventManager.Instance.SendEvent(EventType.Logic_StartGuideEliminate, clear_data);
        }
    }
}
