/*
 * A menu whose close, leaderboard and end-game buttons are found by name at creation. The end-game
 * button shows only when opened with "game" first. Pressing it calls
 * GameManager.initiativeOverGame unless GameNoAct returns true, and then closes the menu either
 * way.
 */
using Assets.Scripts.managers.gamemgr;
using Assets.Scripts.managers.soundmgr;
using Assets.Scripts.managers.uimgr;
using Assets.Scripts.utility.CommonMethod;
using Assets.Scripts.utility.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.panel.MenuPanel
{
    /// <summary>
    /// Opened with "game" from MainPanel or "overgamepanel" from GameOverPanel; only a game
    /// can be ended from here.
    /// </summary>
    public class MenuPanel : BaseUI
    {
        private GameObject endGameBtn;

        public override void OnUICreate()
        {
            CommonMethod.FindGameObjByName(base.gameObject, "CloseBtn").GetComponent<Button>().onClick.AddListener(this.OnCloseBtnClick);
            CommonMethod.FindGameObjByName(base.gameObject, "LeaderboardBtn").GetComponent<Button>().onClick.AddListener(this.OnLeaderboardBtnClick);
            this.endGameBtn = CommonMethod.FindGameObjByName(base.gameObject, "EndGameBtn");
            this.endGameBtn.GetComponent<Button>().onClick.AddListener(this.OnEndGameBtnClick);
        }

        public override void OnUIOpen(params object[] p)
        {
            // An open with no arguments passes an empty array, and a non-string first argument
            // fails the as cast, so both hide the button.
            this.endGameBtn.SetActive(p.Length > 0 && (p[0] as string) == "game");
        }

        private void OnCloseBtnClick()
        {
            TSingleton<SoundManager>.Instance.PlaySoundEffect("button");
            this.Close(true);
        }

        private void OnLeaderboardBtnClick()
        {
            TSingleton<SoundManager>.Instance.PlaySoundEffect("button");
            // The menu stays open beneath the leaderboard.
            TSingleton<UIManager>.Instance.OpenUI("LeaderboardPanel");
        }

        private void OnEndGameBtnClick()
        {
            TSingleton<SoundManager>.Instance.PlaySoundEffect("button");
            if (!TSingleton<GameManager>.Instance.GameNoAct())
            {
                TSingleton<GameManager>.Instance.initiativeOverGame();
            }
            this.Close(true);
        }
    }
}
