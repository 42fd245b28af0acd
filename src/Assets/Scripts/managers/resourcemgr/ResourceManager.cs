/*
 * Loads an asset of the given type from a Resources folder path, giving null when none is found.
 */
using System;
using Assets.Scripts.utility.Singleton;
using UnityEngine;

namespace Assets.Scripts.managers.resourcemgr
{
    public class ResourceManager : TSingleton<ResourceManager>
    {
        private ResourceManager()
        {
        }

        public UnityEngine.Object LoadResource(string path, Type type)
        {
            return Resources.Load(path, type);
        }
    }
}
