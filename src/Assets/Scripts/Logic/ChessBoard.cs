/*
 * Models a rectangular board of Grid cells kept row-major in one list, where a cell's index is row
 * * colNum + column. GetGridIndexByDir and FindGrid turn a step off the board into -1 and then
 * null, and the recursive flood fill GetMaxColorArea uses them to gather connected cells of one
 * colour. GetColorAreaList runs that fill over coloured cells. CheckIsGameOver runs it over
 * uncoloured cells and hands each empty region of six or more to a backtracking search that asks a
 * CubeExpander to accept six cells. The other methods scan the list to count, record or clear cell
 * colours.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Logic;
using Core.Events;
using Assets.Scripts.utility.Singleton;
using UnityEngine;
using Random = UnityEngine.Random;
using EventType = Core.Events.EventType;
namespace Assets.Scripts.Logic
{
    public class ChessBoard
    {
        private int colNum;                                 // 列数
        private int rowNum;                                 // 行数
        private int totalNum;                               // 总数
        private List<Grid> gridList = new List<Grid>();     // 存储所有格子

        /// <summary>
        /// Creates colNum * rowNum cells and passes each its list position, so cell k sits at row k
        /// / colNum and column k % colNum.
        /// </summary>
        public ChessBoard(int _colNum, int _rowNum)
        {
            colNum = _colNum;
            rowNum = _rowNum;
            totalNum = colNum * rowNum;
            for (int index = 0; index < totalNum; index++)
            {
				gridList.Add(new Grid(index));
            }
        }

        /// <summary>
        /// Walks the indices with a wrap-around cursor until every index is in checkedIndexList. An
        /// unchecked coloured cell starts an area that GetMaxColorArea fills and marks, and an
        /// uncoloured cell is only marked. The cursor moves on at the next pass because that cell
        /// is now checked. Example on a 1x3 board coloured A, A, None: index 0 gives area {0, 1},
        /// then index 1 is skipped and index 2 is marked.
        /// </summary>
        public List<ColorArea> GetColorAreaList()
        {
			List<ColorArea> colorAreaList = new List<ColorArea>();
            List<int> checkedIndexList = new List<int>();
            int checkGridIndex = 0;
            while (checkedIndexList.Count < totalNum)
            {
                if (checkedIndexList.Contains(checkGridIndex))
                {
                    checkGridIndex = (checkGridIndex + 1) % totalNum;
                    continue;
                }
                Grid checkGrid = gridList[checkGridIndex];
                Color checkColor = checkGrid.GetColor();
                if (checkColor != Color.None)
                {
                    ColorArea colorArea = new ColorArea();
                    GetMaxColorArea(ref checkColor, ref checkGrid, colorArea, checkedIndexList);
                    colorAreaList.Add(colorArea);
                }
                else
                {
                    checkedIndexList.Add(checkGridIndex);
                }
            }

            return colorAreaList;
        }

        /// <summary>
        /// Any index outside 0..totalNum-1, including the -1 from GetGridIndexByDir, yields null.
        /// </summary>
        public Grid FindGrid(int gridIndex)
        {
            if (gridIndex < 0 || gridIndex >= totalNum)
            {
                return null;
            }
            return gridList[gridIndex];
        }

        /// <summary>
        /// Depth-first flood fill: a cell that is already checked or has another colour is left
        /// alone; otherwise it is marked, added to colorArea, and each neighbour is visited.
        /// Marking before recursing stops two neighbours from visiting each other endlessly. Cells
        /// of another colour stay unmarked, so they can start their own area. Passing Color.None
        /// fills a connected empty region.
        /// </summary>
        private void GetMaxColorArea(ref Color color, ref Grid grid, ColorArea colorArea, List<int> checkedIndexList)
        {
            int checkGridIndex = grid.GetGridIndex();
            if (checkedIndexList.Contains(checkGridIndex))
            {
                return;
            }
            if (color == grid.GetColor())
            {
                checkedIndexList.Add(checkGridIndex);
                colorArea.AddGrid(ref grid);

                Grid checkGrid = null;
                // A GridDirection value that the switch in GetGridIndexByDir does not handle
                // returns the current index, which is already checked here, so it adds nothing.
                foreach (GridDirection dir in Enum.GetValues(typeof(GridDirection)))
                {
                    checkGrid = FindGrid(GetGridIndexByDir(checkGridIndex, dir));
                    if (checkGrid != null)
                    {
                        GetMaxColorArea(ref color, ref checkGrid, colorArea, checkedIndexList);
                    }
                }

            }
            else
                return;
        }

        /// <summary>
        /// Splits the index into row and column, moves one step, and returns -1 if the step leaves
        /// the board; checking the column on its own keeps Left and Right from wrapping into the
        /// next row. Example with colNum 5 and rowNum 4: index 7 is row 1, column 2, so Up gives 2
        /// and Left gives 6, while Left from index 5 gives -1.
        /// </summary>
        public int GetGridIndexByDir(int gridIndex, GridDirection dir)
        {
            int _y = gridIndex / colNum; // row
            int _x = gridIndex % colNum; // col
            switch (dir)
            {
                case GridDirection.Up:
                    _y -= 1;
                    break;
                case GridDirection.Down:
                    _y += 1;
                    break;
                case GridDirection.Left:
                    _x -= 1;
                    break;
                case GridDirection.Right:
                    _x += 1;
                    break;
            }
            if (_x < 0 || _x >= colNum
                || _y < 0 || _y >= rowNum)
                return -1;

            return _y * colNum + _x;
        }

        /// <summary>
        /// Returns (column, row) in that order, with no bounds check; with colNum 5, index 7 gives
        /// (2, 1).
        /// </summary>
        public Tuple<int, int> GetRowColIndex(int gridIndex)
        {
            int _x = gridIndex % colNum;
            int _y = gridIndex / colNum;
            return new Tuple<int, int>(_x, _y);
        }

        /// <summary>
        /// 检查格子是否有色
        /// </summary>
        /// <param name="gridIndex"></param>
        /// <returns></returns>
        public bool CheckHasColor(int gridIndex)
        {
            return gridList[gridIndex].GetColor() != Color.None;
        }


        /// <summary>
        /// Backtracking search over one region. Each untried cell that cubeExpander accepts is
        /// recorded in checkedIndexList and pathList, removed from leftGridIndexList, and searched
        /// further. On failure the selection is undone and the cell is reinserted at the same
        /// position. The search succeeds once the expander holds six selected cells, and pathList
        /// then lists the chosen indices in order.
        /// </summary>
        private bool FindAreaBuildCube(List<int> checkedIndexList, List<int> pathList, List<int> leftGridIndexList, ref CubeExpander cubeExpander)
        {
            if (cubeExpander.GetSelectGridCount() >= 6)
                return true;
            if (leftGridIndexList.Count <= 0)
                return false;

            // end is read once and stays valid, because each removal is matched by an insert at
            // the same index before the next iteration, and a successful branch returns at once.
            for (int i = 0, end = leftGridIndexList.Count; i < end; i++)
            {
                int gridIndex = leftGridIndexList[i];
                if (!checkedIndexList.Contains(gridIndex) && pathList.Count < 6 && cubeExpander.TrySelectGridForCheckGameOver(gridIndex))
                {
                    checkedIndexList.Add(gridIndex);
                    pathList.Add(gridIndex);
                    leftGridIndexList.RemoveAt(i);
                    if (FindAreaBuildCube(checkedIndexList, pathList, leftGridIndexList, ref cubeExpander))
                    {
                        return true;
                    }
                    else
                    {
                        cubeExpander.DeselectGridForCheckGameOver(gridIndex);
                        checkedIndexList.RemoveAt(checkedIndexList.Count - 1);
                        pathList.RemoveAt(pathList.Count - 1);
                        leftGridIndexList.Insert(i, gridIndex);
                    }
                }
            }
            return false;
        }

        /// <summary> 检查游戏是否结束 </summary>
        public bool CheckIsGameOver(List<int> pathList, ref CubeExpander cubeExpander)
        {
            List<int> checkedIndexList = new List<int>();
            List<int> findPathIndexList = new List<int>();

            int gridIndex;
            for (int index = 0; index < gridList.Count; index++)
            {
                gridIndex = gridList[index].GetGridIndex();
                if (!checkedIndexList.Contains(gridIndex) && gridList[index].GetColor() == Color.None)
                {
                    Grid grid = gridList[gridIndex];
                    Color color = Color.None;
                    ColorArea colorArea = new ColorArea();
                    GetMaxColorArea(ref color, ref grid, colorArea, checkedIndexList);
                    if (colorArea.GetGridList().Count >= 6)
                    {
                        List<int> list = colorArea.GetGridIndexList();
                        findPathIndexList.Clear();
                        pathList.Clear();
                        if (FindAreaBuildCube(findPathIndexList, pathList, list, ref cubeExpander))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 得到有色格子列表
        /// </summary>
        /// <returns></returns>
        public List<Grid> GetColorGridList()
        {
            List<Grid> colorGridList = new List<Grid>();
            for (int i = 0; i < gridList.Count; i++)
            {
                if (gridList[i].GetColor() != Color.None)
                {
                    colorGridList.Add(gridList[i]);
                }
            }
            return colorGridList;
        }

        public List<Grid> GetAllGrid() 
        {
            return gridList;
        }

        public void OnNewGame()
        {
            for (int i = 0; i < gridList.Count; i++)
            {
				Grid grid = gridList[i];
                grid.ClearGrid();
                EventManager.Instance.SendEvent<int, Color>(EventType.UI_OnGridColorChange, grid.GetGridIndex(), grid.GetColor());
            }
        }

        public List<Tuple<int, Color>> GetGridRecordList()
        {
            List<Tuple<int, Color>> gridRecordList = new List<Tuple<int, Color>>();
            for (int i = 0; i < gridList.Count; i++)
            {
                if (gridList[i].GetColor() != Color.None)
                {
                    gridRecordList.Add(new Tuple<int, Color>(gridList[i].GetGridIndex(), gridList[i].GetColor()));
                }
            }
            return gridRecordList;
        }

        public int GetColorGridCount()
        {
            int count = 0;
            for (int i = 0; i < gridList.Count; i++)
            {
                if (gridList[i].GetColor() != Color.None)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Collects up to eight surrounding cells, diagonals included, treating GetX as the column
        /// and GetY as the row, and drops off-board positions. Example with colNum 5: the corner
        /// cell (0, 0) yields indices 5, 1 and 6, in that order.
        /// </summary>
        public List<Grid> GetBorderGrids(Grid grid)
        {
            List<Grid> ret = new List<Grid>();
            int x = grid.GetX();
            int y = grid.GetY();
            List<Vector2Int> tempBorders = new List<Vector2Int>();
            tempBorders.Add(new Vector2Int(x - 1, y - 1));
            tempBorders.Add(new Vector2Int(x - 1, y));
            tempBorders.Add(new Vector2Int(x - 1, y + 1));
            tempBorders.Add(new Vector2Int(x, y - 1));
            tempBorders.Add(new Vector2Int(x, y + 1));
            tempBorders.Add(new Vector2Int(x + 1, y - 1));
            tempBorders.Add(new Vector2Int(x + 1, y));
            tempBorders.Add(new Vector2Int(x + 1, y + 1));
            List<int> borders = new List<int>();
            foreach (var border in tempBorders)
            {
                if (border.x >= 0
                    && border.x < colNum
                    && border.y >= 0
                    && border.y < rowNum)
                {
                    borders.Add(colNum * border.y + border.x);
                }
            }
            foreach (var border in borders)
            {
                if (border >= 0 && border < gridList.Count)
                {
                    ret.Add(gridList[border]);
                }
            }
            return ret;
        }
    }
}
