/*
 * Keeps a one-step snapshot of the board so a round can be undone once. Callers record every
 * grid's index and color, the current and next cube, and a score. OnRevertChessboard then writes
 * the grid colors and cubes back and raises UI events for them. CheckCanRevert allows a revert
 * only when a snapshot exists and none has been used since the last OnFirstRound or OnNextRound.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.managers.timermgr;
using Core.Events;
using UnityEngine;
using Assets.Scripts.utility.Singleton;
using EventType = Core.Events.EventType;

namespace Assets.Scripts.Logic
{
    public class ChessboardReverter
    {
        /// <summary>
        /// Pairs of grid index and color filled by OnRecordAllGrid. The list only grows until
        /// ClearRecord empties it, and pairs are replayed in list order, so a later pair for the
        /// same index wins.
        /// </summary>
        private List<Tuple<int, Color>> lastGridStateList;
        private Cube recordCurCube;
        private Cube recordNextCube;
        /// <summary>
        /// Kept apart from the grid and cube record: ClearRecord does not reset it.
        /// </summary>
        private int recordScore;
        private bool hasRevertThisRound; //是否已经在这一轮进行回退

        public ChessboardReverter()
        {
            hasRevertThisRound = false;
            lastGridStateList = new List<Tuple<int, Color>>();
        }

        //调用于棋盘初始化和自动刷新第一回合上
        public void OnFirstRound()
        {
            hasRevertThisRound = false; //该回合还未进行回退
            ClearRecord();
        }

        //调用于下一轮的开始
        public void OnNextRound()
        {
            hasRevertThisRound = false; //该回合还未进行回退
        }

        //清空当前棋盘状态记录
        public void ClearRecord()
        {
            lastGridStateList.Clear();
            recordCurCube = null;
            recordNextCube = null;
        }

        //检查该轮是否能执行回退
        public bool CheckCanRevert()
        {
            //一轮只能使用一次回退，有回退记录的情况下执行
            return !hasRevertThisRound && lastGridStateList.Count > 0;
        }

        //进行棋盘回退
        public void OnRevertChessboard(ref ChessBoard chessBoard, ref CubeExpander cubeExpander)
        {
            hasRevertThisRound = true;
            //进行棋盘回退，对应每个格子颜色回退
            for (int i = 0; i < lastGridStateList.Count; ++i)
            {
                var grid = chessBoard.FindGrid(lastGridStateList[i].Item1);
                // An index the board no longer resolves is skipped, and no event is sent for it.
                if (grid == null)
                {
                    continue;
                }
                grid.SetColor(lastGridStateList[i].Item2);
                EventManager.Instance.SendEvent(EventType.UI_OnGridColorChange,
                    grid.GetGridIndex(), lastGridStateList[i].Item2);
            }
            //回退方块状态
            cubeExpander.SetNextCube(recordNextCube);
            // Must come after SetNextCube, which also moves the expander's old next cube into its
            // current slot. Setting the current cube first would be overwritten by that shift.
            cubeExpander.SetCurCube(recordCurCube);
            //send event
            EventManager.Instance.SendEvent(EventType.UI_OnCubeChange, recordCurCube, recordNextCube, CubeChangeType.Revert);
        }

        //记录当前chessboard的状态
        public void OnRecordAllGrid(ref ChessBoard chessBoard)
        {
            var gridList = chessBoard.GetAllGrid();
            for (int i = 0; i < gridList.Count; ++i)
            {
                lastGridStateList.Add(new Tuple<int, Color>(gridList[i].GetGridIndex(), gridList[i].GetColor()));
            }
        }

        //记录两个方块的状态
        public void OnRecordCube(Cube curCube, Cube nextCube)
        {
            recordCurCube = curCube;
            recordNextCube = nextCube;
        }

        //记录回退时的分数
        public void OnRecordScore(int score)
        {
            recordScore = score;
        }

        public int GetRecordScore()
        {
            return recordScore;
        }
    }

}
