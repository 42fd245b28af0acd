using Assets.Scripts.managers.uimgr;
using Assets.Scripts.utility.CommonMethod;
using Assets.Scripts.utility.Singleton;
using Core.Events;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.managers.gamemgr;
using Ad;
using EventType = Core.Events.EventType;

namespace Assets.Scripts.panel.GuidePanel
{
    public class GuidePanel : BaseUI
    {
        private GameObject firstStepRoot;
        private GameObject secondStepRoot;
        private GameObject thirdStepRoot;
        private GameObject arrowObj;
        /// <summary>
        /// Cached MainPanel. It stays null until OnThirdStep or OnNewSecondStep runs, and both
        /// arrow methods dereference it.
        /// </summary>
        private Assets.Scripts.panel.MainPanel.MainPanel mainPanel;

        private GameObject NewSecondStepRoot;
        private GameObject NewThirdStepRoot;
        /// <summary>
        /// Arrow moved by NewMoveArrowToGrid. It starts as the arrow under NewSecondStep, and
        /// OnNewFourthStepRoot switches it to the one under NewFourthStep.
        /// </summary>
        private GameObject NewArrowObj;
        private GameObject NewFourthStepRoot;
        private GameObject NewFifthStepRoot;
        private GameObject NewSixthStepRoot;

        public override void OnUICreate()
        {
            // Roots must be found before InitUI, because InitUI looks up buttons beneath them.
            this.InitRoots();
            this.InitUI();
        }

        private void InitRoots()
        {
            // Every root starts hidden, so nothing shows until its On* method is called.
            this.firstStepRoot = CommonMethod.FindGameObjByName(base.gameObject, "FirstStep");
            this.firstStepRoot.SetActive(false);
            this.secondStepRoot = CommonMethod.FindGameObjByName(base.gameObject, "SecondStep");
            this.secondStepRoot.SetActive(false);
            this.thirdStepRoot = CommonMethod.FindGameObjByName(base.gameObject, "ThirdStep");
            this.thirdStepRoot.SetActive(false);
            // The arrow is looked up inside the third step's root, so MoveArrowToGrid moves that
            // one.
            this.arrowObj = CommonMethod.FindGameObjByName(this.thirdStepRoot, "arrow");

            this.NewSecondStepRoot = CommonMethod.FindGameObjByName(base.gameObject, "NewSecondStep");
            this.NewSecondStepRoot.SetActive(false);
            this.NewThirdStepRoot = CommonMethod.FindGameObjByName(base.gameObject, "NewThirdStep");
            this.NewThirdStepRoot.SetActive(false);
            this.NewFourthStepRoot = CommonMethod.FindGameObjByName(base.gameObject, "NewFourthStep");
            this.NewFourthStepRoot.SetActive(false);
            this.NewFifthStepRoot = CommonMethod.FindGameObjByName(base.gameObject, "NewFifthStep");
            this.NewFifthStepRoot.SetActive(false);
            this.NewSixthStepRoot = CommonMethod.FindGameObjByName(base.gameObject, "NewSixthStep");
            this.NewSixthStepRoot.SetActive(false);

            this.NewArrowObj = CommonMethod.FindGameObjByName(this.NewSecondStepRoot, "arrow");
        }

        private void InitUI()
        {
            // Only these BackGround buttons get a listener: those of the second, new third and new
            // fifth roots directly, plus the sub-page buttons of the first and new sixth roots.
            // The third, new second and new fourth roots get none here.
            CommonMethod.FindGameObjByName(this.secondStepRoot, "BackGround").GetComponent<Button>().onClick.AddListener(this.OnClickBackGround);            
            firstStepRootNextBtnInit();
            CommonMethod.FindGameObjByName(this.NewThirdStepRoot, "BackGround").GetComponent<Button>().onClick.AddListener(this.OnClickBackGround);
            CommonMethod.FindGameObjByName(this.NewFifthStepRoot, "BackGround").GetComponent<Button>().onClick.AddListener(this.OnClickBackGround);
            NewSixthStepRootNextBtnInit();

        }

