/*
 * Holds one snapshot of game progress (counters, the current and next cube types, and the recorded
 * grid entries) in a serializable form that can be copied into another snapshot.
 */
using System.Collections.Generic;
using Assets.Scripts.Logic;

namespace Assets.Scripts.managers.localdatamgr
{
    [System.Serializable]
    public class GameSaveData
    {
        public int combo;
        public int revertTimesRemain;
        public int roundNum;
        public int totalScore;
        public CubeType curCubeType;
        public CubeType nextCubeType;
        public List<System.Tuple<int, Color>> gridRecordList = new List<System.Tuple<int, Color>>();
        /// <summary>
        /// Builds a new Cube from the stored type on every call, so callers never share a cube with
        /// the snapshot.
        /// </summary>
        public Cube GetCurCube()
        {
            return new Cube(curCubeType);
        } 
        public Cube GetNextCube()
        {
            return new Cube(nextCubeType);
        }
        /// <summary>
        /// Overwrites every field from newData and rebuilds the list with new tuples, so later
        /// changes to newData's list do not show up here; newData must not be null.
        /// </summary>
        public void UpdateData(GameSaveData newData)
        {
            roundNum = newData.roundNum;
            totalScore = newData.totalScore;
            curCubeType = newData.curCubeType;
            nextCubeType = newData.nextCubeType;
            revertTimesRemain = newData.revertTimesRemain;
            combo = newData.combo;
            gridRecordList.Clear();
            foreach (var item in newData.gridRecordList)
            {
                gridRecordList.Add(new System.Tuple<int, Color>(item.Item1,item.Item2));
            }
        }
    }
}
