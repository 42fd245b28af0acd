/*
 * Drives the main game screen of a 9x9 grid puzzle: it turns events from the game logic into
 * visible changes and turns player input into logic events. OnUICreate runs InitUI once to load
 * sprites and find child objects; each OnUIOpen registers the event handlers and asks the logic to
 * start a game, and Close unregisters them. The handlers recolour grid cells, move the selection
 * marker, update score, round and undo-button widgets, and spawn effect prefabs that are destroyed
 * on a timer or when a tween ends. Grid cells are found by the name "grid_<index>", so cell
 * objects in the scene must follow that naming.
 */
using Assets.Scripts.Logic;
using Assets.Scripts.managers.gamemgr;
using Assets.Scripts.managers.guidermgr;
using Assets.Scripts.managers.prefabmgr;
using Assets.Scripts.managers.resourcemgr;
using Assets.Scripts.managers.soundmgr;
using Assets.Scripts.utility.CommonMethod;
using Assets.Scripts.utility.Singleton;
using Core.Events;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Color = Assets.Scripts.Logic.Color;
using EventType = Core.Events.EventType;

namespace Assets.Scripts.panel.MainPanel
{
    public class MainPanel : managers.uimgr.BaseUI
    {
        /// <summary>
        /// Shared scratch buffer for building text and lookup names; every user clears it first, so
        /// none of them may hold its contents across a call to another user.
        /// </summary>
        protected StringBuilder stringBuilder = new StringBuilder();

        protected GameObject topRoot;
        protected GameObject midRoot;
        protected GameObject bottomRoot;

        protected GameObject historyHighScoreText;

        protected GameObject scoreText1; //在遮罩里
        protected GameObject scoreText2; //在UI上

        protected GameObject gridRootObj;

        protected GameObject curCubeObj;
        protected GameObject nextCubeObj;

        protected GameObject curStepText;
        protected GameObject nextStepText;

        protected GameObject revertBtnRootObj;
        protected GameObject revertBtnText;
        protected GameObject revertBtnBgd;
        protected GameObject revertBtnAdv;

        protected GameObject praiseWordParent;

        protected GameObject selectGridObj;

        protected GameObject areaScore;

        protected GameObject comboEffect;

        /// <summary>
        /// Index of the cell under the selection marker, with -1 meaning none; it starts at 0 until
        /// InitOtherUI sets it to -1.
        /// </summary>
        protected int curFirstSelectGridIndex;

        /// <summary>
        /// Sprite caches filled once by InitRes, keyed by every value of their enum, so lookups
        /// only miss for values added to the enum after InitRes ran.
        /// </summary>
        protected Dictionary<CubeType, Sprite> cubeType2SpriteMap;
        protected Dictionary<Color, Sprite> color2SpriteMap;
        protected Dictionary<Color, Sprite> color2SelectSpriteMap;

        /// <summary>
        /// Cells currently drawn as selectable candidates; they are kept here so the next update
        /// can return them to the plain sprite.
        /// </summary>
        protected List<GameObject> canSelectGridObjList = new List<GameObject>();
        /// <summary>
        /// Cells currently showing the tips sprite, kept so HideTipsGrid can restore them.
        /// </summary>
        protected List<GameObject> TipsGridObjList = new List<GameObject>();

        /// <summary>
        /// Loaded on the first ShowTipsGrid call and reused afterwards.
        /// </summary>
        protected Sprite TipsSprite = null;

        /// <summary>
        /// Each registration here must have a matching UnRegisterEventHandler call in UnregEvents
        /// with the same delegate type and handler; a missing or mismatched pair leaves the handler
        /// subscribed after Close, and it runs again alongside the new one on the next open.
        /// </summary>
        protected virtual void RegEvents()
        {
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action<int, GridOp, Color>>
                                    (EventType.UI_SendGridOp, OnReceiveGridOp);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action<int, bool>>
                                    (EventType.UI_OnScoreChange, OnScoreChange);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action<int, Color>>
                                    (EventType.UI_OnGridColorChange, OnGridColorChange);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action<Cube, Cube, CubeChangeType>>
                                    (EventType.UI_OnCubeChange, OnCubeChange);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action<int, List<SelectGrid>>>
                                    (EventType.UI_OnCubeExpandSuccess, OnCubeExpandSuccess);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action<int>>
                                    (EventType.UI_OnGridEliminate, OnGridEliminate);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action<int, Color>>
                                    (EventType.UI_OnGridExplode, OnGridExplode);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action<List<int>>>
                                    (EventType.UI_OnBravoExplodeLine, OnBravoExplodeLine);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action<int, int, EliminateLevel>>
                                    (EventType.UI_OnShowAreaScore, OnShowAreaScore);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action<EliminateLevel, int>>
                                    (EventType.UI_OnShowPraiseWord, OnShowPraiseWord);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action>
                                    (EventType.UI_ResetUI, OnResetUI);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action<int>>
                                    (EventType.UI_OnRoundNumChange, OnRoundNumChange);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action<int>>
                                    (EventType.UI_OnHistoryHighScoreChange, OnHistoryHighScoreChange);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action<bool>>
                                    (EventType.UI_ChangeRevertBtnEnable, OnChangeRevertBtnEnable);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action<int>>
                                    (EventType.UI_OnFirstSelectGridChange, OnFirstSelectGridChange);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action<List<SelectGrid>>>
                                    (EventType.UI_OnCanSelectGridUpdate, OnCanSelectGridUpdate);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action<List<int>>>
                                    (EventType.UI_ShowTipsGrid, ShowTipsGrid);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action<Action>>
                                    (EventType.UI_ShowRevertAdvertise, ShowRevertAdvertise);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action<int>>
                                    (EventType.UI_OnRevertTimesRemainChange, RefreshRevertBtnUI);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action<int>>
                                    (EventType.Ad_ShowBannerAdDelay, ShowBannerAdDelay);
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action>
                                    (EventType.UI_OnGameOverTip, GameOverTipShow);
        }

