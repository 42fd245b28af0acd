/*
 * Builds the list of manager singletons and drives their lifecycle through the optional interfaces
 * in CommonInterface. Init runs every manager's Init before any OnAllManagerInit. Update passes on
 * each frame in list order. Destroy runs all BeforeAllManagerDestroy calls before any Destroy,
 * then empties the list. A manager takes part in a phase only if it implements that phase's
 * interface.
 */
using System.Collections.Generic;
using Assets.Scripts.managers.gamemgr;
using Assets.Scripts.managers.guidermgr;
using Assets.Scripts.managers.inputmgr;
using Assets.Scripts.managers.localdatamgr;
using Assets.Scripts.managers.prefabmgr;
using Assets.Scripts.managers.timermgr;
using Assets.Scripts.managers.uimgr;
using Assets.Scripts.utility.CommonInterface;
using Assets.Scripts.utility.Singleton;

namespace Core
{
    /// <summary>
    /// Runs the managers in this order. GameManager comes last: its OnAllManagerInit opens
    /// MainPanel, which needs the saved data and the guide already set up.
    /// </summary>
    public class RootManager : TSingleton<RootManager>
    {
        private List<IManager> managerList = new List<IManager>();

        private RootManager()
        {
        }

        public void Init()
        {
            // Clearing first keeps a second Init from listing each manager twice, though each Init
            // still runs again.
            managerList.Clear();
            managerList.Add(TSingleton<TimerManager>.Instance);
            managerList.Add(TSingleton<UIManager>.Instance);
            managerList.Add(TSingleton<PrefabManager>.Instance);
            managerList.Add(TSingleton<InputManager>.Instance);
            managerList.Add(TSingleton<LocalDataManager>.Instance);
            managerList.Add(TSingleton<GuiderManager>.Instance);
            managerList.Add(TSingleton<GameManager>.Instance);

            foreach (IManager manager in managerList)
            {
                (manager as IInit)?.Init();
            }
            // A second pass, so every OnAllManagerInit can rely on all managers having finished
            // Init.
            foreach (IManager manager in managerList)
            {
                (manager as IOnAllManagerInit)?.OnAllManagerInit();
            }
        }

        public void Update()
        {
            foreach (IManager manager in managerList)
            {
                (manager as IUpdate)?.Update();
            }
        }

        public void LateUpdate()
        {
        }

        public void Destroy()
        {
            foreach (IManager manager in managerList)
            {
                (manager as IBeforeAllManagerDestroy)?.BeforeAllManagerDestroy();
            }
            foreach (IManager manager in managerList)
            {
                (manager as IDestroy)?.Destroy();
            }
            // After this, Update reaches no manager until Init runs again.
            managerList.Clear();
        }
    }
}
