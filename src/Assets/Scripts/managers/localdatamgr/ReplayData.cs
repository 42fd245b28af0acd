/*
 * Records what a replay needs: the starting snapshot, the grid index of every selected grid in
 * order, and the next cube type chosen for each round. Clear and OnRevert are virtual, so
 * subclasses can reset or roll back extra state.
 */
using Assets.Scripts.Logic;
using Core.Events;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.managers.localdatamgr
{
    [System.Serializable]
    public class ReplayData
    {
        public List<int> opList;
        public GameSaveData replayStartData;
        public Dictionary<int,CubeType> replayNextCubeTypeDict;
        public ReplayData()
        {
            opList = new List<int>();
            replayNextCubeTypeDict = new Dictionary<int, CubeType>();
            replayStartData = null;
        }
        public virtual void Clear()
        {
            opList.Clear();
            replayStartData = null;
        }
        public void RecordGameSaveData(GameSaveData data)
        {
            replayStartData = data;
        }
        /// <summary>
        /// Appends entries in list order, so opList becomes one flat sequence of all selections
        /// across operations.
        /// </summary>
        public void RecordSelectGrid(List<SelectGrid> selectGridList)
        {
            foreach (var item in selectGridList)
            {
                opList.Add(item.GetGridIndex()); 
            }
        }
        /// <summary>
        /// An undo drops the last six entries whenever the list is non-empty; for example, 12
        /// entries become 6.
        /// </summary>
        public virtual void OnRevert()
        {
            if (opList.Count > 0)
            {
                for (int i = 0; i < 6; i++)
                {
                    opList.RemoveAt(opList.Count - 1);
                }
            }
            
        }
        /// <summary>
        /// Keeps one entry per round, so recording the same round again replaces its earlier type.
        /// </summary>
        public void RecordCubeType(int roundNum,CubeType cubeType)
        {
            replayNextCubeTypeDict[roundNum] = cubeType;
        }

        /// <summary>
        /// The list and dictionary are copied entry by entry, but the start snapshot is assigned
        /// directly, so both objects then refer to the same GameSaveData.
        /// </summary>
        public void CopyFrom(ReplayData data)
        {
            if (data == null)
            {
                return;
            }
            opList.Clear();
            foreach (var item in data.opList)
            {
                opList.Add(item);
            }
            replayNextCubeTypeDict.Clear();
            foreach (var item in data.replayNextCubeTypeDict)
            {
                replayNextCubeTypeDict[item.Key] = item.Value;
            }
            replayStartData = data.replayStartData;
        }
    }
}