        /// <summary>
        /// Mirrors RegEvents one for one; Close calls it so a closed panel stops reacting to logic
        /// events.
        /// </summary>
        protected virtual void UnregEvents()
        {
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<int, GridOp, Color>>
                                    (EventType.UI_SendGridOp, OnReceiveGridOp);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<int, bool>>
                                    (EventType.UI_OnScoreChange, OnScoreChange);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<int, Color>>
                                    (EventType.UI_OnGridColorChange, OnGridColorChange);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<Cube, Cube, CubeChangeType>>
                                    (EventType.UI_OnCubeChange, OnCubeChange);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<int, List<SelectGrid>>>
                                    (EventType.UI_OnCubeExpandSuccess, OnCubeExpandSuccess);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<int>>
                                    (EventType.UI_OnGridEliminate, OnGridEliminate);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<int, Color>>
                                    (EventType.UI_OnGridExplode, OnGridExplode);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<List<int>>>
                                    (EventType.UI_OnBravoExplodeLine, OnBravoExplodeLine);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<int, int, EliminateLevel>>
                                    (EventType.UI_OnShowAreaScore, OnShowAreaScore);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<EliminateLevel, int>>
                                    (EventType.UI_OnShowPraiseWord, OnShowPraiseWord);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action>
                                    (EventType.UI_ResetUI, OnResetUI);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<int>>
                                    (EventType.UI_OnRoundNumChange, OnRoundNumChange);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<int>>
                                    (EventType.UI_OnHistoryHighScoreChange, OnHistoryHighScoreChange);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<bool>>
                                    (EventType.UI_ChangeRevertBtnEnable, OnChangeRevertBtnEnable);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<int>>
                                    (EventType.UI_OnFirstSelectGridChange, OnFirstSelectGridChange);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<List<SelectGrid>>>
                                    (EventType.UI_OnCanSelectGridUpdate, OnCanSelectGridUpdate);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<List<int>>>
                                    (EventType.UI_ShowTipsGrid, ShowTipsGrid);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<Action>>
                                    (EventType.UI_ShowRevertAdvertise, ShowRevertAdvertise);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<int>>
                                    (EventType.UI_OnRevertTimesRemainChange, RefreshRevertBtnUI);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action<int>>
                                    (EventType.Ad_ShowBannerAdDelay, ShowBannerAdDelay);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action>
                                    (EventType.UI_OnGameOverTip, GameOverTipShow);
        }

        /// <summary>
        /// Runs InitUI once when the panel object is created; the objects and listeners it sets up
        /// are reused across later opens.
        /// </summary>
        public override void OnUICreate()
        {
          
            this.InitUI();
               
        }

        /// <summary>
        /// Clears per-game tracking lists before subscribing, so cells remembered from an earlier
        /// session are not restored or reset by the new game.
        /// </summary>
        public override void OnUIOpen(params object[] p)
        {
            this.stringBuilder.Clear();
            this.canSelectGridObjList.Clear();
            this.TipsGridObjList.Clear();
            this.RegEvents();
            this.GameStart();
        }

        /// <summary>
        /// Unsubscribes before removing the banner and calling the base close, so no handler fires
        /// on a panel that is being torn down.
        /// </summary>
        public override void Close(bool autoDestroy = true)
        {
            UnityEngine.Debug.Log("关闭主界面");
            this.UnregEvents();
            TSingleton<Ad.AdManager>.Instance.RemoveBannerView();
            base.Close(autoDestroy);
        }

        /// <summary>
        /// Top, Mid and Bottom are the roots the other Init methods search under, so this must run
        /// before InitGridsUI and InitOtherUI.
        /// </summary>
        protected void InitRoots()
        {
            this.topRoot = CommonMethod.FindGameObjByName(gameObject, "Top");
            this.midRoot = CommonMethod.FindGameObjByName(gameObject, "Mid");
            this.bottomRoot = CommonMethod.FindGameObjByName(gameObject, "Bottom");
        }

