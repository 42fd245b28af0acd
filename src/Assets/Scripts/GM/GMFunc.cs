/*
 * Debug commands: each static method triggers one action on a shared manager singleton, so panels,
 * replays and local data can be tried without playing. GMT and GM5 make the same call, and
 * GMTestWithParam only logs its argument.
 */
using Assets.Scripts.managers.gamemgr;
using Assets.Scripts.utility.Singleton;
using UnityEngine;
using Assets.Scripts.managers.uimgr;
using Assets.Scripts.managers.localdatamgr;
using Assets.Scripts.Logic;

namespace Assets.Scripts.GM
{
    public static class GMFunc
    {
        public static void GMT()
        {
            TSingleton<GameManager>.Instance.Test();
        }
        public static void GMTestWithParam(string s)
        {
            Debug.Log("GMTestWithParam1: " + s);
        }
        public static void GMS()
        {
            TSingleton<GameManager>.Instance.ShowTips();
        }

        /// <summary>
        /// Opens GameOverPanel before closing MainPanel. The arguments false and 12 are passed to
        /// OpenUI unchanged.
        /// </summary>
        public static void GM1()
        {
            TSingleton<UIManager>.Instance.OpenUI("GameOverPanel", false, 12);
            TSingleton<UIManager>.Instance.CloseUIPanel("MainPanel", true);
        }

        /// <summary>
        /// Closes MainPanel first, then opens ReplayPanel in normal mode. GM3 does the same in
        /// Bravo mode.
        /// </summary>
        public static void GM2()
        {
            TSingleton<UIManager>.Instance.CloseUIPanel("MainPanel", true);
            TSingleton<UIManager>.Instance.OpenUI("ReplayPanel", ReplayType.NormalReplay);
        }

        public static void GM3()
        {
            TSingleton<UIManager>.Instance.CloseUIPanel("MainPanel", true);
            TSingleton<UIManager>.Instance.OpenUI("ReplayPanel", ReplayType.BravoReplay);
        }
        public static void GM4()
        {
            TSingleton<LocalDataManager>.Instance.ReadLocalData<BravoMomentReplayData>("BravoMomentReplayData", null);

        }
        public static void GM5()
        {
            TSingleton<GameManager>.Instance.Test();
        }
    }
}
