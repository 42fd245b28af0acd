/*
 * Keeps a leaderboard of score entries in a binary file under Application.persistentDataPath. The
 * file is loaded once when the singleton is built and rewritten in full after each change. AddData
 * ranks a score with GetRank; for a rank of 10 or better it appends an entry, renumbers every
 * entry with UpdateRank, and saves. UpdateName renames an entry by list position and saves. A
 * SerializationBinder limits what the loader will materialise to the entry type, an array of it
 * and a list of it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using Assets.Scripts.utility.Singleton;
namespace Assets.Scripts.SavaData
{
    [System.Serializable]
    public class PlayerEntryData
	{
        public string name;
        public bool ReNameChance;
        public int top;
        public int cnt;
    	public PlayerEntryData(string put_name, bool put_ReName, int put_top, int put_cnt)
        {
            top = put_top;
            cnt = put_cnt;
            name = put_name;
            ReNameChance = put_ReName;
        }
	}

    /// <summary>
    /// Any other type name, including one that Type.GetType cannot resolve and so returns null for,
    /// throws SerializationException and ends the load.
    /// </summary>
    sealed class LeaderboardDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == typeof(List<PlayerEntryData>) || type == typeof(PlayerEntryData) || type == typeof(PlayerEntryData[]))
            {
                return type;
            }
            throw new SerializationException("Unexpected type in leaderboard data: " + typeName);
        }
    }

    public class LeaderboardDataCom : TSingleton<LeaderboardDataCom>
    {
        protected List<PlayerEntryData> data;


        private LeaderboardDataCom()
        {
            string dataPath = Application.persistentDataPath + "/LeaderboardData.fun";
            Debug.Log(dataPath);
            if (File.Exists(dataPath))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new LeaderboardDataBinder();

                using FileStream file = new FileStream(dataPath, FileMode.Open);
                Debug.Log(file);

                // If the stored object is not a List<PlayerEntryData>, the as cast leaves data
                // null.
                data = bf.Deserialize(file) as List<PlayerEntryData>;
                file.Close();
            }
            else 
            {
                Debug.Log("还未有数据  "+ dataPath);
                data = new List<PlayerEntryData>();
            }
        }

        /// <summary>
        /// Returns the rank in every case but stores an entry only for ranks up to 10. The name
        /// uses the count after adding, so the third stored entry is named player3.
        /// </summary>
        public  int AddData( int cnt)
        {
            int rank = GetRank(cnt);
            if(rank<= 10)
            {
                PlayerEntryData entry = new PlayerEntryData("player", true, rank, cnt);
                data.Add(entry);
                entry.name = "player" + data.Count;
                UpdateRank();
                SaveData();
                return rank;
            }
            return rank;
        }

        public List<PlayerEntryData> GetData
        { 
            get { return data; }
        }

        /// <summary>
        /// Gives the 1-based place cnt would take among the stored scores sorted high to low, below
        /// any equal scores. Example with scores 50, 30, 30: cnt 40 gives 2 and cnt 30 gives 4;
        /// with no scores the result is 1.
        /// </summary>
        public int GetRank(int cnt)
        {
            List<int> sortedScores = new List<int>();
            int rank = 0;
            for (int i = 0; i < data.Count; i++)
            {
                sortedScores.Add(data[i].cnt);
            }
            sortedScores.Sort((x, y) => -x.CompareTo(y));
            for (int i = 0; i < sortedScores.Count; i++)
            {
                if (sortedScores[i] < cnt)
                {
                    rank = i;
                    break;
                }
                else if (i == (sortedScores.Count - 1))
                {
                    rank = i + 1;
                }
            }
            rank++;
            Debug.Log("rank = " + rank);
         
            return rank;
        }

        /// <summary>
        /// Sets each entry's top to its 1-based position by score, highest first. List.Sort is not
        /// stable, so tied entries may receive their ranks in either order.
        /// </summary>
        protected void UpdateRank()
        {
            List<(int index, int cnt)> tempRank = new List<(int index, int cnt)>();
            for (int i = 0; i < data.Count; i++)
            {
                tempRank.Add((i, data[i].cnt));
            }
            tempRank.Sort((x, y) => -x.cnt.CompareTo(y.cnt));
 
            for (int i = 0; i < tempRank.Count; i++)
            {
                data[tempRank[i].index].top = (i + 1);
            }
        }

        protected void SaveData()
        {
            BinaryFormatter bf = new BinaryFormatter();

            using FileStream file = new FileStream(Application.persistentDataPath + "/LeaderboardData.fun", FileMode.Create);
            Debug.Log(file);

            bf.Serialize(file, data);
            file.Close();
        }
        /// <summary>
        /// inx is a position in the data list, not a rank. ReNameChance is set to false before the
        /// list is saved.
        /// </summary>
        public void UpdateName(int inx, string ReName)
        {
            data[inx].ReNameChance = false;
            data[inx].name = ReName;
            SaveData();
        }
    }
}