        /// <summary>
        /// Walks 9 rows of 9 cells by child position under GridRoot, so the scene must keep rows as
        /// direct children and cells as their direct children in that layout.
        /// </summary>
        protected void InitGridsUI()
        {
            this.gridRootObj = CommonMethod.FindGameObjByName(this.midRoot, "GridRoot");
            int rowNum = 9;
            int colNum = 9;

            for (int row = 0; row < rowNum; ++row)
            {
                Transform rowObject = this.gridRootObj.transform.GetChild(row);
                for (int col = 0; col < colNum; ++col)
                {
                    var gridObj = rowObject.transform.GetChild(col).gameObject;
                    // A cell named "grid_40" splits into "grid" and "40"; only cells whose second
                    // part parses as an integer get a click listener.
                    string[] names = gridObj.name.Split('_');
                    int index = -1;
                    if (int.TryParse(names[1], out index))
                    {
                        // gridObj is declared inside the loop, so each listener captures its own
                        // cell; the handler reads the index back from the cell's name.
                        gridObj.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            OnButtonClick(gridObj.gameObject);
                        });
                    }
                }
            }

        }

        /// <summary>
        /// Looks up the remaining widgets by name and wires the revert, tips and menu buttons.
        /// </summary>
        protected void InitOtherUI()
        {
            this.historyHighScoreText = CommonMethod.FindGameObjByName(this.topRoot, "HistoryHighScoreText");

            this.scoreText1 = CommonMethod.FindGameObjByName(this.midRoot, "ScoreText_1");
            this.scoreText2 = CommonMethod.FindGameObjByName(this.midRoot, "ScoreText_2");

            this.curCubeObj = CommonMethod.FindGameObjByName(this.bottomRoot, "CurCube");
            this.nextCubeObj = CommonMethod.FindGameObjByName(this.bottomRoot, "NextCube");

            this.curStepText = CommonMethod.FindGameObjByName(this.bottomRoot, "CurStepText");
            this.nextStepText = CommonMethod.FindGameObjByName(this.bottomRoot, "NextStepText");

            this.revertBtnRootObj = CommonMethod.FindGameObjByName(this.bottomRoot, "RevertBtnRoot");
            CommonMethod.FindGameObjByName(this.revertBtnRootObj, "RevertBtn").GetComponent<Button>().onClick.AddListener(OnRevertBtnClick);
            this.revertBtnBgd = CommonMethod.FindGameObjByName(this.revertBtnRootObj, "RevertBtnBgd");
            this.revertBtnText = CommonMethod.FindGameObjByName(this.revertBtnRootObj, "RevertTimesText");
            this.revertBtnAdv = CommonMethod.FindGameObjByName(this.revertBtnRootObj, "RevertBtnAdv");
            CommonMethod.FindGameObjByName(this.topRoot, "TipsBtn").GetComponent<Button>().onClick.AddListener(OnTipsBtnClick);
            CommonMethod.FindGameObjByName(this.topRoot, "MenuBtn").GetComponent<Button>().onClick.AddListener(OnMenuBtnClick);

            var gameoverTip = CommonMethod.FindGameObjByName(this.gameObject, "gameover_tip");
            // The game-over tip is optional here and hidden at start when present.
            if (gameoverTip != null)
                gameoverTip.SetActive(false);

            this.praiseWordParent = CommonMethod.FindGameObjByName(this.midRoot, "PraiseWordParent");
            this.areaScore = CommonMethod.FindGameObjByName(this.midRoot, "AreaScore");
            this.comboEffect = CommonMethod.FindGameObjByName(this.midRoot, "Combo");

            this.selectGridObj = CommonMethod.FindGameObjByName(this.gameObject, "root_select");
            // curFirstSelectGridIndex is still 0 at this point, so passing -1 gets past the
            // equality check and hides the selection marker.
            this.OnFirstSelectGridChange(-1);
        }

        /// <summary>
        /// For roundNum 5 the current step shows "·5·" and the next shows "·6·".
        /// </summary>
        protected void OnRoundNumChange(int roundNum)
        {
            this.SetText(this.curStepText, "·" + roundNum + "·");
            this.SetText(this.nextStepText, "·" + (roundNum + 1) + "·");
        }

        /// <summary>
        /// Restores the panel to a fresh-game look: high score from GameManager, score 0 without
        /// the scroll animation, no selection marker and no candidate highlights.
        /// </summary>
        protected void OnResetUI()
        {
            this.OnHistoryHighScoreChange(TSingleton<GameManager>.Instance.GetHistoryHighScore());
            this.OnScoreChange(0, false);
            this.OnFirstSelectGridChange(-1);
            // Passing null only resets and forgets the previously highlighted candidates.
            this.OnCanSelectGridUpdate(null);
        }

        /// <summary>
        /// Expects a Text component on textRoot.
        /// </summary>
        protected void SetText(GameObject textRoot, string txt)
        {
            this.stringBuilder.Clear();
            this.stringBuilder.Append(txt);
            textRoot.GetComponent<Text>().text = this.stringBuilder.ToString();
        }

        // 初始化UI
        protected void InitUI()
        {
            this.InitRes();
            this.InitRoots();
            this.InitGridsUI();
            this.InitOtherUI();
        }

        /// <summary>
        /// Every click first clears tip highlights, then forwards the cell index to the logic as
        /// Logic_OnClickGrid.
        /// </summary>
        protected void OnButtonClick(GameObject obj)
        {
            HideTipsGrid();
            var names = obj.name.Split('_');
            int index = -1;
            if (int.TryParse(names[1], out index))
            {
                bool isClickCorrect = true;
                // While the guide runs, only the cell the guider accepts is forwarded; other
                // clicks are dropped without sound.
                if (TSingleton<GuiderManager>.Instance.GetIsInGuide()
                    && !TSingleton<GuiderManager>.Instance.CheckIsClickCorrect(index))
                {
                    Debug.Log("新手教程");
                    isClickCorrect = false;
                }

                if (isClickCorrect)
                {
                    TSingleton<EventManager>.Instance.SendEvent<int>(EventType.Logic_OnClickGrid, index);

                    TSingleton<SoundManager>.Instance.PlaySoundEffect("click_grid");
                }
            }
        }

        /// <summary>
        /// The UI is reset before the start request so the events the logic sends while starting
        /// land on a clean panel.
        /// </summary>
        protected void GameStart()
        {
            this.OnResetUI();
            TSingleton<EventManager>.Instance.SendEvent(EventType.Logic_RequestGameStart);
        }

        /// <summary>
        /// Builds "grid_&lt;index&gt;" and searches under GridRoot, e.g. index 7 looks for
        /// "grid_7".
        /// </summary>
        public GameObject GetGridObj(int gridIndex)
        {
            this.stringBuilder.Clear();
            this.stringBuilder.Append("grid_");
            this.stringBuilder.Append(gridIndex.ToString());
            return CommonMethod.FindGameObjByName(this.gridRootObj, this.stringBuilder.ToString());
        }

        /// <summary>
        /// Applies a selection operation from the logic to one cell.
        /// </summary>
        protected void OnReceiveGridOp(int gridIndex, GridOp op, Color color)
        {
            var gridObj = this.GetGridObj(gridIndex);
            switch (op)
            {
                // Cancel restores the cell's normal colour sprite through the same path as a
                // colour change.
                case GridOp.Cancel:
                    this.OnGridColorChange(gridIndex, color);
                    break;
                case GridOp.Select:
                    // OnSelect puts the button into its selected visual state.
                    gridObj.GetComponent<Button>().OnSelect(null);
                    if (color != Color.None)
                    {
                        Sprite selectImage = null;
                        // A coloured cell gets its select sprite at full white tint; a missing key
                        // leaves the current sprite in place.
                        if (this.color2SelectSpriteMap.TryGetValue(color, out selectImage))
                        {
                            gridObj.GetComponent<Image>().sprite = selectImage;
                        }
                        gridObj.GetComponent<Image>().color = UnityEngine.Color.white;

                        // Once the cell shows a selection, it is dropped from the candidate list
                        // so the next candidate update does not reset it to the plain sprite.
                        this.TryRemoveCanSelectGridObjByColor(gridObj, color);
                    }
                    else
                    {
                        // An uncoloured cell keeps its sprite and is only tinted gray.
                        gridObj.GetComponent<Image>().color = UnityEngine.Color.gray;
                    }
                    break;
                case GridOp.Exception:
                    // Exception only clears the button's selected state, leaving sprite and tint
                    // as they were.
                    gridObj.GetComponent<Button>().OnDeselect(null);
                    break;
            }
        }

        /// <summary>
        /// With scroll set, the number is handed off through UI_OnNumberScroll for an animated
        /// display; otherwise both score texts are set at once.
        /// </summary>
        protected void OnScoreChange(int score, bool scroll)
        {
            if (scroll)
            {
                TSingleton<EventManager>.Instance.SendEvent(EventType.UI_OnNumberScroll, score);
            }
            else
            {
                this.SetText(this.scoreText1, score.ToString());
                this.SetText(this.scoreText2, score.ToString());
            }
        }

        protected void OnHistoryHighScoreChange(int score)
        {
            this.SetText(this.historyHighScoreText, score.ToString());
        }

        /// <summary>
        /// Shows the colour's normal sprite at full opacity and stops tracking the cell as a
        /// candidate when the colour is not None.
        /// </summary>
        protected void OnGridColorChange(int gridIndex, Color color)
        {
            var gridObj = this.GetGridObj(gridIndex);

            this.ChangeGridObjColor(gridObj, color, 1.0f);

            this.TryRemoveCanSelectGridObjByColor(gridObj, color);
        }

        /// <summary>
        /// Unity's implicit bool makes this skip null or destroyed objects. Alpha is clamped to
        /// 0..1, so 1.5 becomes 1 and -0.2 becomes 0; the tint stays white so only opacity changes.
        /// The button is also deselected, which clears any selected visual state.
        /// </summary>
        protected void ChangeGridObjColor(GameObject gridObj, Color color, float alpha)
        {
            if (gridObj)
            {
                Sprite sprite = null;
                if (this.color2SpriteMap.TryGetValue(color, out sprite))
                {
                    gridObj.GetComponent<Image>().sprite = sprite;
                }
                alpha = Math.Min(alpha, 1.0f);
                alpha = Math.Max(alpha, 0);
                gridObj.GetComponent<Image>().color = new UnityEngine.Color(1, 1, 1, alpha);
                gridObj.GetComponent<Button>().OnDeselect(null);
            }
        }

        /// <summary>
        /// Like ChangeGridObjColor but with the select sprite and without deselecting the button;
        /// used for candidate cells at reduced opacity.
        /// </summary>
        protected void ChangeSelectGridObjColor(GameObject gridObj, Color color, float alpha)
        {
            if (gridObj)
            {
                Sprite sprite = null;
                if (this.color2SelectSpriteMap.TryGetValue(color, out sprite))
                {
                    gridObj.GetComponent<Image>().sprite = sprite;
                }
                alpha = Math.Min(alpha, 1.0f);
                alpha = Math.Max(alpha, 0);
                gridObj.GetComponent<Image>().color = new UnityEngine.Color(1, 1, 1, alpha);
            }
        }

        /// <summary>
        /// Picks the sprite by cube type; an unknown type leaves the image unchanged.
        /// </summary>
        protected void ChangeCubeColor(Cube cube, GameObject cubeObj)
        {
            Sprite sprite = null;
            if (this.cubeType2SpriteMap.TryGetValue(cube.GetCubeType(), out sprite))
            {
                cubeObj.GetComponent<Image>().sprite = sprite;
            }
        }

        protected void OnCubeChange(Cube curCube, Cube nextCube, CubeChangeType changeType)
        {
            this.ChangeCubeColor(curCube, this.nextCubeObj);
            this.ChangeCubeColor(nextCube, this.curCubeObj);

            // All three branches restart a clip on layer 0 of the Bottom animator; None starts
            // "Bottom_Next" at 20% of its length instead of the beginning.
            if (changeType == CubeChangeType.None)
            {
                this.bottomRoot.GetComponent<Animator>().Play("Bottom_Next", 0, 0.2f);
            }
            else if (changeType == CubeChangeType.Next)
            {
                this.bottomRoot.GetComponent<Animator>().Play("Bottom_Next", 0, 0.0f);
            }
            else if (changeType == CubeChangeType.Revert)
            {
                this.bottomRoot.GetComponent<Animator>().Play("Bottom_Revert", 0, 0.0f);
            }
        }

        /// <summary>
        /// Animates a copy of the next-cube image flying onto the first selected cell, then plays
        /// the opening and per-cell effects there.
        /// </summary>
        protected void OnCubeExpandSuccess(int firstSelectedGridIndex, List<SelectGrid> selectGridList)
        {
            // -1 means no cell was selected, so there is nowhere to fly to.
            if (firstSelectedGridIndex == -1)
            { return; }
            Vector2 pos = this.GetGridObj(firstSelectedGridIndex).transform.localPosition;

            // nextCubeObj飞行
            GameObject flyObj = Instantiate(nextCubeObj, base.gameObject.transform);
            RectTransform flyTransform = flyObj.GetComponent<RectTransform>();
            Vector2 cubeSize = flyTransform.sizeDelta;
            // 解决 闭包问题
            List<SelectGrid> clonedSelectGridList = new List<SelectGrid>();
            foreach (var selectGrid in selectGridList)
            {
                clonedSelectGridList.Add(selectGrid);
            }
            // Shifts the target by the pivot's offset from centre so the object's centre, not its
            // pivot, lands on the cell position; with size 100x100 and pivot (0,1) the offset is
            // (-50, +50).
            Vector2 targetPos = new Vector2(pos.x + cubeSize.x * (flyTransform.pivot.x - 0.5f),
                                            pos.y + cubeSize.y * (flyTransform.pivot.y - 0.5f));
            // The tween runs 0.5 seconds; onComplete is assigned, so this replaces any earlier
            // completion callback on the tween.
            flyObj.transform.DOLocalMove(targetPos, 0.5f).onComplete = () =>
            {
                Destroy(flyObj);
                //特效-箱子打开
                var effectBoxObj = TSingleton<PrefabManager>.Instance.GetNewGameObject("Effect_Box_Open", this.gameObject.transform);
                effectBoxObj.GetComponent<ParticleSystem>().Play();
                effectBoxObj.transform.localPosition = pos;
                //特效-水果加工
                foreach (var selectGrid in clonedSelectGridList)
                {
                    var fruitGrapeObj = TSingleton<PrefabManager>.Instance.GetNewGameObject("Effect_Fruit_Grape", this.gameObject.transform);
                    fruitGrapeObj.GetComponent<EffectFruitGrape>().Play(selectGrid, this);
                }

                // During the guide, CubeExpandOver is scheduled 800 ms after landing to report the
                // click to the logic.
                if (TSingleton<GuiderManager>.Instance.GetIsInGuide())
                {
                    Action<object[]> f = (object[] param) =>
                     {
                         // 新手引导逻辑
                         this.CubeExpandOver();
                     };
                    this.DelayExecByMs(800.0f, f);
                }
                //音效-展开
                TSingleton<SoundManager>.Instance.PlaySoundEffect("expand");
            };
        }

        /// <summary>
        /// Plays the disappear particle at the eliminated cell's local position.
        /// </summary>
        protected void OnGridEliminate(int gridIndex)
        {
            Vector2 pos = this.GetGridObj(gridIndex).transform.localPosition;
            //特效-果子消除
            var fruitDisappearObj = TSingleton<PrefabManager>.Instance.GetNewGameObject("Effect_Fruit_Disappear", this.gameObject.transform);
            fruitDisappearObj.GetComponent<ParticleSystem>().Play();
            fruitDisappearObj.transform.localPosition = pos;
        }

        /// <summary>
        /// Picks a burst particle prefab by colour and plays it at the cell's position.
        /// </summary>
        protected void OnGridExplode(int gridIndex, Color color)
        {
            Vector2 pos = this.GetGridObj(gridIndex).transform.localPosition;

            string effectName = "";
            switch (color)
            {
                case Color.Blue:
                    effectName = "Effect_Bravo_Bule";
                    break;
                case Color.Red:
                    effectName = "Effect_Bravo_Red";
                    break;
                case Color.Yellow:
                    effectName = "Effect_Bravo_Yellow";
                    break;
            }
            var bravoObj = TSingleton<PrefabManager>.Instance.GetNewGameObject(effectName, this.gameObject.transform);
            bravoObj.GetComponent<ParticleSystem>().Play();
            bravoObj.transform.localPosition = pos;
        }

        /// <summary>
        /// Each listed cell gets its own trail that starts at the praise-word position, moves there
        /// in 0.5 seconds and is destroyed on arrival; trailObj is per-iteration so each callback
        /// destroys its own trail.
        /// </summary>
        protected void OnBravoExplodeLine(List<int> indexList)
        {
            foreach (int gridIndex in indexList)
            {
                var trailObj = TSingleton<PrefabManager>.Instance.GetNewGameObject("Effect_Bravo_Trail", this.gameObject.transform);
                trailObj.transform.localPosition = this.praiseWordParent.transform.localPosition;
                Vector3 targetPos = this.GetGridObj(gridIndex).transform.localPosition;
                trailObj.transform.DOLocalMove(targetPos, 0.5f).onComplete = () =>
                {
                    UnityEngine.Object.Destroy(trailObj);
                };
            }
        }

        /// <summary>
        /// Spawns a floating score number at the area's top-left cell, sized by level.
        /// </summary>
        protected void OnShowAreaScore(int addScore, int leftTopGridIndex, EliminateLevel eliminateLevel)
        {
                Vector2 pos = this.GetGridObj(leftTopGridIndex).transform.localPosition;
            string prefabName = "";
            switch (eliminateLevel)
            {
                case EliminateLevel.Good:
                    prefabName = "GoodNumber";
                    break;
                case EliminateLevel.Great:
                    prefabName = "GreatNumber";
                    break;
                case EliminateLevel.Bravo:
                    prefabName = "BravoNumber";
                    break;
            }
            // Levels other than Good, Great and Bravo leave the name empty and show nothing.
            if (prefabName != "")
            {
                Debug.Log("prefabName = " + prefabName);
                var numberPrefab = TSingleton<PrefabManager>.Instance.GetNewGameObject(prefabName, this.areaScore.transform);
                Debug.Log(numberPrefab);
                numberPrefab.transform.localPosition = pos;
                // The prefab must contain a child with the same name as the prefab holding the
                // Text, and its animator a state of that name.
                numberPrefab.transform.Find(prefabName).GetComponent<Text>().text = addScore.ToString();
                Debug.Log("bug");

                numberPrefab.gameObject.GetComponent<Animator>().Play(prefabName, 0, 0);

                // The clip length is turned into milliseconds for the delay, so a 1.2 second clip
                // removes the number after 1200 ms.
                var length = numberPrefab.GetAnimLength(prefabName);

                Action<object[]> f = (object[] param) =>
                {
                    UnityEngine.Object.Destroy(numberPrefab);
                };
                // 特效消失
                this.DelayExecByMs(length * 1000.0f, f);
            }
        }

        /// <summary>
        /// Shows a praise word for the level, an optional combo badge, and plays a sound.
        /// </summary>
        protected void OnShowPraiseWord(EliminateLevel eliminateLevel, int comboFactor)
        {
            string prefabName = "";
            switch (eliminateLevel)
            {
                case EliminateLevel.Good:
                    prefabName = "Good";
                    break;
                case EliminateLevel.Great:
                    prefabName = "Great";
                    break;
                case EliminateLevel.Bravo:
                    prefabName = "Bravo";
                    break;
            }

            if (prefabName != "")
            {
                // The word is parented under PraiseWordParent and removed after its clip finishes.
                var prefab = TSingleton<PrefabManager>.Instance.GetNewGameObject(prefabName, this.praiseWordParent.transform);
                prefab.gameObject.GetComponent<Animator>().Play(prefabName, 0, 0);

                var length = prefab.GetAnimLength(prefabName);

                Action<object[]> f = (object[] param) =>
                {
                    UnityEngine.Object.Destroy(prefab);
                };
                // 特效消失
                this.DelayExecByMs(length * 1000.0f, f);

                // A factor of 1 or less shows no badge; a factor of 3 loads the prefab "Combo-3"
                // under the combo root, removed after the praise clip's length.
                if(comboFactor>1)
                {
                    StringBuilder comboEffectName = new StringBuilder();
                    comboEffectName.AppendFormat("{0}-{1}", "Combo", comboFactor);
                    Debug.Log(comboEffectName);
                    GameObject go = TSingleton<PrefabManager>.Instance.GetNewGameObject(comboEffectName.ToString(), comboEffect.transform);
                    Debug.Log(go.name);
                    this.DelayExecByMs(length * 1000.0f, (object[] param) =>
                    {
                        UnityEngine.Object.Destroy(go);
                    });
                }
            }

            // Good plays the single-elimination sound; every other level, including ones without a
            // word prefab, plays the multi sound.
            if (eliminateLevel == EliminateLevel.Good)
            {
                TSingleton<SoundManager>.Instance.PlaySoundEffect("eliminate_1");
            }
            else
            {
                TSingleton<SoundManager>.Instance.PlaySoundEffect("eliminate_multi");
            }
        }

        /// <summary>
        /// Builds the three sprite caches from textures under Images/, named after each enum
        /// value's text, each sprite covering the whole texture with a centred pivot.
        /// </summary>
        protected void InitRes()
        {
            this.cubeType2SpriteMap = new Dictionary<CubeType, Sprite>();
            foreach (CubeType value in Enum.GetValues(typeof(CubeType)))
            {
                this.stringBuilder.Clear();
                this.stringBuilder.Append(string.Format("Images/{0}", value.ToString()));
                var tex2D = TSingleton<ResourceManager>.Instance.LoadResource(this.stringBuilder.ToString(), typeof(Texture2D)) as Texture2D;
                var sprite = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), new Vector2(0.5f, 0.5f));
                this.cubeType2SpriteMap[value] = sprite;
            }

            // Every colour maps to "Images/<Colour>", except None, which uses "Images/normal" as
            // the empty-cell look.
            this.color2SpriteMap = new Dictionary<Color, Sprite>();
            foreach (Color value in Enum.GetValues(typeof(Color)))
            {
                Sprite sprite = null;
                if (value != Color.None)
                {
                    this.stringBuilder.Clear();
                    this.stringBuilder.Append(string.Format("Images/{0}", value.ToString()));
                    var tex2D = TSingleton<ResourceManager>.Instance.LoadResource(this.stringBuilder.ToString(), typeof(Texture2D)) as Texture2D;
                    sprite = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), new Vector2(0.5f, 0.5f));
                }
                else
                {
                    var tex2D = TSingleton<ResourceManager>.Instance.LoadResource("Images/normal", typeof(Texture2D)) as Texture2D;
                    sprite = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), new Vector2(0.5f, 0.5f));
                }
                this.color2SpriteMap[value] = sprite;
            }

            // Select sprites come from "Images/<Colour>_Select"; None is stored with a null
            // sprite.
            this.color2SelectSpriteMap = new Dictionary<Color, Sprite>();
            foreach (Color value in Enum.GetValues(typeof(Color)))
            {
                Sprite sprite = null;
                if (value != Color.None)
                {
                    this.stringBuilder.Clear();
                    this.stringBuilder.Append(string.Format("Images/{0}_Select", value.ToString()));
                    var tex2D = TSingleton<ResourceManager>.Instance.LoadResource(this.stringBuilder.ToString(), typeof(Texture2D)) as Texture2D;
                    sprite = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), new Vector2(0.5f, 0.5f));
                }
                this.color2SelectSpriteMap[value] = sprite;
            }
        }

        /// <summary>
        /// Returns the normal sprite for a colour, or null if the colour has no entry.
        /// </summary>
        public Sprite GetSpriteWithColor(Color color)
        {
            this.color2SpriteMap.TryGetValue(color, out var sprite);
            return sprite;
        }

        /// <summary>
        /// Revert Btn Click
        /// </summary>
        protected void OnRevertBtnClick()
        {
            // guider check
            if (TSingleton<GuiderManager>.Instance.GetIsInGuide())
            {
                Debug.LogWarning("IsInGuide!!!");
                return;
            }

            // Blocked during the guide; whether an undo is allowed is left to the logic receiving
            // Logic_RequestRevert.
            TSingleton<EventManager>.Instance.SendEvent(EventType.Logic_RequestRevert);

            TSingleton<SoundManager>.Instance.PlaySoundEffect("button");
        }

        /// <summary>
        /// Menu Btn Click
        /// </summary>
        protected void OnMenuBtnClick()
        {
            // guider check
            if (TSingleton<GuiderManager>.Instance.GetIsInGuide())
            {
                Debug.LogWarning("IsInGuide!!!");
                return;
            }

            Debug.Log("OnMenuBtnClick...");
            // Opens MenuPanel with the argument "game"; blocked during the guide.
            TSingleton<managers.uimgr.UIManager>.Instance.OpenUI("MenuPanel", "game");

            TSingleton<SoundManager>.Instance.PlaySoundEffect("button");
        }

        protected void OnTipsBtnClick()
        {
            // guider check
            if (TSingleton<GuiderManager>.Instance.GetIsInGuide())
            {
                Debug.LogWarning("IsInGuide!!!");
                return;
            }
            // The sound plays before the ad; the tips are only requested from the ad's callback.
            TSingleton<SoundManager>.Instance.PlaySoundEffect("button");
            // 广告
            TSingleton<Ad.AdManager>.Instance.ShowFullScreenVideoAd(() =>
            {
                // 关闭额外广告通道
                TSingleton<GameManager>.Instance.CloseNowCubeExpander();
                // 显示提示
                TSingleton<GameManager>.Instance.ShowTips();
            });
        }

        /// <summary>
        /// Tints every child of the revert root except RevertBtn itself white when enabled and gray
        /// when disabled; children without an Image are skipped.
        /// </summary>
        protected void OnChangeRevertBtnEnable(bool enable)
        {
            Image image = null;
            var color = enable ? UnityEngine.Color.white : UnityEngine.Color.gray;
            for (int i = 0; i < this.revertBtnRootObj.transform.childCount; ++i)
            {
                if (this.revertBtnRootObj.transform.GetChild(i).gameObject.name != "RevertBtn")
                {
                    image = this.revertBtnRootObj.transform.GetChild(i).GetComponent<Image>();
                    if (image != null)
                    {
                        image.color = color;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the selection marker onto the given cell, or hides it for -1; a repeat of the
        /// current index does nothing.
        /// </summary>
        protected void OnFirstSelectGridChange(int firstSelectGridIndex)
        {
            if (firstSelectGridIndex == this.curFirstSelectGridIndex)
            { return; }

            this.curFirstSelectGridIndex = firstSelectGridIndex;
            if (this.curFirstSelectGridIndex == -1)
            {
                this.selectGridObj.SetActive(false);
            }
            else
            {
                var gridObj = this.GetGridObj(this.curFirstSelectGridIndex);
                // The marker is reparented to the cell's row and placed at the cell's world
                // position, so it follows that row's layout.
                this.selectGridObj.GetComponent<RectTransform>().SetParent(gridObj.transform.parent);
                this.selectGridObj.GetComponent<RectTransform>().position = gridObj.GetComponent<RectTransform>().position;
                this.selectGridObj.SetActive(true);
            }
        }

        /// <summary>
        /// Resets the previously highlighted candidates to the plain sprite at full opacity, then
        /// highlights the new ones with their colour's select sprite at 30% opacity. A null or
        /// empty list just clears the highlights.
        /// </summary>
        protected virtual void OnCanSelectGridUpdate(List<SelectGrid> newCanSelectGridIndexList)
        {
            for (int i = 0; i < this.canSelectGridObjList.Count; ++i)
            {
                this.ChangeGridObjColor(this.canSelectGridObjList[i], Color.None, 1.0f);
            }
            this.canSelectGridObjList.Clear();

            if (newCanSelectGridIndexList != null && newCanSelectGridIndexList.Count > 0)
            {
                for (int i = 0; i < newCanSelectGridIndexList.Count; ++i)
                {
                    var gridObj = this.GetGridObj(newCanSelectGridIndexList[i].GetGridIndex());
                    // Indices with no matching cell object are skipped and not tracked.
                    if (gridObj != null)
                    {
                        this.ChangeSelectGridObjColor(gridObj, newCanSelectGridIndexList[i].GetColor(), 0.3f);
                        this.canSelectGridObjList.Add(gridObj);
                    }
                }
            }
        }

        /// <summary>
        /// Stops tracking a cell as a candidate once it shows a real colour, so a later candidate
        /// update will not overwrite it; a None colour keeps it tracked.
        /// </summary>
        protected void TryRemoveCanSelectGridObjByColor(GameObject gridObj, Color color)
        {
            if (gridObj != null && color != Color.None)
            {
                // Walks backwards so RemoveAt does not shift unvisited entries, which lets
                // duplicate entries of the same cell all be removed.
                for (int i = this.canSelectGridObjList.Count - 1; i >= 0; --i)
                {
                    if (this.canSelectGridObjList[i] == gridObj)
                    {
                        this.canSelectGridObjList.RemoveAt(i);
                    }
                }
            }
        }

        // tips显示
        public void ShowTipsGrid(List<int> gridIndexList)
        {
            // 清除之前
            HideTipsGrid();

            // The tips texture is loaded on first use only and the sprite kept in TipsSprite.
            if (TipsSprite == null)
            {
                var tex2D = TSingleton<ResourceManager>.Instance.LoadResource("Images/TipsGrid", typeof(Texture2D)) as Texture2D;
                this.TipsSprite = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), new Vector2(0.5f, 0.5f));
            }
            // Only the sprite is swapped; tint and button state are left as they are until
            // HideTipsGrid restores them.
            for (int i = 0; i < gridIndexList.Count; ++i)
            {
                var gridObj = this.GetGridObj(gridIndexList[i]);
                gridObj.GetComponent<Image>().sprite = this.TipsSprite;
                this.TipsGridObjList.Add(gridObj);
            }
        }

        // tips隐藏
        public void HideTipsGrid()
        {
            // Restores each tipped cell to the plain sprite at full opacity and deselects it;
            // OnButtonClick calls this on every click.
            for (int i = 0; i < this.TipsGridObjList.Count; ++i)
            {
                this.ChangeGridObjColor(this.TipsGridObjList[i], Color.None, 1.0f);
            }
            this.TipsGridObjList.Clear();
        }
        /// <summary>
        /// 引导——点击确认
        /// </summary>

        public void CubeExpandOver()
        {
            // Tells the logic the guide step is done, as if the guide panel had been clicked.
            TSingleton<EventManager>.Instance.SendEvent(EventType.Logic_OnClickGuidePanel);
        }

        private void ShowRevertAdvertise(System.Action callback)
        {
            // Shows a rewarded ad and forwards the caller's callback to the ad manager.
            TSingleton<Ad.AdManager>.Instance.ShowExpressRewardAd(
                new Ad.RewardParams(Ad.SlotId.ExpressRewardAd2.AndroidSlotIdVert, "悔棋", 1)
                , callback
                , null);
        }

        /// <summary>
        /// With no remaining undos the ad button replaces the counter background; otherwise the
        /// count is shown, e.g. 2 shows "2".
        /// </summary>
        private void RefreshRevertBtnUI(int revertTimesRemain)
        {
            // 默认的面板没有这样的控件
            if (revertBtnAdv == null) { return; }

            bool needAdvBtn = revertTimesRemain <= 0;
            revertBtnAdv.SetActive(needAdvBtn);
            revertBtnBgd.SetActive(!needAdvBtn);
            if (!needAdvBtn)
            {
                this.SetText(revertBtnText, revertTimesRemain.ToString());
            }
        }

        /// <summary>
        /// MonoBehaviour.Invoke calls ShowBannerAd by name after delay seconds, so renaming that
        /// method breaks this without a compile error.
        /// </summary>
        private void ShowBannerAdDelay(int delay)
        {
            base.Invoke("ShowBannerAd", delay);
        }

        private void ShowBannerAd()
        {
            // Each time the ad manager runs the callback, another ShowBannerAd call is scheduled 5
            // seconds later, so the banner keeps being requested.
            TSingleton<Ad.AdManager>.Instance.ShowExpressBannerAd(
                () =>
                {
                    base.Invoke("ShowBannerAd", 5);
                });
        }

        /// <summary>
        /// Hides the game-over tip and asks GameManager to end the game.
        /// </summary>
        private void OnOverBtnClick()
        {
            CommonMethod.FindGameObjByName(this.gameObject, "gameover_tip").SetActive(false);
            TSingleton<GameManager>.Instance.initiativeOverGame();
        }

        /// <summary>
        /// Shows the game-over tip and plays its animation; the Over button is wired 200 ms later.
        /// </summary>
        private void GameOverTipShow()
        {
            CommonMethod.FindGameObjByName(this.gameObject, "gameover_tip").SetActive(true);
            CommonMethod.FindGameObjByName(this.gameObject, "TipImage").GetComponent<Animator>().Play("gameOverShow");

            DelayExecByMs(200f, delegate (object[] param)
            {
                // Listeners are cleared before adding, so repeated game-over tips do not stack
                // OnOverBtnClick calls on the button.
                CommonMethod.FindGameObjByName(gameObject, "OverBtn").GetComponent<Button>().onClick.RemoveAllListeners();
                CommonMethod.FindGameObjByName(gameObject, "OverBtn").GetComponent<Button>().onClick.AddListener(OnOverBtnClick);
            });
            
          
        }
    }
}
