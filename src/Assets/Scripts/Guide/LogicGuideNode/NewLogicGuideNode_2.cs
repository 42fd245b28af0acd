/*
 * Guides the new second step: the player selects six cells in order (20, 29, 38, 47, 19, 21), and
 * the panel's arrow follows. Each correct Select also updates the panel's sub step, and other
 * input is ignored. On end, the node removes its handler and ends the step but leaves the panel
 * open.
 */
using Core.Events;
using Assets.Scripts.managers.uimgr;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.utility.Singleton;
using Assets.Scripts.managers.localdatamgr;
using Assets.Scripts.panel.GuidePanel;
using Assets.Scripts.Logic;

namespace Assets.Scripts.Guide.LogicGuideNode
{
    public class NewLogicGuideNode_2 : GuideNodeBase
    {
        private List<int> gridIndexList = new List<int>();

        private GuidePanel guidePanel;
        private int step;
        public override void Start()
        {

            gridIndexList.Clear();
            gridIndexList.Add(20);
            gridIndexList.Add(29);
            gridIndexList.Add(38);
            gridIndexList.Add(47);
            gridIndexList.Add(19);
            gridIndexList.Add(21);
            TSingleton<EventManager>.Instance.RegisterEventHandler<System.Action<int, GridOp, Assets.Scripts.Logic.Color>>(Core.Events.EventType.UI_SendGridOp, OnReceiveGridOp);

            GameObject guidePanelObj = TSingleton<UIManager>.Instance.GetOpenUI("GuidePanel");
            guidePanel = guidePanelObj.GetComponent<BaseUI>() as GuidePanel;
            guidePanel.OnNewSecondStep();
            step = 0;
            guidePanel.NewMoveArrowToGrid(gridIndexList[step]);
        }

        protected override void BeforeEnd()
        {
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<System.Action<int, GridOp, Assets.Scripts.Logic.Color>>(Core.Events.EventType.UI_SendGridOp, OnReceiveGridOp);
            guidePanel.EndNewSecondStep();
            guidePanel = null;
        }

        /// <summary>
        /// Logs and returns the expected cell. After the last select, step equals the list count
        /// and indexing throws.
        /// </summary>
        public int GetCurNeedClickGridIndex()
        {
            Debug.Log("gridIndexList[step] = " + gridIndexList[step]);
            return gridIndexList[step];
        }
        
        private void OnReceiveGridOp(int gridIndex, GridOp op, Assets.Scripts.Logic.Color color)
        {
            if (op == GridOp.Select)
            {
                // A wrong cell leaves step unchanged, so the same cell stays expected.
                if (gridIndex == gridIndexList[step])
                {
                    step++;
                    // Called before the end check with step + 1, so the first correct select shows
                    // sub step 2 and the sixth passes 7.
                    guidePanel.SetNewSecondStep(step + 1);
                    if (step >= gridIndexList.Count)
                    {
                        SetEnd();
                        return;
                    }
                    guidePanel.NewMoveArrowToGrid(gridIndexList[step]);
                }
            }
        }
    }
}
