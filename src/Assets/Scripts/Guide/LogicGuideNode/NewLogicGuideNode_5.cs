/*
 * Runs the new fifth step on the GuidePanel that is already open: two sub steps advance on panel
 * clicks, and the third click ends the node. On ending, the node asks GuiderManager to send its
 * grid color data. BeforeEnd then sends Logic_StartGuideEliminate, stores HasFinishGuide as true,
 * unregisters the click handler and ends the step, leaving the panel open.
 */
using Core.Events;
using Assets.Scripts.utility.Singleton;
using Assets.Scripts.managers.timermgr;
using UnityEngine;
using Assets.Scripts.managers.uimgr;
using Assets.Scripts.panel.GuidePanel;
using Assets.Scripts.managers.localdatamgr;
using Assets.Scripts.managers.guidermgr;

namespace Assets.Scripts.Guide.LogicGuideNode
{
    public class NewLogicGuideNode_5 : GuideNodeBase
    {
        private GuidePanel guidePanel;
        private int step;

        private uint curDelayFuncId;

        public override void Start()
        {
            step = 0;

            TSingleton<EventManager>.Instance.RegisterEventHandler<System.Action>(Core.Events.EventType.Logic_OnClickGuidePanel, OnClickGuidePanel);

            GameObject guidePanelObj = TSingleton<UIManager>.Instance.GetOpenUI("GuidePanel");
            guidePanel = guidePanelObj.GetComponent<BaseUI>() as GuidePanel;
            guidePanel.OnNewFifthStepRoot();
            step++;
            guidePanel.SetNewFifthStepRootSubStep(step);
        }

        protected override void BeforeEnd()
        {
            TSingleton<EventManager>.Instance.SendEvent(Core.Events.EventType.Logic_StartGuideEliminate);
            TSingleton<LocalDataManager>.Instance.WriteLocalData<bool>("HasFinishGuide", true, true);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<System.Action>(Core.Events.EventType.Logic_OnClickGuidePanel, OnClickGuidePanel);
            TSingleton<TimerManager>.Instance.CancelDelayExec(curDelayFuncId);
            guidePanel.EndNewFifthStepRoot();
            guidePanel = null;
        }

        private void OnClickGuidePanel()
        {
            OnNextStep();
        }

        /// <summary>
        /// SetEnd runs before SendGridColorChange_Data, so IsEnd is already true during that call.
        /// Step 3 shows no sub step.
        /// </summary>
        private void OnNextStep()
        {
            step++;
            if (step > 2)
            {
                SetEnd();
                TSingleton<GuiderManager>.Instance.SendGridColorChange_Data();
                return;
            }
            guidePanel.SetNewFifthStepRootSubStep(step);
        }
    }
}
