/*
 * Steps the sixth step through four sub steps on panel clicks, and the fifth click ends the node.
 * Ending sends Ad_ShowBannerAdDelay with 0. BeforeEnd closes the whole GuidePanel, sends
 * Logic_StartGuideEliminate, stores HasFinishGuide as true and removes the click handler.
 */
using Assets.Scripts.managers.guidermgr;
using Assets.Scripts.managers.localdatamgr;
using Assets.Scripts.managers.timermgr;
using Assets.Scripts.managers.uimgr;
using Assets.Scripts.panel.GuidePanel;
using Assets.Scripts.utility.Singleton;
using Core.Events;
using UnityEngine;

namespace Assets.Scripts.Guide.LogicGuideNode
{
    public class NewLogicGuideNode_6 : GuideNodeBase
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
            guidePanel.OnNewSixthStepRoot();
            step++;
            guidePanel.SetNewSixthStepRootSubStep(step);
        }

        protected override void BeforeEnd()
        {
            // Closes the panel outright, unlike NewLogicGuideNode_2 to NewLogicGuideNode_5, which
            // only end their step and leave it open.
            guidePanel.Close(true);
            guidePanel = null;
            TSingleton<EventManager>.Instance.SendEvent(Core.Events.EventType.Logic_StartGuideEliminate);
            TSingleton<LocalDataManager>.Instance.WriteLocalData<bool>("HasFinishGuide", true, true);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<System.Action>(Core.Events.EventType.Logic_OnClickGuidePanel, OnClickGuidePanel);
            TSingleton<TimerManager>.Instance.CancelDelayExec(curDelayFuncId);
        }

        private void OnClickGuidePanel()
        {
            OnNextStep();
        }

        /// <summary>
        /// Start leaves step at 1. Clicks show sub steps 2, 3 and 4, and the fourth click makes
        /// step 5, which ends the node.
        /// </summary>
        private void OnNextStep()
        {
            step++;
            if (step > 4)
            {
                SetEnd();
                TSingleton<EventManager>.Instance.SendEvent(Core.Events.EventType.Ad_ShowBannerAdDelay, 0);
                return;
            }
            guidePanel.SetNewSixthStepRootSubStep(step);
        }
    }
}
