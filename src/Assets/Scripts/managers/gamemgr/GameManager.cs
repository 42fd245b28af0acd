/*
 * Singleton manager that connects event-bus messages to a GameLogic instance and to local storage.
 * OnAllManagerInit registers the handlers, then creates the GameLogic and loads the stored high
 * score, and BeforeAllManagerDestroy unregisters the same handlers. Handlers and methods that
 * forward to GameLogic dereference gameLogic, so they rely on OnAllManagerInit having run; Update
 * checks for null itself. Game state, replays, the guide flag and the high score are read and
 * written through LocalDataManager under string keys. A finished game's score goes to the
 * leaderboard, whose rank decides whether the high score changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Assets.Scripts.Logic;
using Assets.Scripts.managers.uimgr;
using Assets.Scripts.utility.CommonMethod;
using Core.Events;
using Assets.Scripts.managers.localdatamgr;
using Assets.Scripts.utility.Singleton;
using Assets.Scripts.utility.CommonInterface;
using Assets.Scripts.SavaData;
using EventType = Core.Events.EventType;

namespace Assets.Scripts.managers.gamemgr
{
    public class GameManager : TSingleton<GameManager>, IManager, IInit, IUpdate, IDestroy, IOnAllManagerInit, IBeforeAllManagerDestroy
    {
        private GameLogic gameLogic;
        private int historyHighScore;

        /// <summary>
        /// historyHighScore starts at 0 and is replaced from local data in OnAllManagerInit.
        /// </summary>
        private GameManager()
        {
            historyHighScore = 0;
        }
        #region 生命周期相关

        /// <summary>
        /// Forwards the frame to gameLogic and skips frames before OnAllManagerInit creates it.
        /// </summary>
        public void Update()
        {
            if (gameLogic != null)
            {
                gameLogic.Update();
            }
        }

        public void Init()
        {

        }

        public void Destroy()
        {

        }

        #endregion
        #region 事件回调
        /// <summary>
        /// Deals the first round, then branches on the HasFinishGuide flag. Without the flag it
        /// sends the new-game, guide-board, clear-save and guide-restart events in that order and
        /// stops, so no banner ad or recovery prompt appears. With the flag it requests the banner
        /// ad with delay 0 and offers recovery when a saved game exists.
        /// </summary>
        private void OnRequestGameStart()
        {
            gameLogic.FirstRound(false);

            if (!HasFinishGuide())
            {
                EventManager.Instance.SendEvent(EventType.Logic_NewGame);
                EventManager.Instance.SendEvent(EventType.Logic_InitChessboardForGuide);
                EventManager.Instance.SendEvent(EventType.Logic_RequestClearGameData);
                EventManager.Instance.SendEvent(EventType.Logic_REStartGuide);

                return;
            }

            EventManager.Instance.SendEvent<int>(EventType.Ad_ShowBannerAdDelay, 0);
            
            // HasSaveData also loads the saved game and replays into gameLogic when it finds them,
            // so that state is in place before the prompt opens.
            if (HasSaveData())
            {
                OpenRecoverPanel();
            }
        }

        private void OnClickGrid(int gridIndex)
        {
            gameLogic.OnPlayerSelectGrid(gridIndex);
        }

        private void OnRequestRevert()
        {
            gameLogic.TryRevert();
        }

        #endregion
        public void OnAllManagerInit()
        {
            EventManager.Instance.RegisterEventHandler<Action>(EventType.Logic_OnGameOver, OnGameOver);
            EventManager.Instance.RegisterEventHandler<Action<bool>>(EventType.Logic_NewGame, OnNewGame);
            EventManager.Instance.RegisterEventHandler<Action>(EventType.Logic_RequestGameStart, OnRequestGameStart);
            EventManager.Instance.RegisterEventHandler<Action<int>>(EventType.Logic_OnClickGrid, OnClickGrid);
            EventManager.Instance.RegisterEventHandler<Action>(EventType.Logic_RequestRevert, OnRequestRevert);
            EventManager.Instance.RegisterEventHandler<Action>(EventType.Logic_RequestRecoverLastGame, OnRequestRecoverLastGame);
            EventManager.Instance.RegisterEventHandler<Action>(EventType.Logic_RequestSaveGameData, OnRequestSaveGameData);
            EventManager.Instance.RegisterEventHandler<Action>(EventType.Logic_RequestClearGameData, OnRequestClearGameData);
            EventManager.Instance.RegisterEventHandler<Action>(EventType.Logic_InitChessboardForGuide, OnInitChessboardForGuide);
            EventManager.Instance.RegisterEventHandler<Action<ReplayType>>(EventType.Logic_RequestGameReplay, OnRequestGameReplay);
            EventManager.Instance.RegisterEventHandler<Action>(EventType.Logic_RequestSaveReplayData, OnRequestSaveReplayData);
            EventManager.Instance.RegisterEventHandler<Action>(EventType.Logic_RequestEndGameReplay, OnRequestEndGameReplay);
            EventManager.Instance.RegisterEventHandler<Action>(EventType.Logic_RequestStopOrContinueGameReplay, OnRequestStopOrContinueGameReplay);
            EventManager.Instance.RegisterEventHandler<Action>(EventType.Logic_RequestSetGameReplayRatio, OnRequestSetGameReplayRatio);
            EventManager.Instance.RegisterEventHandler<Action<List<ColorArea>>>(EventType.Logic_StartGuideEliminate, OnStartGuideEliminate);

            gameLogic = new GameLogic();

            // Defaults to 0 when no HistoryHighScore value is stored.
            historyHighScore = TSingleton<LocalDataManager>.Instance.ReadLocalData<int>("HistoryHighScore", 0);

            TSingleton<UIManager>.Instance.OpenUI("MainPanel");
        }

        /// <summary>
        /// Mirrors OnAllManagerInit handler for handler, with matching delegate types; keep the two
        /// lists in step when adding an event.
        /// </summary>
        public void BeforeAllManagerDestroy()
        {
            EventManager.Instance.UnRegisterEventHandler<Action>(EventType.Logic_OnGameOver, OnGameOver);
            EventManager.Instance.UnRegisterEventHandler<Action<bool>>(EventType.Logic_NewGame, OnNewGame);
            EventManager.Instance.UnRegisterEventHandler<Action>(EventType.Logic_RequestGameStart, OnRequestGameStart);
            EventManager.Instance.UnRegisterEventHandler<Action<int>>(EventType.Logic_OnClickGrid, OnClickGrid);
            EventManager.Instance.UnRegisterEventHandler<Action>(EventType.Logic_RequestRevert, OnRequestRevert);
            EventManager.Instance.UnRegisterEventHandler<Action>(EventType.Logic_RequestRecoverLastGame, OnRequestRecoverLastGame);
            EventManager.Instance.UnRegisterEventHandler<Action>(EventType.Logic_RequestSaveGameData, OnRequestSaveGameData);
            EventManager.Instance.UnRegisterEventHandler<Action>(EventType.Logic_RequestClearGameData, OnRequestClearGameData);
            EventManager.Instance.UnRegisterEventHandler<Action>(EventType.Logic_InitChessboardForGuide, OnInitChessboardForGuide);
            EventManager.Instance.UnRegisterEventHandler<Action<ReplayType>>(EventType.Logic_RequestGameReplay, OnRequestGameReplay);
            EventManager.Instance.UnRegisterEventHandler<Action>(EventType.Logic_RequestSaveReplayData, OnRequestSaveReplayData);
            EventManager.Instance.UnRegisterEventHandler<Action>(EventType.Logic_RequestEndGameReplay, OnRequestEndGameReplay);
            EventManager.Instance.UnRegisterEventHandler<Action>(EventType.Logic_RequestStopOrContinueGameReplay, OnRequestStopOrContinueGameReplay);
            EventManager.Instance.UnRegisterEventHandler<Action>(EventType.Logic_RequestSetGameReplayRatio, OnRequestSetGameReplayRatio);
            EventManager.Instance.UnRegisterEventHandler<Action<List<ColorArea>>>(EventType.Logic_StartGuideEliminate, OnStartGuideEliminate);
        }


        /// <summary>
        /// Holds the value loaded at init, changed only when a game ends at leaderboard rank 1.
        /// </summary>
        public int GetHistoryHighScore()
        {
            return historyHighScore;
        }

        #region 事件回调

        /// <summary>
        /// Adds the score to the leaderboard and treats a rank of 10 or better as a high score. The
        /// UI is told the score for any such rank, but historyHighScore and its stored copy change
        /// only at rank 1. Example with stored leaderboard scores 80 and 60: a score of 70 ranks 2,
        /// so the panel shows a high score while historyHighScore is left as it was.
        /// </summary>
        private void OnGameOver()
        {
            int curScore = gameLogic.GetTotalScore();
            int rank = TSingleton<LeaderboardDataCom>.Instance.AddData(curScore);
            bool highScore = rank <= 10;
            //保存最高分
            if (highScore)
            {
                EventManager.Instance.SendEvent<int>(EventType.UI_OnHistoryHighScoreChange, curScore);
                if (rank == 1)
                {
                    historyHighScore = curScore;
                    TSingleton<LocalDataManager>.Instance.WriteLocalData("HistoryHighScore", historyHighScore);
                }
            }

            TSingleton<UIManager>.Instance.OpenUI("GameOverPanel", highScore, curScore);
            TSingleton<UIManager>.Instance.CloseUIPanel("MainPanel");
            TSingleton<UIManager>.Instance.CloseUIPanel("MenuPanel");
        }

        /// <summary>
        /// Resets the UI before resetting the logic, so UI events raised while the logic resets and
        /// deals the first round arrive after the reset. lookOverAd runs only when startBravo is
        /// set.
        /// </summary>
        private void OnNewGame(bool startBravo = false)
        {
            EventManager.Instance.SendEvent(EventType.UI_ResetUI);

            gameLogic.OnNewGame(startBravo);
            gameLogic.FirstRound(startBravo);

            if(startBravo)
            {
                gameLogic.lookOverAd();
            }
        }

        public void ShowTips()
        {
            gameLogic.ShowTips();
        }

        public void initiativeOverGame()
        {
            gameLogic.CloseNowCubeExpander();
            gameLogic.initiativeOverGame();
        }
        public void CloseNowCubeExpander()
        {
            gameLogic.CloseNowCubeExpander();
        }

        public bool GameNoAct()
        {
            return gameLogic.NoAct();
        }

        /// <summary>
        /// Besides reporting whether GameSaveData exists, it restores that save into gameLogic when
        /// found. The stored replay and bravo-moment replay data are passed along exactly as
        /// ReadLocalData returns them.
        /// </summary>
        private bool HasSaveData()
        {
            GameSaveData gameSaveData = TSingleton<LocalDataManager>.Instance.ReadLocalData<GameSaveData>("GameSaveData");
            if (gameSaveData != null)
            {
                gameLogic.TryRecoverToLastGame(gameSaveData, TSingleton<LocalDataManager>.Instance.ReadLocalData<ReplayData>("ReplayData"), TSingleton<LocalDataManager>.Instance.ReadLocalData<BravoMomentReplayData>("BravoMomentReplayData"));
            }
            return gameSaveData != null;
        }

        /// <summary>
        /// Confirming only sends Logic_RequestRecoverLastGame, because HasSaveData already restored
        /// the game. Cancelling deletes the save and starts a new game with startBravo false.
        /// </summary>
        private void OpenRecoverPanel()
        {
            CommonMethod.ShowHintBox("继续上一局?"
                                   , "继续"
                                   , "取消"
                                   , () =>
                                   {
                                       EventManager.Instance.SendEvent(EventType.Logic_RequestRecoverLastGame);
                                   }
                                   , () =>
                                   {
                                       EventManager.Instance.SendEvent(EventType.Logic_RequestClearGameData);
                                       EventManager.Instance.SendEvent<bool>(EventType.Logic_NewGame, false);
                                   });
        }

        private void OnStartGuideEliminate(List<ColorArea> data)
        {
            gameLogic.StartGuideCalculateScore(data);
        }

        private void OnRequestRecoverLastGame()
        {

        }

        // 游戏数据在每一局游戏开始时存储一次，保证有一份数据可以用来复盘
        private void OnRequestSaveGameData()
        {
            GameSaveData gameSaveData = gameLogic.GetSaveGameData();
            TSingleton<LocalDataManager>.Instance.WriteLocalData("GameSaveData", gameSaveData);
        }

        /// <summary>
        /// Removes only GameSaveData; ReplayData and BravoMomentReplayData stay stored, so a replay
        /// can still be requested afterwards.
        /// </summary>
        private void OnRequestClearGameData()
        {
            Debug.LogWarning("clear");
            TSingleton<LocalDataManager>.Instance.RemoveLocalData("GameSaveData");
        }

        private void OnInitChessboardForGuide()
        {
            gameLogic.InitChessboardForGuide();
        }

        /// <summary>
        /// Returns false when the flag was never stored.
        /// </summary>
        private bool HasFinishGuide()
        {
            return TSingleton<LocalDataManager>.Instance.ReadLocalData<bool>("HasFinishGuide", false);
        }

        /// <summary>
        /// Returns the in-memory bravo-moment data held by gameLogic, not the stored copy.
        /// </summary>
        public BravoMomentReplayData GetBravoMomentData()
        {
            return gameLogic.GetBravoMomentReplayData();
        }
        /// <summary>
        /// ReplayType.NormalReplay reads ReplayData, and any other type reads
        /// BravoMomentReplayData, which the assignment shows derives from ReplayData. A missing
        /// record, or a null or empty operation list, only logs and returns. Otherwise the
        /// game-over panel hides, the replay panel opens with the type, and gameLogic starts
        /// replaying.
        /// </summary>
        private void OnRequestGameReplay(ReplayType replayType)
        {
            ReplayData replayData = null;
            if (replayType == ReplayType.NormalReplay)
            {
                replayData = TSingleton<LocalDataManager>.Instance.ReadLocalData<ReplayData>("ReplayData");
            }
            else
            {
                replayData = TSingleton<LocalDataManager>.Instance.ReadLocalData<BravoMomentReplayData>("BravoMomentReplayData");
            }
            if (replayData == null || replayData.opList == null || replayData.opList.Count <= 0)
            {
                Debug.LogFormat("No replayData! ReplayType is {0}", replayType.ToString());
                return;
            }
            EventManager.Instance.SendEvent(EventType.UI_HideGameOverPanel);
            UIManager.Instance.OpenUI("ReplayPanel", replayType);
            gameLogic.OnReplayStart(replayData, replayType);
        }
        /// <summary>
        /// Repeats the lookup and checks of OnRequestGameReplay without opening panels or starting
        /// a replay, so a caller can test first. It logs the same message when no replay is found.
        /// </summary>
        public bool HaveOnRequestGameReplay(ReplayType replayType)
        {
            ReplayData replayData = null;
            if (replayType == ReplayType.NormalReplay)
            {
                replayData = TSingleton<LocalDataManager>.Instance.ReadLocalData<ReplayData>("ReplayData");
            }
            else
            {
                replayData = TSingleton<LocalDataManager>.Instance.ReadLocalData<BravoMomentReplayData>("BravoMomentReplayData");
            }
            if (replayData == null || replayData.opList == null || replayData.opList.Count <= 0)
            {
                Debug.LogFormat("No replayData! ReplayType is {0}", replayType.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Overwrites both replay records with the current game's data each time it runs.
        /// </summary>
        private void OnRequestSaveReplayData()
        {
            TSingleton<LocalDataManager>.Instance.WriteLocalData("ReplayData", gameLogic.GetReplayData());
            TSingleton<LocalDataManager>.Instance.WriteLocalData("BravoMomentReplayData", gameLogic.GetBravoMomentReplayData());
        }

        private void OnRequestEndGameReplay()
        {
            gameLogic.OnEndReplay();
        }

        private void OnRequestStopOrContinueGameReplay()
        {
            gameLogic.SetReplayStopOrContinue();
        }

        private void OnRequestSetGameReplayRatio()
        {
            gameLogic.SetNextReplaySpeed();
        }

        #endregion

        // 测试用 保存最近一局游戏bravo时刻对应的数据
        public void Test()
        {
            TSingleton<LocalDataManager>.Instance.WriteLocalData("BravoMomentReplayData", gameLogic.GetBravoMomentReplayData());
        }
    }
}
