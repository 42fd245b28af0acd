/*
 * Opens the guide panel and steps its first step through two sub steps on panel clicks, then marks
 * the node ended. The click handler is registered in Start and removed in BeforeEnd, so clicks
 * after cleanup no longer advance it.
 */
using Core.Events;
using Assets.Scripts.utility.Singleton;
using Assets.Scripts.managers.uimgr;
using UnityEngine;
using Assets.Scripts.panel.GuidePanel;

namespace Assets.Scripts.Guide.LogicGuideNode
{
    public class LogicGuideNode_1 : GuideNodeBase
    {
        private GuidePanel guidePanel;
        private int step;
        public override void Start()
        {
            step = 0;

            TSingleton<EventManager>.Instance.RegisterEventHandler<System.Action>(Core.Events.EventType.Logic_OnClickGuidePanel, OnClickGuidePanel);

            GameObject guidePanelObj = TSingleton<UIManager>.Instance.OpenUI("GuidePanel");
            guidePanel = guidePanelObj.GetComponent<BaseUI>() as GuidePanel;
            guidePanel.OnFirstStep();
            step++;
            guidePanel.SetfirstStepRootSubStep(step);

            // Sent only after the panel and its first sub step are set up.
            TSingleton<EventManager>.Instance.SendEvent(Core.Events.EventType.Logic_InitChessboardForGuide);
        }


        protected override void BeforeEnd()
        {
            guidePanel.EndFirstStep();
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<System.Action>(Core.Events.EventType.Logic_OnClickGuidePanel, OnClickGuidePanel);
        }

        private void OnClickGuidePanel()
        {
            OnNextStep();
        }
        

        /// <summary>
        /// Start leaves step at 1. The first click shows sub step 2, and the second click makes
        /// step 3, which ends the node without updating the panel.
        /// </summary>
        private void OnNextStep()
        {
            step++;
            if (step > 2)
            {
                SetEnd();
                return;
            }
            guidePanel.SetfirstStepRootSubStep(step);
        }
    }
}
