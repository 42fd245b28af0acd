/*
 * Lets the player lay the current cube's faces onto adjacent empty grids. Each new grid's color
 * comes from copying the current cube, rolling it along a path of selected grids from the first
 * selected grid to the new one, and reading the bottom face. That color is stored with the face's
 * starting position in a SelectGrid. After each accepted change the selectable neighbours are
 * recomputed, and a selection stands only while no face repeats and no color covers more than two
 * grids. DrawColor paints the board, and CheckIsValidCube tests a finished set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.managers.timermgr;
using Core.Events;
using UnityEngine;
using Assets.Scripts.utility.Singleton;
using EventType = Core.Events.EventType;

namespace Assets.Scripts.Logic
{
    public class CubeExpander
    {
        private ChessBoard chessBoard;
        /// <summary>
        /// SetNextCube shifts the old next cube into curCube. curCube must be non-null once
        /// selection starts, because GetColorAndFaceIndex copies it through the copy constructor,
        /// which reads its fields.
        /// </summary>
        private Cube curCube, nextCube;
        private List<SelectGrid> selectGridList; //记录已选中的格子，服务于方块染色
        /// <summary>
        /// Empty before the first pick, and also whenever no neighbour passes the checks.
        /// OnSelectGrid treats an empty list as no restriction.
        /// </summary>
        private List<SelectGrid> canSelectGridList; //记录下一步还可能选中的格子,vector内已保证选中全部格子是可以合法选中的格子

        //初始化方块染色器
        public CubeExpander(ChessBoard _chessBoard)
        {
            chessBoard = _chessBoard;
            curCube = null;
            selectGridList = new List<SelectGrid>();
            canSelectGridList = new List<SelectGrid>();
        }

        //获取方块类型
        public Cube GetCurCube()
        {
            return curCube;
        }

        public void SetCurCube(Cube cube)
        {
            curCube = cube;
        }

        public Cube GetNextCube()
        {
            return nextCube;
        }

        public void SetNextCube(Cube cube)
        {
            // Advances the queue: the previous next cube becomes current and the argument becomes
            // next, so one call changes both slots.
            curCube = nextCube;
            nextCube = cube;
        }

        private bool CheckHasContainsGrid(ref List<SelectGrid> selectGrids, int gridIndex)
        {
            // Linear scan by index, used on both the selection and the candidate list.
            for (int i = 0; i < selectGrids.Count; ++i)
            {
                if (selectGrids[i].GetGridIndex() == gridIndex)
                {
                    return true;
                }
            }
            return false;
        }

        //重新计算每一轮可选的格子
        private void RecalculateCanSelectGridIndexList()
        {
            // Working copies of the selection let each neighbour be tried as if it were selected
            // and then withdrawn, without touching selectGridList.
            var copySelGridList = new List<SelectGrid>();
            var copySelGridIndexList = new List<int>();
            for (int i = 0; i < selectGridList.Count; ++i)
            {
                var curGrid = selectGridList[i];
                // 选中的格子/索引 列表的visited-list
                copySelGridList.Add(curGrid);
                copySelGridIndexList.Add(curGrid.GetGridIndex());
            }
            canSelectGridList.Clear();
            // 遍历每一个已选择的格子---索引 格子周围是否有可选的格子
            for (int i = 0; i < selectGridList.Count; ++i)
            {
                // 遍历每一个格子的六个方向
                var curIndex = selectGridList[i].GetGridIndex();
                //遍历每个格子的方向，统计当前格子的合法涂色状态
                Grid curGrid = null;
                foreach (GridDirection gDir in Enum.GetValues(typeof(GridDirection)))
                {
                    curGrid = chessBoard.FindGrid(chessBoard.GetGridIndexByDir(curIndex, gDir));
                    // 判断是否为可选的棋盘格子/或者已经被上色的格子
                    if (curGrid != null && curGrid.GetColor() == Color.None)
                    {
                        var curGridIndex = curGrid.GetGridIndex();
                        if(!CheckHasContainsGrid(ref selectGridList, curGridIndex)
                            && !CheckHasContainsGrid(ref canSelectGridList, curGridIndex))
                        {
                            //步骤：判断周围的格子是否可做选择？
                            copySelGridIndexList.Add(curGridIndex);
                            // Inside this loop selectGridList is never empty, so the root is
                            // always the first selected grid.
                            int tempRoot = selectGridList.Count > 0 ? selectGridList[0].GetGridIndex() : curGridIndex;
                            // The neighbour's index is appended only for this call, so
                            // FindPathList may step onto it, and it is removed right after.
                            Tuple<Color,CubeFaceIndex> tupleRes = GetColorAndFaceIndex(tempRoot, curGridIndex, copySelGridIndexList);
                            copySelGridIndexList.RemoveAt(copySelGridIndexList.Count - 1);
                            // Color.None means FindPathList found no path within its depth limit.
                            if (tupleRes.Item1 != Color.None)
                            {
                                //说明能够进行涂色判断，可进行下一轮格子的选择

                                //step1-----先进行当前格子的进频选中
                                SelectGrid endSelGrid = new SelectGrid(curGridIndex, tupleRes);
                                copySelGridList.Add(endSelGrid); //选中格子集合中加入该总格子
                                //step2-----判断合法后则进行canSelectGrid的插入
                                Debug.Log("前置");
                                //pretend to draw 判断本次加入的格子是否是可以进行染色的可信赖格子
                                if (PreCheckIsValidCube(ref copySelGridList))
                                {
                                    Debug.Log("你好");
                                    //后续的功能继续沿用原来的对待selectGrid功能
                                    canSelectGridList.Add(endSelGrid);
                                }
                                //回撤float格子染色过程
                                copySelGridList.RemoveAt(copySelGridList.Count - 1);
                            }
                        }
                    }
                }
            }
        }

        //已经选中的某个格子是否已经存在
        private bool HasAlreadySelect(int gridIndex, ref int idx)
        {
            for (int i = 0; i < selectGridList.Count; ++i)
            {
                if (selectGridList[i].GetGridIndex() == gridIndex)
                {
                    idx = i;
                    return true;
                }
            }
            idx = -1;
            return false;
        }
        /************************************************
         * Name：连通域查找
         * Func: 深度优先遍历
         * par1:当前查找的格子索引
         * par2:当前选中格子列表
         * par3:待查找的选中格子集合的可连通域
         * *********************************************/
        private void GetMaxConnectArea(int gridIndex, ref List<int> selectGridIndexList, List<int> maxConnectIndexList)
        {
            //判断当前index是否存在于selectGrid内
            if (selectGridIndexList.Contains(gridIndex))
            {
                // Collects the connected part of selectGridIndexList that contains the start. Only
                // selected indices are added; a neighbour outside the selection returns at once
                // without being recorded. Recursion depth is bounded by the selection size.
                maxConnectIndexList.Add(gridIndex);
                //步骤2：继续调用六个方向的连通域，判断正交方向的格子是否还需继续查找--isVisited
                Grid curGrid = null;
                foreach (GridDirection gDir in Enum.GetValues(typeof(GridDirection)))
                {
                    curGrid = chessBoard.FindGrid(chessBoard.GetGridIndexByDir(gridIndex, gDir));
                    if (curGrid != null && !maxConnectIndexList.Contains(curGrid.GetGridIndex()))
                    {
                        GetMaxConnectArea(curGrid.GetGridIndex(), ref selectGridIndexList, maxConnectIndexList);
                    }
                }
            }
        }

        #region 选中格子逻辑

        //能够选中：这里面分为两种情况，一种为加入的过程，另一种为删减的过程
        //不能选中：Exception
        //首选格子被再次选中----全部回退
        //如何删除：同时要保证剩余连通格子数量必须要和选中格子数量相同SelectGridList
        public GridOp OnSelectGrid(int gridIndex)
        {
            GridOp res;
            
            //1.首先查找selectGrid是否含有内置索引
            int tempIdx = -1;
            // Clicking a selected grid removes it, or returns CancelAll for the first grid without
            // changing any list. Clicking a new grid runs the same path, color and pre-check steps
            // as the candidate search and returns Select or Exception.
            if (HasAlreadySelect(gridIndex, ref tempIdx))
            {
                //1-----有选中时，判断是否为起始点
                if (selectGridList[0].GetGridIndex() == gridIndex)
                {
                    //存在则直接进行全部回退
                    res = GridOp.CancelAll;
                    //如果当前格子是首格，则进行全部回退
                }
                else
                {
                    //1----原因-----会出现断点问题
                    //2----如果回退后的格子数量不等于总格子数量则回退操作非法----需要进行弹窗提示
                    if (selectGridList.Count > 2)
                    {
                        //情况------需要注意是否为二
                        List<int> hasSelectIndexList = new List<int>();
                        // With only two grids, removing the non-first one leaves just the root,
                        // which is always connected, so the check runs only above two.
                        for (int i = 0; i < selectGridList.Count; ++i)
                        {
                            if (selectGridList[i].GetGridIndex() != gridIndex)
                            {
                                hasSelectIndexList.Add(selectGridList[i].GetGridIndex());
                            }
                        }
                        //backup里面只存储当前连通域查找得到的选中格子索引
                        List<int> backup = new List<int>();
                        // With the clicked grid left out, hasSelectIndexList[0] is the first
                        // selected grid, since clicks on the first grid were handled above.
                        // Example: selection A, B, C in a line with B clicked leaves A and C. The
                        // search from A reaches only A, 1 < 2, so Exception is returned and
                        // nothing is removed.
                        GetMaxConnectArea(hasSelectIndexList[0], ref hasSelectIndexList, backup);
                        //出现断点判别--too bad
                        if (backup.Count < hasSelectIndexList.Count)
                        {
                            return GridOp.Exception;
                        }
                    }
                    
                    selectGridList.RemoveAt(tempIdx);
                    // Candidates are rebuilt right after the removal, so the gate below reflects
                    // the smaller selection.
                    RecalculateCanSelectGridIndexList();
                    //未选中则进行回退
                    res = GridOp.Cancel;
                }
            }
            //2.没有则继续判断是否具备选中能力canSelectgrid
            else
            {
                //判断是否初次点击操作，或者在canSelectGrid能够找到当前选中的格子
                //首次点击则将canSelectGrid判定绕过,大于0则进行判定
                if (canSelectGridList.Count <= 0 || CheckHasContainsGrid(ref canSelectGridList, gridIndex))
                {
                    // An empty candidate list lets any index past this gate, which is how the
                    // first click is accepted; the path and pre-check steps then decide.
                    List<int> selectGridIndexList = new List<int>();

                    foreach (SelectGrid sGrid in selectGridList)
                    {
                        selectGridIndexList.Add(sGrid.GetGridIndex());
                    }
                    selectGridIndexList.Add(gridIndex);

                    int beginRoot = selectGridList.Count > 0 ? selectGridList[0].GetGridIndex() : gridIndex;
                    // On the first click the root equals gridIndex, so the path is empty and the
                    // grid takes the Down face of the unrolled cube.
                    Tuple<Color, CubeFaceIndex> colorAndFaceIdx = GetColorAndFaceIndex(beginRoot, gridIndex, selectGridIndexList);
                    //如果判断出来为无色时还是不选中
                    if (colorAndFaceIdx.Item1 == Color.None)
                    {
                        res = GridOp.Exception;
                        return res;
                    }
                    
                    // The entry is added before PreCheckIsValidCube because the check reads the
                    // list. On failure it is popped again, so a rejected click leaves the
                    // selection unchanged.
                    selectGridList.Add(new SelectGrid(gridIndex, colorAndFaceIdx));

                    //pretend to draw 判断本次加入的格子是否是可以进行染色的可信赖格子
                    if (PreCheckIsValidCube(ref selectGridList))
                    {
                        RecalculateCanSelectGridIndexList();
                        res = GridOp.Select;
                    }
                    else
                    {
                        selectGridList.RemoveAt(selectGridList.Count - 1);
                        res = GridOp.Exception;
                    }
                }
                else
                {
                    //不存在则不操作直接返回
                    res = GridOp.Exception;
                }
            }
            return res;
        }

        //清空选中的格子
        public void Clear()
        {
            selectGridList.Clear();
            canSelectGridList.Clear();
        }

        //对已选中的格子染色
        public void DrawColor()
        {
            foreach (SelectGrid element in selectGridList)
            {
                //基于索引的格子检索
                var grid = chessBoard.FindGrid(element.GetGridIndex());
                if (grid == null)
                {
                    continue;
                }
                grid.SetColor(element.GetColor());
                // The grid color changes at once, but the UI event fires 1000 ms later. grid is
                // declared inside the loop body, so each closure keeps its own grid, and it reads
                // the color when the timer fires.
                var closureFunc = new Action<object[]>((param) =>
                {
                    EventManager.Instance.SendEvent(EventType.UI_OnGridColorChange, grid.GetGridIndex(), grid.GetColor());
                });
                //ui进行染色
                TimerManager.Instance.DelayExecByMs(1000, closureFunc);   
            }
        }

        //获取方块根格子索引--选中格子列表第一个点
        public int GetFirstSelectGridIndex()
        {
            if (selectGridList.Count > 0)
            {
                return selectGridList[0].GetGridIndex();
            }
            return -1;
        }

        //突出选中格子列表第一个点
        public List<SelectGrid> GetSelectGridList()
        {
            // Returns the live list, not a copy, so changes made by callers alter the selection
            // state.
            return selectGridList;
        }

        //得到可选格子集合
        public List<SelectGrid> GetCanSelectGridIndexList()
        {
            return canSelectGridList;
        }

        //得到选中格子数量
        public int GetSelectGridCount()
        {
            return selectGridList.Count;
        }

        //DFS-Automatic path-finding
        //protect maximum depth is six.
        private bool FindPathList(int depth, int curIndex, int destIndex, List<GridDirection> pathList, ref List<int> hasSelectIndexList)
        {
            //1 超过格子属性---回退
            if (depth >= 6)
            {
                // The depth cap is checked before the destination, so a path has at most five
                // moves, enough to link six grids.
                return false;
            }
            //2 终点判定-----回退
            if (curIndex == destIndex)
            {
                return true;
            }

            //3.1 遍历六个方向的格子索引
            int dfsGridIndex;

            // Directions are tried in GridDirection order and there is no visited set. The first
            // path found is returned, which is not necessarily the shortest, and it may pass the
            // same grid twice; the depth cap ends such walks. Each step is pushed before recursing
            // and popped when that branch fails.
            foreach (GridDirection dir in Enum.GetValues(typeof(GridDirection)))
            {
                dfsGridIndex = chessBoard.GetGridIndexByDir(curIndex, dir);
                //3.2 令牌查验,依据原来的思路不要进行断点处理，因为递归过程断点自然消除 将当前
                //手动插入quene和拿掉
                if (chessBoard.FindGrid(dfsGridIndex) != null && hasSelectIndexList.Contains(dfsGridIndex))
                {
                    pathList.Add(dir);
                    if(FindPathList(depth + 1, dfsGridIndex, destIndex, pathList, ref hasSelectIndexList))
                    {
                        //如果被子查找过程中找到了方块索引，那么执行回退
                        //标志着当前方向就是通向路径图的基本方向
                        return true;
                    }
                    //回退
                    pathList.RemoveAt(pathList.Count - 1);
                }
            }
            return false;
        }

        //为选中的格子， 染色区域确定颜色并返回
        //root-根格子，dest-目标格子位置，hasSelectGridIndexList-已选中格子列表
        //时间复杂度极高
        // 时间复杂度O(n * m * m)----hasSelectGridIndexList count n*  auto-pathfinding cost m^ 2
        private Tuple<Color, CubeFaceIndex> GetColorAndFaceIndex(int rootGridIndex, int destIndex, List<int> hasSelectIndexList)
        {
            //同一轮最多有六个格子执行染色，所有的路径都会被记录进pathDirList
            //格子总数始终不会超过6，方块一转怎也是六格子
            //每次选中格子-》进行自动路径查询-》按路径方向依次滚动方块-》得到底面颜色
            
            // 记录下根格子到新格子的路径列表
            var pathDirList = new List<GridDirection>();
            // 在选中格子的列表中搜寻路径列表
            if (!FindPathList(0, rootGridIndex, destIndex, pathDirList, ref hasSelectIndexList))
            {
                // No path yields Color.None, which every caller treats as a refusal; callers check
                // only the color.
                return new Tuple<Color, CubeFaceIndex>(Color.None, CubeFaceIndex.Down);
            }
            
            // Works on a copy, so curCube keeps its unrolled orientation. Example: path [Right]
            // rolls the copy once, the old Right face lands on Down, and that face's color and
            // starting face are returned.
            Cube cube = new Cube(curCube);
            for (int i = 0; i < pathDirList.Count; ++i)
            {
                cube.RotateByGridDirection(pathDirList[i]);
            }
            return cube.GetColor(CubeFaceIndex.Down);
        }
        #endregion

        #region 检查格子染色合法性
        //检查格子染色是否合法-每种颜色有两个格子，且每个侧面只涂了一种颜色
        //遍历selectGridList，确认没有重复的颜色、方块侧面重复情况后再确认cube正确性
        public bool CheckIsValidCube()
        {
            //record colors numbers
            Dictionary<Color, int> cubeColorsDict = new Dictionary<Color, int>();
            // Every Color except None starts at zero, so the indexer below relies on entries never
            // carrying None; the selection paths reject None before adding.
            foreach (Color color in Enum.GetValues(typeof(Color)))
            {
                if (color != Color.None)
                {
                    cubeColorsDict[color] = 0;
                }
            }
            //record cube faces
            List<CubeFaceIndex> faceIndexes = new List<CubeFaceIndex>();
            foreach (SelectGrid element in selectGridList)
            {
                cubeColorsDict[element.GetColor()] += 1;
                CubeFaceIndex faceIndex = element.GetCubeFaceIndex();
                // A repeated starting face means two grids claim the same side of the cube.
                if (faceIndexes.Contains(faceIndex))
                {
                    return false;
                }
                faceIndexes.Add(faceIndex);
            }

            //make sure that two grids in one color
            foreach (int num in cubeColorsDict.Values)
            {
                // Exactly two grids are required per color, so a partial selection fails here even
                // when PreCheckIsValidCube passes.
                if (num != 2)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        public void Recover()
        { 
            // Clears the board color of each selected grid and notifies the UI at once; the
            // selection lists themselves are left as they are.
            foreach (SelectGrid element in selectGridList)
            {
                var grid = chessBoard.FindGrid(element.GetGridIndex());
                if (grid == null)
                {
                    continue;
                }
                grid.SetColor(Color.None);
                EventManager.Instance.SendEvent(EventType.UI_OnGridColorChange, grid.GetGridIndex(), Color.None);
            }
        }

        public List<int> GetSelectGridIndexList() {
            var res = new List<int>();
            // Builds a fresh list of indices in selection order, so callers may change it freely.
            for(int i = 0; i < selectGridList.Count;++i) {
                res.Add(selectGridList[i].GetGridIndex());
            }
            return res;
        }
        //获得新选中格子的颜色
        public Color GetNewSelectGridColor() {
            // Reads the last entry, so it needs a non-empty selection; an empty list throws.
            return selectGridList[selectGridList.Count - 1].GetColor();
        }

        //在选中的格子列表中预检查方块的合法性
        private bool PreCheckIsValidCube(ref List<SelectGrid> checkSelectGridList)
        {
            //record colors numbers
            Dictionary<Color, int> cubeColorsDict = new Dictionary<Color, int>();
            foreach (Color color in Enum.GetValues(typeof(Color)))
            {
                if (color != Color.None)
                {
                    cubeColorsDict[color] = 0;
                }
            }
            //record cube faces
            List<CubeFaceIndex> faceIndexes = new List<CubeFaceIndex>();
            foreach (SelectGrid element in checkSelectGridList)
            {
                //judge the specific select grid num is big then 2
                Color curColor = element.GetColor();
                // None colors are skipped here rather than counted.
                if(curColor != Color.None) {
                    cubeColorsDict[curColor] += 1;
                }
                
                CubeFaceIndex faceIndex = element.GetCubeFaceIndex();
                if (faceIndexes.Contains(faceIndex))
                {
                    return false;
                }
                faceIndexes.Add(faceIndex);
            }

            //make sure that two grids in one color
            foreach (int num in cubeColorsDict.Values)
            {
                // Unlike CheckIsValidCube, this allows fewer than two grids per color, so an
                // incomplete selection can pass while a third grid of one color is still caught.
                if (num > 2)
                {
                    return false;
                }
            }
            Debug.Log("nihao");
            return true;
        }

        //另开放一个给棋盘生成模块使用的格子选择接口
        public bool TrySelectGridForCheckGameOver(int gridIndex)
        {
            bool res_canSelect = false;
            int temp = -1;
            //当失败的时候需要使得格子处于生成游戏前的状态，包括调整选择状态和格子颜色这两部分
            if (!HasAlreadySelect(gridIndex, ref temp))
            {
                // Uses the same gate, path and pre-check as the add branch of OnSelectGrid. An
                // already selected grid returns false instead of cancelling. Success leaves the
                // grid in the selection, and DeselectGridForCheckGameOver removes it.
                if (canSelectGridList.Count <= 0 || CheckHasContainsGrid(ref canSelectGridList, gridIndex))
                {
                    List<int> selectGridIndexList = new List<int>();
                    foreach (SelectGrid sGrid in selectGridList)
                    {
                        selectGridIndexList.Add(sGrid.GetGridIndex());
                    }
                    selectGridIndexList.Add(gridIndex);
                    int beginRoot = selectGridList.Count > 0 ? selectGridList[0].GetGridIndex() : gridIndex;
                    Tuple<Color, CubeFaceIndex> colorAndFaceIdx = GetColorAndFaceIndex(beginRoot, gridIndex, selectGridIndexList);
                    if (colorAndFaceIdx.Item1 == Color.None)
                    {
                        return false;
                    }
                    selectGridList.Add(new SelectGrid(gridIndex, colorAndFaceIdx));
                    //pretend to draw 判断本次加入的格子是否是可以进行染色的可信赖格子
                    if (PreCheckIsValidCube(ref selectGridList))
                    {
                        RecalculateCanSelectGridIndexList();
                        res_canSelect = true;
                    }
                    else
                    {
                        // A failed pre-check pops the entry, so returning false leaves the
                        // selection as before.
                        selectGridList.RemoveAt(selectGridList.Count - 1);
                        res_canSelect = false;
                    }
                }
            }
            return res_canSelect;
        }


        //取消选中格子
        public void DeselectGridForCheckGameOver(int gridIndex)
        {
            // Iterates backwards so RemoveAt does not shift entries still to be visited. Every
            // entry with the index is removed, and candidates are rebuilt after each removal.
            for (int i = selectGridList.Count - 1; i >= 0; --i)
            {
                if (selectGridList[i].GetGridIndex() == gridIndex)
                {
                    selectGridList.RemoveAt(i);
                    RecalculateCanSelectGridIndexList();
                }
            }
        }
    }
}
