/*
 * Holds a group of grids and finds which of them form straight runs of three or more along one
 * board axis. GetEliminateGridList starts a breadth-first walk from every member, once along
 * Up/Down and once along Right/Left. Each walk steps only onto neighbours that are themselves in
 * this area. Every run of at least three is merged into one result without duplicates. The area's
 * color is taken from its first grid, and GetLeftTopGridIndex picks one grid by its coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Logic
{
    public class ColorArea
    {
        public List<Grid> gridList = new List<Grid>();
        public Color GetColor()
        {
            // An empty list yields Color.None; otherwise the first grid's color stands for the
            // whole area.
            if (gridList != null && gridList.Count > 0)
            {
                return gridList[0].GetColor();
            }
            return Color.None;
        }
        public List<Grid> GetGridList()
        {
            return gridList;
        }
        public void AddGrid(ref Grid grid)
        {
            gridList.Add(grid);
        }
        public List<int> GetGridIndexList()
        {
            var indexList = new List<int>();
            for (int i = 0; i < gridList.Count; ++i)
            {
                indexList.Add(gridList[i].GetGridIndex());
            }
            return indexList;
        }

        public int GetLeftTopGridIndex()
        {
            // Chooses the grid with the smallest Y, breaking ties by the smallest X; an empty area
            // returns 0. Example: grids at (2,1), (0,1) and (5,0) give the one at (5,0), since Y 0
            // beats Y 1.
            int res = 0, minX = int.MaxValue, minY = int.MaxValue;
            foreach (var grid in gridList)
            {
                //获取当前格子坐标
                int curIndex = grid.GetGridIndex();
                int curX = grid.GetX();
                int curY = grid.GetY();
                if (curY < minY || (curY == minY && curX < minX))
                {
                    res = curIndex;
                    minX = curX;
                    minY = curY;
                }
            }
            return res;
        }

        /// <summary>
        /// Breadth-first walk from root along one axis (Up/Down when isVertical, otherwise
        /// Right/Left) that stays inside gridList. It appends each reached grid to selectGridList
        /// and returns how many it reached, root included. Example: three members in vertically
        /// adjacent cells give 3 when started from any of them.
        /// </summary>
        private int GetMaxConnectGridByDir(Grid root, List<Grid> selectGridList, bool isVertical, ref ChessBoard chessBoard)
        {
            int count = 0;
            Grid gridDirV = null, gridDirV2 = null;
            GridDirection dirV = isVertical ? GridDirection.Up : GridDirection.Right;
            GridDirection dirV2 = isVertical ? GridDirection.Down : GridDirection.Left;

            var queue = new Queue<Grid>();

            queue.Enqueue(root);
            List<int> visitedIndexList = new List<int>();
            while (queue.Count > 0)
            {
                var curGrid = queue.Dequeue();
                int curIndex = curGrid.GetGridIndex();
                // A grid can be queued twice, once from each side, so repeats are dropped here
                // before counting.
                if (visitedIndexList.Contains(curIndex))
                {
                    continue;
                }
                count++;
                selectGridList.Add(curGrid);
                visitedIndexList.Add(curIndex);
                
                gridDirV = chessBoard.FindGrid(chessBoard.GetGridIndexByDir(curGrid.GetGridIndex(), dirV));
                if (gridDirV != null && gridList.Contains(gridDirV))
                {
                    queue.Enqueue(gridDirV);
                }
                gridDirV2 = chessBoard.FindGrid(chessBoard.GetGridIndexByDir(curGrid.GetGridIndex(), dirV2));
                if (gridDirV2 != null && gridList.Contains(gridDirV2))
                {
                    queue.Enqueue(gridDirV2);
                }
            }
            return count;
        }

        //获取相连通的消除区域
        public List<Grid> GetEliminateGridList(ref ChessBoard chessBoard)
        {
            //use this list to record all eliminate grid
            //in case there have some intersection
            var resGridList = new List<Grid>();
            //save select grid in function of GetConnectGrid
            var selectGridList = new List<Grid>();
            //所有在当前区域的格子执行bfs
            for (int i = 0; i < gridList.Count; ++i)
            {
                //每次调用获取相邻格子前清0
                selectGridList.Clear();

                //获取当前格子的纵向最大连通，再获取横向最大连通
                int connectCount = GetMaxConnectGridByDir(gridList[i],
                    selectGridList, true, ref chessBoard);
                // Runs shorter than three are ignored. A grid that sits in both a vertical and a
                // horizontal run is added only once, because of the Contains check.
                if (connectCount >= 3)
                {
                    foreach (var selectGrid in selectGridList)
                    {
                        if (!resGridList.Contains(selectGrid))
                        {
                            resGridList.Add(selectGrid);
                        }
                    }
                }

                selectGridList.Clear();
                connectCount = GetMaxConnectGridByDir(gridList[i],
                    selectGridList, false, ref chessBoard);
                if (connectCount >= 3)
                {
                    foreach (var selectGrid in selectGridList)
                    {
                        if (!resGridList.Contains(selectGrid))
                        {
                            resGridList.Add(selectGrid);
                        }
                    }
                }
            }
            return resGridList;
        }
    }
}
