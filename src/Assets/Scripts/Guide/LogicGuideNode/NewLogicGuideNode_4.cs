/*
 * Guides the new fourth step: twelve cells must be selected in a fixed order, and the panel's
 * arrow moves to each next cell. Only a Select on the expected cell counts. ComparedStep lets
 * other code check how many cells have been selected so far. BeforeEnd unregisters the handler and
 * ends the step without closing the panel.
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
    public class NewLogicGuideNode_4 : GuideNodeBase
    {
        /// <summary>
        /// Cells in order. With nine columns, 39, 30 and 48 all sit in column 3, at rows 4, 3 and
        /// 5.
        /// </summary>
        private List<int> gridIndexList = new List<int>();

        private GuidePanel guidePanel;
        private int step;
        public override void Start()
        {

            gridIndexList.Clear();
            gridIndexList.Add(39);
            gridIndexList.Add(30);
            gridIndexList.Add(48);
            gridIndexList.Add(57);
            gridIndexList.Add(56);
            gridIndexList.Add(58);
            gridIndexList.Add(40);
            gridIndexList.Add(31);
            gridIndexList.Add(49);
            gridIndexList.Add(32);
            gridIndexList.Add(23);
            gridIndexList.Add(14);
            TSingleton<EventManager>.Instance.RegisterEventHandler<System.Action<int, GridOp, Assets.Scripts.Logic.Color>>(Core.Events.EventType.UI_SendGridOp, OnReceiveGridOp);

            GameObject guidePanelObj = TSingleton<UIManager>.Instance.GetOpenUI("GuidePanel");
            guidePanel = guidePanelObj.GetComponent<BaseUI>() as GuidePanel;
            guidePanel.OnNewFourthStepRoot();
            step = 0;
            guidePanel.NewMoveArrowToGrid(gridIndexList[step]);
        }

        protected override void BeforeEnd()
        {
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<System.Action<int, GridOp, Assets.Scripts.Logic.Color>>(Core.Events.EventType.UI_SendGridOp, OnReceiveGridOp);
            guidePanel.EndNewFourthStepRoot();
            guidePanel = null;
        }

        /// <summary>
        /// Throws once all twelve cells are selected, because step then equals the list count.
        /// </summary>
        public int GetCurNeedClickGridIndex()
        {
            return gridIndexList[step];
        }
        
        private void OnReceiveGridOp(int gridIndex, GridOp op, Assets.Scripts.Logic.Color color)
        {
            if (op == GridOp.Select)
            {
                if (gridIndex == gridIndexList[step])
                {
                    step++;
                    if (step >= gridIndexList.Count)
                    {
                        SetEnd();
                        return;
                    }
                    guidePanel.NewMoveArrowToGrid(gridIndexList[step]);
                }
            }
        }

        /// <summary>
        /// step counts correct selects, so after selecting 39 and 30, ComparedStep(2) returns true.
        /// The log runs on every call.
        /// </summary>
        public bool ComparedStep(int num)
        {
            Debug.Log("新人4 setp = " + step);
            return step == num;
        }
    }
}