        #region 第六步的几个next按钮的初始化
        private void NewSixthStepRootNextBtnInit()
        {
            // Only step_2 to step_4 of the new sixth step are wired, each page through its own
            // BackGround button.
            GameObject step2 = CommonMethod.FindGameObjByName(NewSixthStepRoot, "step_2");
            CommonMethod.FindGameObjByName(step2, "BackGround").GetComponent<Button>().onClick.AddListener(this.OnClickBackGround);

            GameObject step3 = CommonMethod.FindGameObjByName(NewSixthStepRoot, "step_3");
            CommonMethod.FindGameObjByName(step3, "BackGround").GetComponent<Button>().onClick.AddListener(this.OnClickBackGround);

            GameObject step4 = CommonMethod.FindGameObjByName(NewSixthStepRoot, "step_4");
            CommonMethod.FindGameObjByName(step4, "BackGround").GetComponent<Button>().onClick.AddListener(this.OnClickBackGround);
            
        }
        #endregion

        #region 第一步的几个next按钮的初始化
        private void firstStepRootNextBtnInit()
        {
            // Each sub-page of the first step has its own BackGround, so step_1 and step_2 are
            // wired separately.
            GameObject step1 = CommonMethod.FindGameObjByName(this.firstStepRoot, "step_1");
            CommonMethod.FindGameObjByName(step1, "BackGround").GetComponent<Button>().onClick.AddListener(this.OnClickBackGround);

            GameObject step2 = CommonMethod.FindGameObjByName(this.firstStepRoot, "step_2");
            CommonMethod.FindGameObjByName(step2, "BackGround").GetComponent<Button>().onClick.AddListener(this.OnClickBackGround);
        }
        #endregion

        private void OnClickBackGround()
        {
            // Sends the event with no payload; the panel keeps no step counter of its own.
            TSingleton<EventManager>.Instance.SendEvent(EventType.Logic_OnClickGuidePanel);
        }
        public void OnFirstStep()
        {
            firstStepRoot.SetActive(true);
        }

        public void EndFirstStep()
        {
            this.firstStepRoot.SetActive(false);
        }

        public void OnSecondStep()
        {
            this.secondStepRoot.SetActive(true);
        }

        public void EndSecondStep()
        {
            this.secondStepRoot.SetActive(false);
        }

        public void SetSecondStepSubStep(int subStep)
        {
            // Shows only the child named step_N. For subStep 2, step_2 is activated and step_1 and
            // every other page are hidden, while BackGround and Back are left as they are. If no
            // child has that name, every page ends up hidden.
            string subStepName = "step_" + subStep;
            Transform child = null;
            for (int i = 0; i < this.secondStepRoot.transform.childCount; i++)
            {
                child = this.secondStepRoot.transform.GetChild(i);
                if (child.name != "BackGround" && child.name != "Back")
                {
                    child.gameObject.SetActive(child.name == subStepName);
                }
            }
        }

        public void OnThirdStep()
        {
            this.thirdStepRoot.SetActive(true);
            // Assumes MainPanel is open. The as-cast stores null if its BaseUI is some other type.
            GameObject mainPanelObj = TSingleton<UIManager>.Instance.GetOpenUI("MainPanel");
            this.mainPanel = mainPanelObj.GetComponent<BaseUI>() as Assets.Scripts.panel.MainPanel.MainPanel;
        }

        public void EndThirdStep()
        {
            this.thirdStepRoot.SetActive(false);
        }

        public void MoveArrowToGrid(int gridIndex)
        {
            // Places the arrow at the cell's world position shifted by +3.5 on x and -2.3 on y,
            // keeping z. A cell at (1, 2, 0) puts the arrow at (4.5, -0.3, 0).
            GameObject gridObj = this.mainPanel.GetGridObj(gridIndex);
            Vector2 arrowOffset = new Vector2(3.5f, 2.3f);
            this.arrowObj.transform.position = new Vector3(gridObj.transform.position.x + arrowOffset.x, gridObj.transform.position.y - arrowOffset.y, gridObj.transform.position.z);
        }

