/*
 * Advances the guide panel's second step through five sub steps, either on a panel click or
 * automatically every 5000 ms. It looks up GuidePanel with GetOpenUI rather than opening it, so
 * the panel must already be open. One delay id is kept so the pending timer can be cancelled on a
 * click or when the node ends.
 */
using Assets.Scripts.utility.Singleton;
using Assets.Scripts.managers.timermgr;
using UnityEngine;
using Core.Events;
using Assets.Scripts.managers.uimgr;
using Assets.Scripts.panel.GuidePanel;

namespace Assets.Scripts.Guide.LogicGuideNode
{
    public class LogicGuideNode_2 : GuideNodeBase
    {
        private GuidePanel guidePanel;
        private int step;

        /// <summary>
        /// Id of the single pending auto-advance delay. It is replaced whenever a new delay is
        /// scheduled, and BeforeEnd cancels the latest one.
        /// </summary>
        private uint curDelayFuncId;

        public override void Start()
        {
            step = 0;

            TSingleton<EventManager>.Instance.RegisterEventHandler<System.Action>(Core.Events.EventType.Logic_OnClickGuidePanel, OnClickGuidePanel);

            GameObject guidePanelObj = TSingleton<UIManager>.Instance.GetOpenUI("GuidePanel");
            guidePanel = guidePanelObj.GetComponent<BaseUI>() as GuidePanel;
            guidePanel.OnSecondStep();
            step++;
            guidePanel.SetSecondStepSubStep(step);

            curDelayFuncId = TSingleton<TimerManager>.Instance.DelayExecByMs(5000, AutoRunNext);
        }

        protected override void BeforeEnd()
        {
            guidePanel.EndSecondStep();
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<System.Action>(Core.Events.EventType.Logic_OnClickGuidePanel, OnClickGuidePanel);
            TSingleton<TimerManager>.Instance.CancelDelayExec(curDelayFuncId);
        }

        /// <summary>
        /// Restarts the 5000 ms countdown, so a click gives the next sub step its full time.
        /// </summary>
        private void OnClickGuidePanel()
        {
            TSingleton<TimerManager>.Instance.CancelDelayExec(curDelayFuncId);
            curDelayFuncId = TSingleton<TimerManager>.Instance.DelayExecByMs(5000, AutoRunNext);
            OnNextStep();
        }
        private void AutoRunNext(object[] p)
        {
            Debug.Log("AutoRunNext");
            OnNextStep();
            // Step starts at 1, so the fifth advance makes step 6, which ends the node; after that
            // no new delay is scheduled.
            if (!IsEnd())
            {
                curDelayFuncId = TSingleton<TimerManager>.Instance.DelayExecByMs(5000, AutoRunNext);
            }
        }

        private void OnNextStep()
        {
            step++;
            if (step > 5)
            {
                SetEnd();
                return;
            }
            guidePanel.SetSecondStepSubStep(step);
        }
    }
}
