/*
 * Shows a replay on MainPanel's board: it strips the board cells' click listeners and adds pause,
 * speed and end buttons. The buttons only send request events to the logic. The panel tracks the
 * shown speed itself. The end button and Logic_OnReplayOver both close the panel and then send
 * UI_RecoverGameOverPanel.
 */
using System;
using Assets.Scripts.managers.soundmgr;
using Assets.Scripts.utility.CommonMethod;
using Assets.Scripts.utility.Singleton;
using Core.Events;
using UnityEngine.UI;
using EventType = Core.Events.EventType;

namespace Assets.Scripts.panel.ReplayPanel
{
    /// <summary>
    /// The board of a replay that GameLogic plays, with pause, speed and end buttons. When it
    /// ends, the game-over panel comes back.
    /// </summary>
    public class ReplayPanel : Assets.Scripts.panel.MainPanel.MainPanel
    {
        // Follows GameLogic's replayRatioList, which starts at 1 on every replay.
        private static readonly int[] speedList = { 1, 2, 4 };
        private int speedIndex;
        private Text speedText;

        public override void OnUICreate()
        {
            base.OnUICreate();
            // Taps on the replayed board would go to GameLogic and change the replay.
            for (int i = 0; i < 81; ++i)
            {
                // Cells 0 through 80 come from MainPanel's GetGridObj.
                this.GetGridObj(i).GetComponent<Button>().onClick.RemoveAllListeners();
            }
            CommonMethod.FindGameObjByName(base.gameObject, "PauseBtn").GetComponent<Button>().onClick.AddListener(this.OnPauseBtnClick);
            CommonMethod.FindGameObjByName(base.gameObject, "SpeedBtn").GetComponent<Button>().onClick.AddListener(this.OnSpeedBtnClick);
            CommonMethod.FindGameObjByName(base.gameObject, "EndBtn").GetComponent<Button>().onClick.AddListener(this.OnEndBtnClick);
            this.speedText = CommonMethod.FindGameObjByName(base.gameObject, "SpeedText").GetComponent<Text>();
        }

        /// <summary>
        /// Does not call base.OnUIOpen. It clears MainPanel's lists, registers events and resets
        /// the board itself.
        /// </summary>
        public override void OnUIOpen(params object[] p)
        {
            this.stringBuilder.Clear();
            this.canSelectGridObjList.Clear();
            this.TipsGridObjList.Clear();
            // EventManager keeps duplicates, so each registration here needs one matching
            // unregistration, or handlers run more than once per send.
            this.RegEvents();
            this.OnResetUI();
            // Starts at 1× on every open.
            this.speedIndex = 0;
            this.ShowSpeed();
        }

        protected override void RegEvents()
        {
            base.RegEvents();
            // Registered as a plain Action, so only the argument-free
            // SendEvent(Logic_OnReplayOver) reaches it.
            TSingleton<EventManager>.Instance.RegisterEventHandler<Action>(EventType.Logic_OnReplayOver, this.OnReplayOver);
        }

        protected override void UnregEvents()
        {
            base.UnregEvents();
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<Action>(EventType.Logic_OnReplayOver, this.OnReplayOver);
        }

        private void OnPauseBtnClick()
        {
            TSingleton<SoundManager>.Instance.PlaySoundEffect("button");
            TSingleton<EventManager>.Instance.SendEvent(EventType.Logic_RequestStopOrContinueGameReplay);
        }

        private void OnSpeedBtnClick()
        {
            TSingleton<SoundManager>.Instance.PlaySoundEffect("button");
            // The request carries no speed. The index advances on its own, 1× → 2× → 4× → 1×, so
            // the label stays right only while the logic steps through the same list.
            TSingleton<EventManager>.Instance.SendEvent(EventType.Logic_RequestSetGameReplayRatio);
            this.speedIndex = (this.speedIndex + 1) % speedList.Length;
            this.ShowSpeed();
        }

        private void OnEndBtnClick()
        {
            TSingleton<SoundManager>.Instance.PlaySoundEffect("button");
            TSingleton<EventManager>.Instance.SendEvent(EventType.Logic_RequestEndGameReplay);
            this.BackToGameOverPanel();
        }

        private void OnReplayOver()
        {
            this.BackToGameOverPanel();
        }

        private void BackToGameOverPanel()
        {
            // The panel is closed and untracked before the game-over panel is asked back.
            this.Close(true);
            TSingleton<EventManager>.Instance.SendEvent(EventType.UI_RecoverGameOverPanel);
        }

        private void ShowSpeed()
        {
            // Index 1 shows "2×".
            this.speedText.text = speedList[this.speedIndex] + "×";
        }
    }
}
