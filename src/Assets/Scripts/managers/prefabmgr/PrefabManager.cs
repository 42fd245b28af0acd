/*
 * Loads a fixed set of effect prefabs once at Init and creates copies of them by name. pathData
 * maps each name to a resource path. Init resolves every path through ResourceManager into
 * prefabDict, and GetNewGameObject instantiates the cached prefab under a given parent.
 */
using System.Collections.Generic;
using Assets.Scripts.managers.resourcemgr;
using Assets.Scripts.utility.Singleton;
using Assets.Scripts.utility.CommonInterface;
using UnityEngine;
using Core.Events;

namespace Assets.Scripts.managers.prefabmgr
{
    public class PrefabManager : TSingleton<PrefabManager>,IManager,IInit,IUpdate,IDestroy
    {
        /// <summary>
        /// Because this table is public and static, entries added before Init are loaded too; its
        /// keys are the names passed to GetNewGameObject.
        /// </summary>
        public static Dictionary<string, string> pathData = new Dictionary<string, string>() { 
            {"Effect_Box_Open","UIPrefabs/effect/Effect_Box_Open"},
            {"Effect_Fruit_Disappear", "UIPrefabs/effect/Effect_Fruit_Disappear" },
            {"Effect_Fruit_Grape", "UIPrefabs/effect/Effect_Fruit_Grape" },
            {"Bravo", "UIPrefabs/effect/Bravo" },
            {"BravoNumber", "UIPrefabs/effect/BravoNumber" },
            {"Good", "UIPrefabs/effect/Good" },
            {"GoodNumber", "UIPrefabs/effect/GoodNumber" },
            {"Great", "UIPrefabs/effect/Great" },
            {"GreatNumber", "UIPrefabs/effect/GreatNumber" },
            {"Combo-2", "UIPrefabs/effect/Combo-2" },
            {"Combo-3", "UIPrefabs/effect/Combo-3" },
            { "Effect_Bravo_Bule","UIPrefabs/effect/Effect_Bravo_Bule"},
            { "Effect_Bravo_Red","UIPrefabs/effect/Effect_Bravo_Red"},
            { "Effect_Bravo_Yellow","UIPrefabs/effect/Effect_Bravo_Yellow"},
            { "Effect_Bravo_Trail","UIPrefabs/effect/Effect_Bravo_Trail"},
        };
        private Dictionary<string, GameObject> prefabDict = new Dictionary<string, GameObject>();  
        /// <summary>
        /// 构造函数
        /// </summary>
        private PrefabManager() { }
        
        /// <summary>
        /// 管理者初始化
        /// </summary>
        public void Init()
        {
            // Loads every path eagerly; a resource that is not a GameObject is stored as null.
            foreach (var item in pathData)
            {
                prefabDict[item.Key] = ResourceManager.Instance.LoadResource(item.Value, typeof(GameObject)) as GameObject;
            }
        }
        /// <summary>
        /// 管理者逻辑更新
        /// </summary>
        public void Update()
        {
        }

        public void Destroy()
        {
        }
        /// <summary>
        /// 动态创建物体
        /// </summary>
        /// <param name="type"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public GameObject GetNewGameObject(string type, Transform parent)
        {
             // An unknown name throws KeyNotFoundException from the dictionary indexer, and each
             // successful call creates a new instance under parent.
             return GameObject.Instantiate(prefabDict[type],parent);
        }
    }
}
