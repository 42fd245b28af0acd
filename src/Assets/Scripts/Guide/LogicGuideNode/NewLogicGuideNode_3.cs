/*
 * Runs the new third step on the GuidePanel that is already open: it shows sub step 1 in Start and
 * advances on each panel click. The second click shows sub step 2, and the third click ends the
 * node. BeforeEnd ends the step on the panel, drops the reference and unregisters the click
 * handler.
 */
using Assets.Scripts.utility.Singleton;
using Assets.Scripts.managers.timermgr;
using UnityEngine;
using Core.Events;
using Assets.Scripts.managers.uimgr;
using Assets.Scripts.panel.GuidePanel;

namespace Assets.Scripts.Guide.LogicGuideNode
{
    public class NewLogicGuideNode_3 : GuideNodeBase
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
            guidePanel.OnNewThirdStepRoot();
            step++;
            guidePanel.SetNewThirdStepRootSubStep(step);
        }

        protected override void BeforeEnd()
        {
            guidePanel.EndNewThirdStepRoot();
            guidePanel = null;
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<System.Action>(Core.Events.EventType.Logic_OnClickGuidePanel, OnClickGuidePanel);
            TSingleton<TimerManager>.Instance.CancelDelayExec(curDelayFuncId);
        }

        private void OnClickGuidePanel()
        {
            OnNextStep();
        }

        /// <summary>
        /// Start leaves step at 1, and clicks raise it to 2 and then 3. At 3 the check step &gt; 2
        /// calls SetEnd without touching the panel.
        /// </summary>
        private void OnNextStep()
        {
            step++;
            Debug.Log("step = " + step);
            if (step > 2)
            {
                SetEnd();
                return;
            }
            guidePanel.SetNewThirdStepRootSubStep(step);
        }
    }
}
