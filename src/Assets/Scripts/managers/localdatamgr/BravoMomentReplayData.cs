/*
 * Keeps the replay of the highest-scoring single operation so far, together with the record it
 * replaced, so that undoing the round that set the record can roll back one level.
 * UpdateBravoMoment shifts the current record into the pre* fields and stores the new one.
 * TryRevert and OnRevert move the pre* fields back into place.
 */
using Assets.Scripts.Logic;
using System.Collections.Generic;
namespace Assets.Scripts.managers.localdatamgr
{
    [System.Serializable]
    public class BravoMomentReplayData : ReplayData
    {
        public int maxScoreInOneOp;
        public int preRoundNum;
        public int bravoRoundNum;
        public int preMaxScoreInOneOp;
        public List<int> preOpList;
        public GameSaveData preReplayStartData;
        public BravoMomentReplayData() : base()
        {
            preMaxScoreInOneOp = 0;
            maxScoreInOneOp = 0;
            replayStartData = new GameSaveData();
            preReplayStartData = new GameSaveData();
            preOpList = new List<int>();
        }
        public override void Clear()
        {
            preMaxScoreInOneOp = 0;
            maxScoreInOneOp = 0;
            preOpList.Clear();
            opList.Clear();
        }
        /// <summary>
        /// Only a strictly higher score replaces the record, so a tie keeps the earlier one. For
        /// example, with a record of 30, a score of 45 moves 30 and its operations into the pre*
        /// fields, saves data as the new start snapshot and records the current selection as the
        /// new opList.
        /// </summary>
        public void UpdateBravoMoment(int score, GameSaveData data, List<SelectGrid> selectGridList, int roundNum)
        {
            if (score > maxScoreInOneOp)
            {
                preRoundNum = bravoRoundNum;
                bravoRoundNum = roundNum;
                preMaxScoreInOneOp = maxScoreInOneOp;
                maxScoreInOneOp = score;
                // The old snapshot has to be copied out here, before the next line overwrites
                // replayStartData.
                preReplayStartData.UpdateData(replayStartData);
                replayStartData.UpdateData(data);
                preOpList.Clear();
                foreach (var item in opList)
                {
                    preOpList.Add(item);
                }
                opList.Clear();
                RecordSelectGrid(selectGridList);
            }
        }
        /// <summary>
        /// Rolls back only when the round being undone is the one that set the record; undoing any
        /// other round leaves the record unchanged.
        /// </summary>
        public void TryRevert(int roundNum)
        {
            if (roundNum == bravoRoundNum)
            {
                OnRevert();
            }
        }
        public override void OnRevert()
        {
            bravoRoundNum = preRoundNum;
            maxScoreInOneOp = preMaxScoreInOneOp;
            replayStartData.UpdateData(preReplayStartData);
            opList.Clear();
            foreach (var item in preOpList)
            {
                opList.Add(item);
            }
        }
        /// <summary>
        /// Copies values into this object's existing pre* snapshot and list instead of taking over
        /// the other object's instances.
        /// </summary>
        public void CopyFrom(BravoMomentReplayData data)
        {
            if (data == null)
            {
                return;
            }
            base.CopyFrom(data);
            preMaxScoreInOneOp = data.preMaxScoreInOneOp;
            maxScoreInOneOp = data.maxScoreInOneOp;
            preRoundNum = data.preRoundNum;
            bravoRoundNum = data.bravoRoundNum;
            preReplayStartData.UpdateData(data.preReplayStartData);
            preOpList.Clear();
            foreach (var item in data.preOpList)
            {
                preOpList.Add(item);
            }
        }
    }
}
