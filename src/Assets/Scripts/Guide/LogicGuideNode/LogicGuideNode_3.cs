/*
 * Asks the player to select six board cells in a fixed order and moves the guide panel's arrow to
 * each one. Only a Select on the expected cell advances the node; other cells and operations are
 * ignored. After all six, the node ends, and BeforeEnd closes the panel and stores HasFinishGuide
 * as true.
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
    public class LogicGuideNode_3 : GuideNodeBase
    {
        /// <summary>
        /// Cells to select, in order. With Grid's nine columns, 38 is column 2, row 4, and 29 is
        /// column 2, row 3.
        /// </summary>
        private List<int> gridIndexList = new List<int>();

        private GuidePanel guidePanel;
        private int step;
        public override void Start()
        {

            // Cleared first, so a repeated Start does not append a second copy of the six indices.
            gridIndexList.Clear();
            gridIndexList.Add(38);
            gridIndexList.Add(29);
            gridIndexList.Add(47);
            gridIndexList.Add(39);
            gridIndexList.Add(40);
            gridIndexList.Add(41);
            TSingleton<EventManager>.Instance.RegisterEventHandler<System.Action<int, GridOp, Assets.Scripts.Logic.Color>>(Core.Events.EventType.UI_SendGridOp, OnReceiveGridOp);

            GameObject guidePanelObj = TSingleton<UIManager>.Instance.GetOpenUI("GuidePanel");
            guidePanel = guidePanelObj.GetComponent<BaseUI>() as GuidePanel;
            guidePanel.OnThirdStep();
            step = 0;
            guidePanel.MoveArrowToGrid(gridIndexList[step]);
        }

        protected override void BeforeEnd()
        {
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<System.Action<int, GridOp, Assets.Scripts.Logic.Color>>(Core.Events.EventType.UI_SendGridOp, OnReceiveGridOp);
            guidePanel.Close(true);
            guidePanel = null;

            TSingleton<LocalDataManager>.Instance.WriteLocalData<bool>("HasFinishGuide", true, true);
        }

        /// <summary>
        /// Valid only while the node runs. After the sixth select, step equals the list count and
        /// the index is out of range.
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
                    guidePanel.MoveArrowToGrid(gridIndexList[step]);
                }
            }
        }
    }
}