        public void OnNewSecondStep()
        {
            NewSecondStepRoot.SetActive(true);
            GameObject mainPanelObj = TSingleton<UIManager>.Instance.GetOpenUI("MainPanel");
            // Fetches MainPanel here as well, so NewMoveArrowToGrid has it even when OnThirdStep
            // was never called.
            this.mainPanel = mainPanelObj.GetComponent<BaseUI>() as Assets.Scripts.panel.MainPanel.MainPanel;

        }
        public void EndNewSecondStep()
        {
            NewSecondStepRoot.SetActive(false);
        }
        public void OnNewThirdStepRoot()
        {
            NewThirdStepRoot.SetActive(true);
        }
        public void EndNewThirdStepRoot()
        {
            NewThirdStepRoot.SetActive(false);
        }
        public void OnNewFourthStepRoot()
        {
            NewFourthStepRoot.SetActive(true);
            // From here on NewMoveArrowToGrid moves the arrow inside the fourth step, no longer
            // the second step's arrow.
            this.NewArrowObj = CommonMethod.FindGameObjByName(this.NewFourthStepRoot, "arrow");
        }
        public void EndNewFourthStepRoot()
        {
            NewFourthStepRoot.SetActive(false);
        }
        public void OnNewFifthStepRoot()
        {
            NewFifthStepRoot.SetActive(true);
        }
        public void EndNewFifthStepRoot()
        {
            NewFifthStepRoot.SetActive(false);
        }
        public void OnNewSixthStepRoot()
        {
            NewSixthStepRoot.SetActive(true);
        }
        public void EndNewSixthStepRoot()
        {
            NewSixthStepRoot.SetActive(false);
        }

        /// <summary>
        /// Same matching rule as SetSecondStepSubStep, applied to the first step's pages.
        /// </summary>
        public void SetfirstStepRootSubStep(int subStep)
        {
            string subStepName = "step_" + subStep;
            Transform child = null;
            for (int i = 0; i < this.firstStepRoot.transform.childCount; i++)
            {
                child = this.firstStepRoot.transform.GetChild(i);
                if (child.name != "BackGround" && child.name != "Back")
                {
                    child.gameObject.SetActive(child.name == subStepName);
                }
            }
        }

        public void SetNewSecondStep(int subStep)
        {
            // Pages here are named tip_N, not step_N. The arrow child is excluded, so it stays
            // visible while the tips change.
            string subStepName = "tip_" + subStep;
            Transform child = null;
            for (int i = 0; i < this.NewSecondStepRoot.transform.childCount; i++)
            {
                child = this.NewSecondStepRoot.transform.GetChild(i);
                if (child.name != "BackGround" && child.name != "arrow"
                    && child.name != "Back")
                {
                    child.gameObject.SetActive(child.name == subStepName);
                }
            }
        }
        /// <summary>
        /// Same matching rule, applied to the new third step's pages.
        /// </summary>
        public void SetNewThirdStepRootSubStep(int subStep)
        {
            string subStepName = "step_" + subStep;
            Transform child = null;
            for (int i = 0; i < this.NewThirdStepRoot.transform.childCount; i++)
            {
                child = this.NewThirdStepRoot.transform.GetChild(i);
                if (child.name != "BackGround" && child.name != "Back")
                {
                    child.gameObject.SetActive(child.name == subStepName);
                }
            }
        }
        public void SetNewFifthStepRootSubStep(int subStep)
        {
            string subStepName = "step_" + subStep;
            Transform child = null;
            for (int i = 0; i < this.NewFifthStepRoot.transform.childCount; i++)
            {
                child = this.NewFifthStepRoot.transform.GetChild(i);
                if (child.name != "BackGround" && child.name != "Back")
                {
                    child.gameObject.SetActive(child.name == subStepName);
                }
            }
        }

        public void NewMoveArrowToGrid(int gridIndex)
        {
            GameObject gridObj = this.mainPanel.GetGridObj(gridIndex);
            // Same placement as MoveArrowToGrid with a larger offset: a cell at (1, 2, 0) puts the
            // arrow at (7.5, -2.3, 0).
            Vector2 arrowOffset = new Vector2(6.5f, 4.3f);
            this.NewArrowObj.transform.position = new Vector3(gridObj.transform.position.x + arrowOffset.x, gridObj.transform.position.y - arrowOffset.y, gridObj.transform.position.z);
        }
        public void SetNewSixthStepRootSubStep(int subStep)
        {
            string subStepName = "step_" + subStep;
            Transform child = null;
            for (int i = 0; i < this.NewSixthStepRoot.transform.childCount; i++)
            {
                child = this.NewSixthStepRoot.transform.GetChild(i);
                // Only BackGround is excluded here, so a child named Back would be hidden like any
                // page that does not match.
                if (child.name != "BackGround")
                {
                    child.gameObject.SetActive(child.name == subStepName);
                }
            }
        }
    }
}
