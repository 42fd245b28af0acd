/*
 * Provides a key-value store that is loaded from and saved to a single BinaryFormatter file under
 * the application's persistent data path. Init sets the path, OnAllManagerInit loads the map, and
 * BeforeAllManagerDestroy writes it back. Callers can also force a write on each change. Reads and
 * writes go through the in-memory dictionary, so they must come after OnAllManagerInit has created
 * it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using Assets.Scripts.utility.Singleton;
using Assets.Scripts.utility.CommonInterface;
using UnityEngine;


namespace Assets.Scripts.managers.localdatamgr
{
    public class LocalDataManager : TSingleton<LocalDataManager>, IManager, IInit, IUpdate, IDestroy, IOnAllManagerInit,IBeforeAllManagerDestroy
    {
        private Dictionary<string, object> localDataMap;
        private string dataPath;
        private LocalDataManager()
        {
        }
        public void Init()
        {
            // The path is set here and read in OnAllManagerInit, so Init has to run first.
            dataPath = Application.persistentDataPath + "/LocalData.cfg";
            Debug.LogFormat("config save path:{0}",dataPath);
        }
        public void Update()
        {

        }
        public void Destroy()
        {
            localDataMap?.Clear();
        }

        public void OnAllManagerInit()
        {
            try
            {
                // A missing file starts an empty store. A file that fails to open or deserialize
                // is logged and also replaced by an empty store, which the next save overwrites.
                if (File.Exists(dataPath))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    using FileStream file = File.Open(dataPath, FileMode.Open);
                    localDataMap = bf.Deserialize(file) as Dictionary<string, object>;
                    file.Close();
                }
                else
                {
                    localDataMap = new Dictionary<string, object>();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                localDataMap = new Dictionary<string, object>();
            }
        }

        public void BeforeAllManagerDestroy()
        {
            SaveLocalData();
        }
        
        /// <summary>
        /// Rewrites the whole file from the current map. Every stored value must be serializable by
        /// BinaryFormatter, otherwise the error is logged and the save is abandoned.
        /// </summary>
        private void SaveLocalData()
        {
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                using FileStream file = File.Create(dataPath);
                bf.Serialize(file, localDataMap);
                file.Close();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

        }
        /// <summary>
        /// Returns defaultValue when the key is absent. A stored value is cast directly, so T must
        /// match the stored type or the cast throws.
        /// </summary>
        public T ReadLocalData<T>(string key, T defaultValue = default)
        {
            object val = null;

            if (localDataMap.TryGetValue(key, out val))
            {
                return (T)val;
            }

            return defaultValue;
        }

        /// <summary>
        /// Adds or replaces the key in memory only; without saveImmediately it reaches disk at the
        /// next save.
        /// </summary>
        public void WriteLocalData<T>(string key, T value, bool saveImmediately = false)
        {
            localDataMap[key] = value;
            if (saveImmediately)
            {
                SaveLocalData();
            }
        }

        /// <summary>
        /// A missing key does nothing, and no save happens even when saveImmediately is true.
        /// </summary>
        public void RemoveLocalData(string key, bool saveImmediately = false)
        {
            if (localDataMap.ContainsKey(key))
            {
                localDataMap.Remove(key);

                if (saveImmediately)
                {
                    SaveLocalData();
                }
            }
        }
    }
}
