/*
 * Runs the rounds of a puzzle on a 9×9 board. Each grid the player picks goes through
 * OnPlayerSelectGrid into the cube expander. Once six grids are selected and form a valid cube,
 * the board, cubes and score are recorded in the reverter, the cube's colours are drawn, the
 * colour areas are scored, and play moves to the next round or to the game-over tip. All UI and
 * persistence requests go out as EventManager events. Many are delayed through TimerManager, and
 * their ids are kept so a replay can cancel them. Replay mode uses the same selection path: Update
 * feeds it recorded grid indices at a pace counted in frames, and next-cube types come from a
 * dictionary instead of the generator.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.managers.guidermgr;
using Assets.Scripts.managers.localdatamgr;
using Assets.Scripts.managers.timermgr;
using Assets.Scripts.utility.CommonInterface;
using Assets.Scripts.utility.Singleton;
using Core.Events;
using UnityEngine;
using EventType = Core.Events.EventType;

namespace Assets.Scripts.Logic
{
    /// <summary>
    /// 游戏流程的逻辑
    /// </summary>
    public class GameLogic: IUpdate
    {
        /// <summary>
        /// Caps the combo multiplier in CalculateScore; a fifth consecutive eliminating placement
        /// still multiplies by 3.
        /// </summary>
        private const int MAX_COMBO = 3;
        
        // 游戏状态
        private bool isGameOver;
        /// <summary>
        /// Sum of every placement's final score plus the end-of-game bonus of 10 per coloured grid;
        /// DoRevert replaces it with the reverter's recorded value.
        /// </summary>
        private int totalScore;
        
        // 各个处理类
        private ChessBoard chessBoard;
        /// <summary>
        /// Holds the player's in-progress selection and the current and next cubes.
        /// </summary>
        private CubeExpander cubeExpander;
        /// <summary>
        /// Second expander on the same board, used only by the game-over and tips searches, so
        /// those searches never touch the player's selection; it is cleared before each search.
        /// </summary>
        private CubeExpander cubeExpanderForCheckGameOver;
        private CubeGenerator cubeGenerator;
        private ChessboardReverter reverter;
        /// <summary>
        /// Filled by chessBoard.CheckIsGameOver with a grid path; ShowTips sends it to the UI.
        /// </summary>
        private List<int> tipsPathList;

        // 游戏局数
        private int RoundNum;
        // 悔棋剩余次数
        private int revertTimesRemain;
        // 连击数
        private int combo;
        // 悔棋时恢复的连击数与局数
        private int recordCombo;
        /// <summary>
        /// Captured just before each valid cube is drawn; DoRevert restores combo and RoundNum from
        /// these.
        /// </summary>
        private int recordRoundNum;

        // 回放模块
        private bool isReplay;
        private bool isStopReplay;
        /// <summary>
        /// Persistent snapshot refreshed by UpdateSaveData and returned by GetSaveGameData; it is
        /// also passed to the bravo-moment record on each placement.
        /// </summary>
        private GameSaveData saveData;
        private ReplayData replayData;
        private ReplayType replayType;
        private BravoMomentReplayData bravoMomentReplayData;
        private List<int> replayOpList;
        /// <summary>
        /// Keyed by round number; OnReplayNextRound reads the entry for the round it has just
        /// entered.
        /// </summary>
        public Dictionary<int, CubeType> replayNextCubeTypeDict;
        /// <summary>
        /// Replay speed multipliers, cycled by SetNextReplaySpeed; replayRatioIndex selects the
        /// active one.
        /// </summary>
        private List<float> replayRatioList;
        private int replayRatioIndex;
        /// <summary>
        /// Number of Update calls between replayed operations at 1x speed; it is divided by the
        /// active ratio.
        /// </summary>
        private float replayFrameSpeed;
        private int replayCurIndex;
        /// <summary>
        /// Counts Update calls down to the next replayed operation.
        /// </summary>
        private float replayNextOpFrameNum;
        /// <summary>
        /// Milliseconds still to wait for pending delayed effects. It is raised to the longest
        /// delay scheduled and lowered by frame time, and the replay ends only when it is at or
        /// below 0 and every operation has been played.
        /// </summary>
        private int replayEndWaitTime;
        /// <summary>
        /// Operations replayed, counted modulo 6; it returns to 0 each time six selections, one
        /// full cube, have been played.
        /// </summary>
        private int replayOpCnt;
        /// <summary>
        /// Extra Update calls added after every sixth replayed operation at 1x speed, leaving time
        /// for effects.
        /// </summary>
        private float replayWaitFxPlayFrameNum;
        /// <summary>
        /// Ids of pending TimerManager callbacks; CleanAllDelay cancels each one.
        /// </summary>
        private List<uint> delayExecIdList;

        /// <summary>
        /// Builds the board, expanders, generator, reverter and the replay containers; replay
        /// timing defaults to 75 frames per operation.
        /// </summary>
        public GameLogic()
        {
            tipsPathList = new List<int>();
            replayRatioList = new List<float>(){1.0f, 2.0f, 4.0f};
            replayFrameSpeed = 75;
            replayWaitFxPlayFrameNum = 180;
            delayExecIdList = new List<uint>();
            const int n = 9;
            chessBoard = new ChessBoard(n, n);
            cubeExpander = new CubeExpander(chessBoard);
            cubeGenerator = new CubeGenerator();
            reverter = new ChessboardReverter();
            cubeExpanderForCheckGameOver = new CubeExpander(chessBoard);
            // The check expander gets a generated current cube at once, so the game-over search
            // has a cube shape to test before any round begins.
            cubeExpanderForCheckGameOver.SetCurCube(cubeGenerator.GenerateCube());
            saveData = new GameSaveData();
            replayData = new ReplayData();
            bravoMomentReplayData = new BravoMomentReplayData();
        }

        /// <summary>
        /// 游戏开始时，第一局的特殊处理
        /// </summary>
        public void FirstRound(bool startBravo=false)
        {
            // Starts at round 1 and pushes the round number, revert-button state and remaining
            // revert count to the UI.
            RoundNum = 1;
            EventManager.Instance.SendEvent(EventType.UI_OnRoundNumChange, RoundNum);
            EventManager.Instance.SendEvent(EventType.UI_ChangeRevertBtnEnable, true);
            EventManager.Instance.SendEvent(EventType.UI_OnRevertTimesRemainChange, revertTimesRemain);
            
            cubeExpander.Clear();
            // When startBravo is true, no cubes are generated or announced here, so the expander's
            // cubes and the reverter's start record are left as they are.
            if (startBravo == false)
            {
                // The next cube is generated before the current one, the same order
                // TryRecoverToLastGame and lookOverAd use when setting cubes.
                Cube nextCube = cubeGenerator.GenerateCube();
                cubeExpander.SetNextCube(nextCube);

                Cube curCube = cubeGenerator.GenerateCube();
                cubeExpander.SetCurCube(curCube);

                // 获得一个cube后，就要保存棋盘状态
                reverter.OnFirstRound();

                EventManager.Instance.SendEvent(EventType.UI_OnCubeChange, curCube, nextCube, CubeChangeType.Init);
            }
            // Forgets earlier timer ids without cancelling them.
            delayExecIdList.Clear();
            // Records this opening state as the replay's starting point.
            SaveReplayData();
        }

        /// <summary>
        /// Builds a local start snapshot for replayData, leaving the saveData field untouched;
        /// combo and revertTimesRemain are not set on it. Nulling the op list and cube dictionary
        /// keeps Update's replay branch idle until OnReplayStart assigns them again.
        /// </summary>
        public void SaveReplayData()
        {
            replayOpList = null;
            replayNextCubeTypeDict = null;
            GameSaveData saveData = new GameSaveData();
            saveData.roundNum = RoundNum;
            saveData.totalScore = totalScore;
            saveData.curCubeType = cubeExpander.GetCurCube().GetCubeType();
            saveData.nextCubeType = cubeExpander.GetNextCube().GetCubeType();
            saveData.gridRecordList = chessBoard.GetGridRecordList();
            replayData.RecordGameSaveData(saveData);
        }

        /// <summary>
        /// 游戏进入下个回合都会调用
        /// </summary>
        public void NextRound()
        {
            // Advances the round and tells the UI; the revert button is re-enabled every round.
            RoundNum++;
            EventManager.Instance.SendEvent(EventType.UI_OnRoundNumChange, RoundNum);
            EventManager.Instance.SendEvent(EventType.UI_ChangeRevertBtnEnable, true);

            cubeExpander.Clear();
            Cube cube;
            // During the guide, the next cube is always Blue_Yellow_Red, so the tutorial is
            // deterministic.
            if (GuiderManager.Instance.GetIsInGuide())
            {
                cube = new Cube(CubeType.Blue_Yellow_Red);
            }
            else
            {
                cube = cubeGenerator.GenerateCube();
            }
            // Only the next cube is assigned here; the UI event below reports whatever GetCurCube
            // returns as the current cube.
            cubeExpander.SetNextCube(cube);
            
            // 获得一个cue后，就要保存棋盘状态
            reverter.OnNextRound();
            
            EventManager.Instance.SendEvent(EventType.UI_OnCubeChange, cubeExpander.GetCurCube(), cube, CubeChangeType.Next);
            // Runs after the new cube is set, so the snapshot holds the new current and next cube
            // types.
            UpdateSaveData();
            // Only live play records cube types per round; during replay those types come from
            // replayNextCubeTypeDict.
            if (!isReplay)
            {
                replayData.RecordCubeType(RoundNum, cube.GetCubeType());
                bravoMomentReplayData.RecordCubeType(RoundNum, cube.GetCubeType());
            }
            // Asks for the snapshot just refreshed to be persisted.
            EventManager.Instance.SendEvent(EventType.Logic_RequestSaveGameData);
        }

        /// <summary>
        /// 检查是否游戏结束
        /// </summary>
        public bool CheckIsGameOver()
        {
            // A board with fewer than 24 coloured grids returns false without running the search.
            if (chessBoard.GetColorGridCount() < 24)
            {
                // 方块数小于24个是不可能结束游戏的
                return false;
            }

            // Both containers are cleared first because the board search fills the path list and
            // uses the expander.
            tipsPathList.Clear();
            cubeExpanderForCheckGameOver.Clear();
            return chessBoard.CheckIsGameOver(tipsPathList, ref cubeExpanderForCheckGameOver);
        }

        /// <summary>
        /// Same search with no 24-grid threshold, so ShowTips can get a path on a sparse board.
        /// </summary>
        public bool TipsCheckIsGameOver()
        {
            tipsPathList.Clear();
            cubeExpanderForCheckGameOver.Clear();
            return chessBoard.CheckIsGameOver(tipsPathList, ref cubeExpanderForCheckGameOver);
        }

        /// <summary>
        /// Uses the same 24-grid threshold, then calls the board search directly on the existing
        /// path list and check expander.
        /// </summary>
        public bool ReplayCheckIsGameOver()
        {
            if (chessBoard.GetColorGridCount() < 24)
            {
                // 方块数小于24个是不可能结束游戏的
                return false;
            }

            return chessBoard.CheckIsGameOver(tipsPathList, ref cubeExpanderForCheckGameOver);
        }

        /// <summary>
        /// 玩家在某Grid上进行了操作
        /// </summary>
        public void OnPlayerSelectGrid(int gridIndex)
        {
            // After game over, every selection is ignored.
            if (isGameOver)
            {
                Debug.Log("GameOver!");
                return;
            }

            // A coloured grid cannot be part of a new cube.
            if (chessBoard.CheckHasColor(gridIndex))
            {
                // 指定的Grid已上色，不再可以操作
                return;
            }

            // The expander decides from its own state whether this grid is selected, cancelled, or
            // whether the whole selection is dropped.
            GridOp gridOp = cubeExpander.OnSelectGrid(gridIndex);

            int firstSelectGridIndex;
            // On CancelAll, every grid selected so far is sent to the UI as cancelled before the
            // expander is cleared.
            if (gridOp == GridOp.CancelAll)
            {
                List<int> curCubeSelectGridIndex = cubeExpander.GetSelectGridIndexList();
                for (int i = 0; i < curCubeSelectGridIndex.Count; i++)
                {
                    EventManager.Instance.SendEvent(EventType.UI_SendGridOp, curCubeSelectGridIndex[i], GridOp.Cancel, Color.None);
                }
                cubeExpander.Clear();
            }
            else
            {
                // Only a Select carries a colour, taken from the cube face the expander assigns to
                // the new grid; other ops send Color.None.
                Color newGridColor = Color.None;
                if (gridOp == GridOp.Select)
                {
                    newGridColor = cubeExpander.GetNewSelectGridColor();
                }
                EventManager.Instance.SendEvent(EventType.UI_SendGridOp, gridIndex, gridOp, newGridColor);
            }

            // Six selected grids complete a cube net. In that case -1 is sent so the UI clears its
            // first-grid marker.
            bool isCubeExpandSuccess = cubeExpander.GetSelectGridCount() >= 6;
            firstSelectGridIndex = isCubeExpandSuccess ? -1 : cubeExpander.GetFirstSelectGridIndex();
            EventManager.Instance.SendEvent(EventType.UI_OnFirstSelectGridChange, firstSelectGridIndex);
            
            if (isCubeExpandSuccess)
            {
                // 本局cube下面
                bool cubeExpandSuccess = false;
                // Before drawing, the reverter records the cubes, every grid and the score, and
                // combo and round are saved too, so DoRevert can restore exactly the pre-placement
                // state.
                if (cubeExpander.CheckIsValidCube())
                {
                    reverter.ClearRecord();
                    // cube保持到下面的棋盘之前
                    // 这一步需要cube，必须在nextRound前做
                    reverter.OnRecordCube(cubeExpander.GetCurCube(), cubeExpander.GetNextCube());
                    reverter.OnRecordAllGrid(ref chessBoard);
                    // 分数保存到下面的棋盘之前，需要在cubeExpander.DrawColor前做
                    reverter.OnRecordScore(totalScore);
                    recordCombo = combo;
                    recordRoundNum = RoundNum;
                    
                    // Writes the cube colours onto the board; the colour-area list read below
                    // depends on this.
                    cubeExpander.DrawColor();
                    List<SelectGrid> selectGridList = cubeExpander.GetSelectGridList();
                    EventManager.Instance.SendEvent(EventType.UI_OnCubeExpandSuccess, cubeExpander.GetFirstSelectGridIndex(), selectGridList);
                    
                    // 计算分数, 一定要放在cubeExpander.DrawColor后
                    List<ColorArea> newColorAreaList = chessBoard.GetColorAreaList();
                    // Stays 0 in the guide branch, so the bravo record there gets no score.
                    int scoreDiff = 0;
                    
                    // Guide branch: it records the placement, hands the areas to the UI and
                    // returns early. That skips the clear, the game-over check and NextRound;
                    // StartGuideCalculateScore scores a list of areas and advances the round.
                    if (GuiderManager.Instance.CheckIsStopGuideCalculateScore() && newColorAreaList != null && newColorAreaList.Count > 0)
                    {
                        replayData.RecordSelectGrid(selectGridList);
                        bravoMomentReplayData.UpdateBravoMoment(scoreDiff, saveData, selectGridList, RoundNum);
                        EventManager.Instance.SendEvent(EventType.Logic_RequestSaveReplayData);
                        // ColorArea只存储地址
                        Debug.Log(newColorAreaList);
                        EventManager.Instance.SendEvent(EventType.UI_OnGridColorChange_Data, newColorAreaList);
                        return;
                    }
                    
                    // A round advances only here: a valid cube whose area list is null or empty
                    // leaves cubeExpandSuccess false, so NextRound is not called.
                    if (newColorAreaList != null && newColorAreaList.Count > 0)
                    {
                        scoreDiff = CalculateScore(newColorAreaList);
                        totalScore += scoreDiff;

                        // The score label is updated 1000 ms later, together with the elimination
                        // effects scheduled in CalculateScore.
                        if (scoreDiff != 0)
                        {
                            int showWaitTimeMs = 1000;
                            uint uid = TimerManager.Instance.DelayExecByMs(showWaitTimeMs, (param) =>
                            {
                                EventManager.Instance.SendEvent(EventType.UI_OnScoreChange, totalScore, true);
                            });
                            delayExecIdList.Add(uid);
                            UpdateReplayEndWaitTime(showWaitTimeMs);
                        }
                        cubeExpandSuccess = true;
                    }
                    // Only live play is recorded, so a replay does not append to its own data.
                    if (isReplay == false)
                    {
                        replayData.RecordSelectGrid(selectGridList);
                        bravoMomentReplayData.UpdateBravoMoment(scoreDiff, saveData, selectGridList, RoundNum);
                        EventManager.Instance.SendEvent(EventType.Logic_RequestSaveReplayData);
                    }
                }
                else
                {
                    // An invalid cube is rolled back and the round does not advance.
                    cubeExpander.Recover();
                    cubeExpandSuccess = false;
                }
                // Clears the selection whether or not the cube was valid, then refreshes which
                // grids can be selected.
                cubeExpander.Clear();
                EventManager.Instance.SendEvent(EventType.UI_OnCanSelectGridUpdate, cubeExpander.GetCanSelectGridIndexList());

                // Replay checks use the replay rules; when not over, the next cube comes from the
                // recorded dictionary.
                if (isReplay)
                {
                    if (CheckIsReplayGameOver())
                    {
                        OnReplayGameOver();
                    }
                    else
                    {   
                        if (cubeExpandSuccess)
                        {
                            OnReplayNextRound();
                        }
                    }
                }
                else
                {
                    // 目前棋盘状态无法再覆盖当前Cube，游戏结束
                    if (CheckIsGameOver())
                    {
                        TimerManager.Instance.DelayExecByMs(1250f, (param) =>
                        {
                            EventManager.Instance.SendEvent(EventType.UI_OnGameOverTip);
                        });
                    }
                    // 游戏继续进入下一局
                    else
                    {   
                        if (cubeExpandSuccess)
                        {
                            NextRound();
                        }
                    }
                } 
            }
            else
            {
                // Fewer than six grids selected: only the selectable-grid list changes.
                EventManager.Instance.SendEvent(EventType.UI_OnCanSelectGridUpdate, cubeExpander.GetCanSelectGridIndexList());
            }
        }

        /// <summary>
        /// Scores the given areas, shows the new total after 1000 ms, advances the round, and
        /// raises the guide-panel event after 2400 ms.
        /// </summary>
        public void StartGuideCalculateScore(List<ColorArea> colorAreaList)
        {
            Debug.Log("进来了");
            int scoreDiff = CalculateScore(colorAreaList);
            totalScore += scoreDiff;

            if (scoreDiff != 0)
            {
                int showWaitTimeMs = 1000;
                uint uid = TimerManager.Instance.DelayExecByMs(showWaitTimeMs, (param) =>
                {
                    EventManager.Instance.SendEvent(EventType.UI_OnScoreChange, totalScore, true);
                });
                delayExecIdList.Add(uid);
                UpdateReplayEndWaitTime(showWaitTimeMs);
            }

            NextRound();
            TimerManager.Instance.DelayExecByMs(2400f, (param) =>
            {
                EventManager.Instance.SendEvent(EventType.Logic_OnClickGuidePanel);
            });
        }

        /// <summary>
        /// 计算积分
        /// </summary>
        private int CalculateScore(List<ColorArea> colorAreaList)
        {
            // 消除了几种颜色的方块
            int eliminateTypeCount = 0;
            // Maps each area that scored to its base score; the delayed callback shows one label
            // per entry.
            Dictionary<ColorArea, int> colorArea2Score = new Dictionary<ColorArea, int>();
            int scoreBase = 0;
            
            List<Grid> eliminatedGridList = new List<Grid>();
            foreach (ColorArea colorArea in colorAreaList)
            {
                // Only areas that yield at least 3 grids to eliminate count. Each one raises
                // eliminateTypeCount and is scored.
                List<Grid> eliminateGridList = colorArea.GetEliminateGridList(ref chessBoard);
                int cnt = eliminateGridList.Count;
                if (cnt >= 3)
                {
                    eliminateTypeCount++;

                    foreach (Grid grid in eliminateGridList)
                    {
                        // The model is cleared at once and the UI 1000 ms later. The foreach
                        // variable is fresh each iteration, so each callback refers to its own
                        // grid.
                        grid.SetColor(Color.None);
                        eliminatedGridList.Add(grid);
                        Action<object[]> sendUiOp = (param) =>
                        {
                            EventManager.Instance.SendEvent(EventType.UI_OnGridColorChange, grid.GetGridIndex(), Color.None);
                            EventManager.Instance.SendEvent(EventType.UI_OnGridEliminate, grid.GetGridIndex());
                        };
                        int eliminateWaitTimeMs = 1000;
                        uint uid = TimerManager.Instance.DelayExecByMs(eliminateWaitTimeMs, sendUiOp);
                        delayExecIdList.Add(uid);
                        UpdateReplayEndWaitTime(eliminateWaitTimeMs);
                    }

                    // Base score doubles per grid past three: 3 grids give 100, 4 give 200, 5 give
                    // 400.
                    int score = 100 * (int) Math.Pow(2, cnt - 3);
                    scoreBase += score;
                    // Dictionary.Add throws if the same area object appears twice in the list.
                    colorArea2Score.Add(colorArea, score);
                }
            }

            // Any elimination extends the combo; a placement with none resets it to 0.
            if (eliminateTypeCount > 0)
            {
                combo++;
                // Example: areas of 3 and 4 grids give scoreBase 300 and factor 2; with combo 1
                // the result is 2 × 300 × 1 = 600. Four or more areas cap the factor at 8.
                int comboFactor = Math.Min(MAX_COMBO, combo);
                int factor = Math.Min((int)Math.Pow(2, eliminateTypeCount - 1), 8);
                int finalScore = factor * scoreBase * comboFactor;
                // Below 600 is Good, 600 to 1599 is Great, 1600 and above is Bravo; the 600 in the
                // example above is Great.
                EliminateLevel level;
                if (finalScore < 600)
                {
                    level = EliminateLevel.Good;
                }
                else if (finalScore < 1600)
                {
                    level = EliminateLevel.Great;
                }
                else
                {
                    level = EliminateLevel.Bravo;
                }

                // Each area's label shows base × factor, without the combo multiplier, so the
                // labels can sum to less than finalScore.
                int waitTimeMs = 1000;
                uint uid = TimerManager.Instance.DelayExecByMs(waitTimeMs, (param) =>
                {
                    foreach (KeyValuePair<ColorArea, int> kvp in colorArea2Score)
                    {
                        int scorePerLine = kvp.Value * factor;
                        EventManager.Instance.SendEvent(EventType.UI_OnShowAreaScore, scorePerLine,
                            kvp.Key.GetLeftTopGridIndex(), level);
                    }

                    EventManager.Instance.SendEvent(EventType.UI_OnShowPraiseWord, level, comboFactor);
                });
                delayExecIdList.Add(uid);
                UpdateReplayEndWaitTime(waitTimeMs);
                
                return finalScore;
            }
            else
            {
                // Returning 0 keeps totalScore unchanged for a placement with no eliminations.
                combo = 0;
            }
            
            return 0;
        }

        /// <summary>
        /// 玩家点击悔棋按钮触发悔棋
        /// </summary>
        public void TryRevert()
        {
            // Reverting is disabled during replay.
            if (isReplay)
            {
                return;
            }
            // Needs a recorded placement in the reverter and a game that is not over.
            if (!isGameOver && reverter.CheckCanRevert())
            {
                // With no free reverts left, the UI gets DoRevert as a callback. On that path the
                // remaining count is not re-sent from here.
                if (revertTimesRemain <= 0)
                {
                    // 广告弹窗，回调DoRevert
                    EventManager.Instance.SendEvent(EventType.UI_ShowRevertAdvertise, (Action)DoRevert);
                }
                else
                {
                    // Uses a free revert; the decremented count is then pushed to the UI.
                    DoRevert();
                    EventManager.Instance.SendEvent(EventType.UI_OnRevertTimesRemainChange, revertTimesRemain);
                }
            }
            else
            {
                Debug.LogWarning("Can not revert!");
            }
        }

        private void DoRevert()
        {
            // Restores the combo saved just before the reverted placement.
            combo = recordCombo;
            // Floors the count at 0, so a revert taken through the callback path leaves it at 0.
            revertTimesRemain = Math.Max(0, revertTimesRemain - 1);
            // Both expanders are cleared before the reverter restores the board and the player's
            // expander.
            cubeExpander.Clear();
            cubeExpanderForCheckGameOver.Clear();
            
            reverter.OnRevertChessboard(ref chessBoard, ref cubeExpander);
            // Score and round come back from the values recorded before the placement.
            totalScore = reverter.GetRecordScore();
            
            EventManager.Instance.SendEvent(EventType.UI_OnScoreChange, totalScore, false);
            
            RoundNum = recordRoundNum;
            EventManager.Instance.SendEvent(EventType.UI_OnRoundNumChange, RoundNum);
            // The revert button stays disabled until the next round re-enables it.
            EventManager.Instance.SendEvent(EventType.UI_ChangeRevertBtnEnable, false);
            EventManager.Instance.SendEvent(EventType.UI_OnFirstSelectGridChange, -1);
            // Refreshes and persists the snapshot, then rolls the replay and bravo records back to
            // the restored round.
            UpdateSaveData();
            EventManager.Instance.SendEvent(EventType.Logic_RequestSaveGameData);
            replayData.OnRevert();
            bravoMomentReplayData.TryRevert(RoundNum);
            EventManager.Instance.SendEvent(EventType.Logic_RequestSaveReplayData);
        }

        /// <summary>
        /// Clears saved progress, adds 10 points per remaining coloured grid (30 grids add 300),
        /// animates their removal, and sends Logic_OnGameOver later.
        /// </summary>
        private void OnGameOver()
        {
            // 清理掉之前的游戏进度数据
            EventManager.Instance.SendEvent(EventType.Logic_RequestClearGameData);
            int endPerGridAddScore = 10;
            List<Grid> colorGridList = chessBoard.GetColorGridList();
            totalScore += endPerGridAddScore * colorGridList.Count;
            
            // Removal starts at once in live play, or after 1500 ms in replay.
            int showWaitTimeMs = 0;
            if (isReplay)
            {
                showWaitTimeMs = 1500;
            }
            uint uid = TimerManager.Instance.DelayExecByMs(showWaitTimeMs, (param) =>
            {
                foreach (Grid grid in colorGridList)
                {
                    EventManager.Instance.SendEvent(EventType.UI_OnGridColorChange, grid.GetGridIndex(), Color.None);
                    EventManager.Instance.SendEvent(EventType.UI_OnGridEliminate, grid.GetGridIndex());
                    EventManager.Instance.SendEvent(EventType.UI_OnShowAreaScore, endPerGridAddScore, grid.GetGridIndex(), EliminateLevel.Good);
                }
                EventManager.Instance.SendEvent(EventType.UI_OnScoreChange, totalScore, true);
            });
            delayExecIdList.Add(uid);
            UpdateReplayEndWaitTime(showWaitTimeMs);

            // The game-over event comes after 1500 ms, or 3000 ms in replay, so the removal
            // effects play first.
            showWaitTimeMs = 1500;
            if (isReplay)
            {
                showWaitTimeMs = 3000;
            }
            uid = TimerManager.Instance.DelayExecByMs(showWaitTimeMs, (param) =>
            {
                EventManager.Instance.SendEvent(EventType.Logic_OnGameOver);
            });
            delayExecIdList.Add(uid);
            UpdateReplayEndWaitTime(showWaitTimeMs);
            EventManager.Instance.SendEvent(EventType.Logic_RequestSaveReplayData);
        }

        public int GetTotalScore()
        {
            return totalScore;
        }

        /// <summary>
        /// A bravo start grants 2 free reverts, otherwise 0. RoundNum is not reset here; FirstRound
        /// sets it.
        /// </summary>
        public void OnNewGame(bool startBravo)
        {
            revertTimesRemain = startBravo ? 2 : 0;
            combo = 0;
            isGameOver = false;
            totalScore = 0;
            chessBoard.OnNewGame();
            cubeExpander.Clear();
            cubeExpanderForCheckGameOver.Clear();
            EventManager.Instance.SendEvent(EventType.UI_OnCanSelectGridUpdate, cubeExpander.GetCanSelectGridIndexList());
            // Leaves replay mode and empties both replay records, so the new game starts its own
            // recording.
            isReplay = false;
            isStopReplay = false;
            replayRatioIndex = 0;
            replayData.Clear();
            bravoMomentReplayData.Clear();
        }

        /// <summary>
        /// Shows a path only when the search finds the game still playable and has filled a
        /// non-empty path.
        /// </summary>
        public void ShowTips()
        {
            if (!TipsCheckIsGameOver() && tipsPathList.Count > 0)
            {
                // Builds a debug string such as "path: 3 -> 4 -> ".
                string pathStr = "path: ";
                foreach (int i in tipsPathList)
                {
                    pathStr += i + " -> ";
                }
                Debug.Log(pathStr);
                EventManager.Instance.SendEvent(EventType.UI_ShowTipsGrid, tipsPathList);
            }
        }

        /// <summary>
        /// Restores the board and counters, refreshes the snapshot, then takes copies of the saved
        /// replay and bravo records.
        /// </summary>
        public void TryRecoverToLastGame(GameSaveData saveData, ReplayData _replayData, BravoMomentReplayData _bravoMomentData)
        {
            TryRecoverToLastGame(saveData);
            UpdateSaveData();
            replayData.CopyFrom(_replayData);
            bravoMomentReplayData.CopyFrom(_bravoMomentData);
        }

        public void TryRecoverToLastGame(GameSaveData saveData)
        {
            // 玩家上次退出游戏时保存的数据做处理
            chessBoard.OnNewGame();
            // The board has just been reset; both expanders and the tip path are cleared so
            // nothing from the previous game remains.
            cubeExpander.Clear();
            cubeExpanderForCheckGameOver.Clear();
            tipsPathList.Clear();
            
            // Counters come straight from the saved snapshot, then the UI is updated to match.
            revertTimesRemain = saveData.revertTimesRemain;
            combo = saveData.combo;
            RoundNum = saveData.roundNum;
            totalScore = saveData.totalScore;
            EventManager.Instance.SendEvent(EventType.UI_OnRoundNumChange, RoundNum);
            EventManager.Instance.SendEvent(EventType.UI_OnScoreChange, totalScore, false);
            EventManager.Instance.SendEvent(EventType.UI_ChangeRevertBtnEnable, true);
            EventManager.Instance.SendEvent(EventType.UI_OnRevertTimesRemainChange, revertTimesRemain);
            
            // Next before current, matching FirstRound.
            Cube nextCube = saveData.GetNextCube();
            cubeExpander.SetNextCube(nextCube);

            Cube curCube = saveData.GetCurCube();
            cubeExpander.SetCurCube(curCube);

            // 获得一个cube后，就要保存棋盘状态
            reverter.OnFirstRound();

            EventManager.Instance.SendEvent(EventType.UI_OnCubeChange, curCube, nextCube, CubeChangeType.Init);
            
            // Each record pairs a grid index with a colour; indices the board cannot find are
            // skipped.
            var recordList = saveData.gridRecordList;
            for (int i = 0; i < recordList.Count; i++)
            {
                Grid grid = chessBoard.FindGrid(recordList[i].Item1);
                if (grid != null)
                {
                    grid.SetColor(recordList[i].Item2);
                    EventManager.Instance.SendEvent(EventType.UI_OnGridColorChange, grid.GetGridIndex(), recordList[i].Item2);
                }
            }
        }

        /// <summary>
        /// Writes every counter and both cube types into the saveData field; both current and next
        /// cubes must be set before calling.
        /// </summary>
        private void UpdateSaveData()
        {
            saveData.combo = combo;
            saveData.revertTimesRemain = revertTimesRemain;
            saveData.roundNum = RoundNum;
            saveData.totalScore = totalScore;
            saveData.curCubeType = cubeExpander.GetCurCube().GetCubeType();
            saveData.nextCubeType = cubeExpander.GetNextCube().GetCubeType();
            saveData.gridRecordList = chessBoard.GetGridRecordList();
        }

        public GameSaveData GetSaveGameData()
        {
            return saveData;
        }

        /// <summary>
        /// Guide setup: round 1, score 0, and both cubes fixed to Blue_Yellow_Red; here the current
        /// cube is set before the next one.
        /// </summary>
        public void InitChessboardForGuide()
        {
            RoundNum = 1;
            totalScore = 0;
            EventManager.Instance.SendEvent(EventType.UI_OnRoundNumChange, RoundNum);
            EventManager.Instance.SendEvent(EventType.UI_OnScoreChange, totalScore, false);
            EventManager.Instance.SendEvent(EventType.UI_ChangeRevertBtnEnable, true);

            Cube curCube = new Cube(CubeType.Blue_Yellow_Red);
            cubeExpander.SetCurCube(curCube);

            Cube nextCube = new Cube(CubeType.Blue_Yellow_Red);
            cubeExpander.SetNextCube(nextCube);

            // 获得一个cube后，就要保存棋盘状态
            reverter.OnFirstRound();
            EventManager.Instance.SendEvent(EventType.UI_OnCubeChange, curCube, nextCube, CubeChangeType.Init);
            // Refreshes the snapshot and records this state as the replay start.
            UpdateSaveData();
            SaveReplayData();
        }

        public BravoMomentReplayData GetBravoMomentReplayData()
        {
            return bravoMomentReplayData;
        }

        /// <summary>
        /// The replayData parameter shadows the field: the game is rebuilt from the parameter's
        /// start snapshot, and the recorded field is left alone.
        /// </summary>
        public void OnReplayStart(ReplayData replayData, ReplayType replayType)
        {
            TryRecoverToLastGame(replayData.replayStartData);
            this.replayType = replayType;
            isReplay = true;
            isGameOver = false;
            isStopReplay = false;
            replayRatioIndex = 0;
            // Uses the given op list and cube dictionary without copying them.
            replayOpList = replayData.opList;
            this.replayNextCubeTypeDict = replayData.replayNextCubeTypeDict;
            replayCurIndex = 0;
            // At 1x the first operation is played after 75 Update calls.
            replayNextOpFrameNum = replayFrameSpeed / replayRatioList[replayRatioIndex];
            replayOpCnt = 0;
            // Resets game speed to match replayRatioIndex 0.
            Time.timeScale = 1.0f;
        }

        /// <summary>
        /// Natural end of a replay: leaves replay mode, restores normal speed, cancels pending
        /// effects and notifies listeners.
        /// </summary>
        private void OnReplayOver()
        {
            Debug.Log("OnReplayOver");
            isReplay = false;
            Time.timeScale = 1.0f;
            CleanAllDelay();
            EventManager.Instance.SendEvent(EventType.Logic_OnReplayOver);
        }

        /// <summary>
        /// Stops a replay from outside, with the same cleanup as OnReplayOver but without the
        /// Logic_OnReplayOver event.
        /// </summary>
        public void OnEndReplay()
        {
            isReplay = false;
            Time.timeScale = 1.0f;
            CleanAllDelay();
        }

        public ReplayData GetReplayData()
        {
            return replayData;
        }

        public void Update()
        {
            // Does nothing outside replay or when there are no recorded operations.
            if (isReplay && !ReferenceEquals(replayOpList, null) && replayOpList.Count > 0)
            {
                // Time.deltaTime is scaled by Time.timeScale, so at 2x speed the wait drains about
                // twice as fast in real time.
                replayEndWaitTime -= (int) Mathf.Floor(Time.deltaTime * 1000);
                // While paused, the wait keeps draining, but no operation plays and auto-end is
                // not checked.
                if (!isStopReplay)
                {
                    // At 2x the interval is 75 / 2 = 37.5 Update calls.
                    replayNextOpFrameNum--;
                    if (replayNextOpFrameNum < 0)
                    {
                        ReplayOneOp();
                        replayNextOpFrameNum = replayFrameSpeed / replayRatioList[replayRatioIndex];
                        // After every sixth operation (one full cube) it adds 180 / ratio extra
                        // Update calls, for example 180 at 1x.
                        if (replayOpCnt == 0)
                        {
                            replayNextOpFrameNum += replayWaitFxPlayFrameNum / replayRatioList[replayRatioIndex];
                        }
                    }
                    CheckReplayAutoEnd();
                }
            }
        }

        /// <summary>
        /// Replays one recorded grid index through the live selection path, then advances the
        /// cursor.
        /// </summary>
        private void ReplayOneOp()
        {
            if (replayCurIndex < replayOpList.Count)
            {
                OnPlayerSelectGrid(replayOpList[replayCurIndex]);
                replayCurIndex++;
                replayOpCnt = (replayOpCnt + 1) % 6;
            }
        }

        /// <summary>
        /// 游戏改帧率需要改这个
        /// </summary>
        private void CheckReplayAutoEnd()
        {
            // Ends the replay once every operation has played and the longest pending effect has
            // had its time.
            if (replayCurIndex >= replayOpList.Count && replayEndWaitTime <= 0)
            {
                OnReplayOver();
            }
        }

        /// <summary>
        /// Cancels each stored id; the list itself is kept.
        /// </summary>
        private void CleanAllDelay()
        {
            foreach (uint uid in delayExecIdList)
            {
                TimerManager.Instance.CancelDelayExec(uid);
            }
        }

        /// <summary>
        /// Keeps the maximum, not a sum: scheduling 1000 then 1500 leaves 1500.
        /// </summary>
        private void UpdateReplayEndWaitTime(int timeMs)
        {
            if (timeMs > replayEndWaitTime)
            {
                replayEndWaitTime = timeMs;
            }
        }

        /// <summary>
        /// Toggles pause; Update stops playing operations while isStopReplay is true.
        /// </summary>
        public void SetReplayStopOrContinue()
        {
            isStopReplay = !isStopReplay;
        }

        /// <summary>
        /// Cycles the speed 1 → 2 → 4 → 1 and applies it to Time.timeScale, so timer delays and the
        /// frame interval both change.
        /// </summary>
        public void SetNextReplaySpeed()
        {
            replayRatioIndex = (replayRatioIndex + 1) % replayRatioList.Count;
            Time.timeScale = replayRatioList[replayRatioIndex];
        }

        /// <summary>
        /// Replay version of the end bonus: 10 points per coloured grid, shown after 1500 ms. It
        /// does not clear saved progress or raise Logic_OnGameOver; the replay finishes through
        /// CheckReplayAutoEnd.
        /// </summary>
        private void OnReplayGameOver()
        {
            int endPerGridAddScore = 10;
            List<Grid> colorGridList = chessBoard.GetColorGridList();
            totalScore += endPerGridAddScore * colorGridList.Count;

            int showWaitTimeMs = 1500;
            uint uid = TimerManager.Instance.DelayExecByMs(showWaitTimeMs, (param) =>
            {
                foreach (Grid grid in colorGridList)
                {
                    EventManager.Instance.SendEvent(EventType.UI_OnGridColorChange, grid.GetGridIndex(), Color.None);
                    EventManager.Instance.SendEvent(EventType.UI_OnGridEliminate, grid.GetGridIndex());
                    EventManager.Instance.SendEvent(EventType.UI_OnShowAreaScore, endPerGridAddScore, grid.GetGridIndex(), EliminateLevel.Good);
                }
                EventManager.Instance.SendEvent(EventType.UI_OnScoreChange, totalScore, true);
            });
            delayExecIdList.Add(uid);
            UpdateReplayEndWaitTime(showWaitTimeMs);
        }

        /// <summary>
        /// Replay round advance: the next cube type is read from the dictionary for the new round,
        /// and a missing key throws KeyNotFoundException. Nothing is saved or recorded.
        /// </summary>
        private void OnReplayNextRound()
        {
            RoundNum++;
            EventManager.Instance.SendEvent(EventType.UI_OnRoundNumChange, RoundNum);
            EventManager.Instance.SendEvent(EventType.UI_ChangeRevertBtnEnable, true);

            cubeExpander.Clear();
            Cube cube = new Cube(replayNextCubeTypeDict[RoundNum]);
            cubeExpander.SetNextCube(cube);

            // 获得一个cue后，就要保存棋盘状态
            reverter.OnNextRound();

            EventManager.Instance.SendEvent(EventType.UI_OnCubeChange, cubeExpander.GetCurCube(), cube, CubeChangeType.Next);
        }

        /// <summary>
        /// Called inside OnPlayerSelectGrid before ReplayOneOp increments the cursor, so
        /// replayCurIndex is still the index of the operation being processed.
        /// </summary>
        public bool CheckIsReplayGameOver()
        {
            Debug.Log("replayOpList.Count == " + replayOpList.Count);
            Debug.Log("replayCurIndex == " + replayCurIndex);
            bool isReplayGameOver = ReplayCheckIsGameOver();
            Debug.Log("isReplayGameOver = " + isReplayGameOver.ToString());
            // From the last operation on, NormalReplay forces game over and BravoReplay forces it
            // off; other replay types keep the search result.
            if (replayCurIndex >= replayOpList.Count - 1)
            {
                Debug.Log("this.replayType = " + replayType);
                switch (replayType)
                {
                    case ReplayType.NormalReplay:
                        Debug.Log("ReplayType.NormalReplay");
                        isReplayGameOver = true;
                        break;
                    case ReplayType.BravoReplay:
                        Debug.Log("ReplayType.BravoReplay");
                        isReplayGameOver = false;
                        break;
                }

                return isReplayGameOver;
            }

            return isReplayGameOver;
        }

        /// <summary>
        /// Cancels a partial selection: each selected grid is sent to the UI as cancelled, then the
        /// first-grid marker and the selectable list are reset.
        /// </summary>
        public void CloseNowCubeExpander()
        {
            List<int> curCubeSelectGridIndex = cubeExpander.GetSelectGridIndexList();
            for (int i = 0; i < curCubeSelectGridIndex.Count; i++)
            {
                EventManager.Instance.SendEvent(EventType.UI_SendGridOp, curCubeSelectGridIndex[i], GridOp.Cancel,
                    Color.None);
            }

            cubeExpander.Clear();
            EventManager.Instance.SendEvent(EventType.UI_OnFirstSelectGridChange, -1);
            EventManager.Instance.SendEvent(EventType.UI_OnCanSelectGridUpdate, cubeExpander.GetCanSelectGridIndexList());
        }

        /// <summary>
        /// Sets isGameOver first, so later selections are ignored, then runs the end sequence.
        /// </summary>
        public void initiativeOverGame()
        {
            isGameOver = true;
            OnGameOver();
        }

        /// <summary>
        /// True only when the board has no coloured grids.
        /// </summary>
        public bool NoAct()
        {
            if (chessBoard.GetColorGridCount() <= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Colours eight fixed grids red, sets both cubes to Blue_Yellow_Red (next before current),
        /// records the reverter start, refreshes both snapshots and requests a save.
        /// </summary>
        public void lookOverAd()
        {
            List<Tuple<int, Color>> presetGridList = new List<Tuple<int, Color>>()
            {
                new Tuple<int, Color>(21, Color.Red),
                new Tuple<int, Color>(23, Color.Red),
                new Tuple<int, Color>(30, Color.Red),
                new Tuple<int, Color>(32, Color.Red),
                new Tuple<int, Color>(48, Color.Red),
                new Tuple<int, Color>(50, Color.Red),
                new Tuple<int, Color>(57, Color.Red),
                new Tuple<int, Color>(59, Color.Red),
            };
            for (int i = 0; i < presetGridList.Count; i++)
            {
                Grid grid = chessBoard.FindGrid(presetGridList[i].Item1);
                if (grid != null)
                {
                    grid.SetColor(presetGridList[i].Item2);
                    EventManager.Instance.SendEvent(EventType.UI_OnGridColorChange, grid.GetGridIndex(), presetGridList[i].Item2);
                }
            }
            Cube curCube = new Cube(CubeType.Blue_Yellow_Red);

            Cube nextCube = new Cube(CubeType.Blue_Yellow_Red);
            cubeExpander.SetNextCube(nextCube);
            cubeExpander.SetCurCube(curCube);

            // 获得一个cube后，就要保存棋盘状态
            reverter.OnFirstRound();
            EventManager.Instance.SendEvent(EventType.UI_OnCubeChange, curCube, nextCube, CubeChangeType.Init);
            Debug.Log("有执行吗");
            UpdateSaveData();
            SaveReplayData();
            EventManager.Instance.SendEvent(EventType.Logic_RequestSaveGameData);
        }

        /// <summary>
        /// Colours grids 0, 1, 2, 11 and 20 blue, builds one area from them, and logs how many of
        /// its grids would be eliminated.
        /// </summary>
        public void Test()
        {
            List<int> gridIndexList = new List<int>() { 0, 1, 2, 11, 20 };
            ColorArea colorArea = new ColorArea();
            Grid grid = null;
            foreach (var i in gridIndexList)
            {
                grid = chessBoard.FindGrid(i);
                grid.SetColor(Color.Blue);
                colorArea.AddGrid(ref grid);
            }

            int n = colorArea.GetEliminateGridList(ref chessBoard).Count;
            Debug.Log($"n is {n}");
        }
    }
}
