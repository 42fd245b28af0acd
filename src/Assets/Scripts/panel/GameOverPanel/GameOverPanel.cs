/*
 * Shows the end-of-game result. OnUICreate looks up the scene objects once and wires the buttons.
 * Each OnUIOpen then reads whether a new record was set and the score, registers the hide/recover
 * handlers and fills in the texts. While the new-record view is up, Update fades the star images
 * in and out. The two "again" buttons start a new game: one directly, the other after a confirm
 * box and a rewarded ad. Both defer closing this panel and opening MainPanel by one frame. The
 * handlers registered in OnUIOpen are removed again in Close.
 */
using Ad;
using Assets.Scripts.Logic;
using Assets.Scripts.managers.gamemgr;
using Assets.Scripts.managers.soundmgr;
using Assets.Scripts.managers.timermgr;
using Assets.Scripts.managers.uimgr;
using Assets.Scripts.utility.CommonMethod;
using Assets.Scripts.utility.Singleton;
using Core.Events;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;

namespace Assets.Scripts.panel.GameOverPanel
{
    public class GameOverPanel : BaseUI
    {
        /// <summary>
        /// Set by the first tap on either again button, so a second tap before the panel goes away
        /// does nothing. It is reset when the ad prompt is cancelled or the ad's second callback
        /// runs.
        /// </summary>
        private bool hasClick;
        private bool hasNewRecord;
        private int score;
        /// <summary>
        /// Switches the star fade in Update on and off. It starts equal to hasNewRecord and is
        /// cleared as soon as a new game is started.
        /// </summary>
        private bool playStarsAni;
        /// <summary>
        /// Seconds for one half of the star fade cycle; see RunStarsAni for how it is used.
        /// </summary>
        private float alphaStep;
        private GameObject newRecordRoot;
        private GameObject starsRoot;
        private GameObject evaluationTextObj;
        private const bool STARTBRAVO = true;
        private GameObject jiesuanRoot;

        public override void OnUICreate()
        {
            this.newRecordRoot = CommonMethod.FindGameObjByName(base.gameObject, "NewRecord");
            this.starsRoot = CommonMethod.FindGameObjByName(this.newRecordRoot, "StarsRoot");
            this.evaluationTextObj = CommonMethod.FindGameObjByName(base.gameObject, "EvaluationText");
            this.jiesuanRoot = CommonMethod.FindGameObjByName(base.gameObject, "jiesuan");
            CommonMethod.FindGameObjByName(base.gameObject, "AgainBtn").GetComponent<Button>().onClick.AddListener(this.OnClickAgainBtn);
            CommonMethod.FindGameObjByName(base.gameObject, "AgainBtn2").GetComponent<Button>().onClick.AddListener(this.OnClickAgainBtn2);

            CommonMethod.FindGameObjByName(base.gameObject, "MenuBtn").GetComponent<Button>().onClick.AddListener(this.OnClickMenuBtn);
            CommonMethod.FindGameObjByName(base.gameObject, "ReplayBtn").GetComponent<Button>().onClick.AddListener(this.OnClickReplayBtn);

            // The bravo button only gets a listener when GameManager reports a bravo replay is
            // available. Otherwise its container is hidden and the NoBravoMoment placeholder is
            // shown in its place.
            if (TSingleton<GameManager>.Instance.HaveOnRequestGameReplay(ReplayType.BravoReplay))
            {
                CommonMethod.FindGameObjByName(base.gameObject, "BravoMomentBtn").GetComponent<Button>().onClick.AddListener(this.OnClickBravoMomentBtn);
            }
            else
            {
                CommonMethod.FindGameObjByName(base.gameObject, "精彩瞬间").SetActive(false);
                CommonMethod.FindGameObjByName(base.gameObject, "NoBravoMoment").SetActive(true);
            }
        }
        public override void OnUIOpen(params object[] p)
        {
            this.hasClick = false;
            // Expects p[0] as a bool (new record) and p[1] as an int (score). A missing or
            // differently typed argument throws at these casts.
            this.hasNewRecord = (bool)p[0];
            this.playStarsAni = this.hasNewRecord;
            this.score = (int)p[1];
            this.alphaStep = 0.5f;
            // Lets other code hide this panel and bring it back without closing it. Close removes
            // both registrations.
            TSingleton<EventManager>.Instance.RegisterEventHandler<System.Action>(Core.Events.EventType.UI_HideGameOverPanel, this.OnHide);
            TSingleton<EventManager>.Instance.RegisterEventHandler<System.Action>(Core.Events.EventType.UI_RecoverGameOverPanel, this.OnRecover);
            this.InitUI();
        }

        private void InitUI()
        {
            Debug.Log("hasNewRecord = " + this.hasNewRecord.ToString());
            // Exactly one of the new-record view and the plain result view is visible.
            this.newRecordRoot.SetActive(this.hasNewRecord);
            this.jiesuanRoot.SetActive(!this.hasNewRecord);
            // The score goes into both score texts, because either view may be the one showing.
            CommonMethod.FindGameObjByName(base.gameObject, "ScoreText_1").GetComponent<Text>().text = this.score.ToString();
            CommonMethod.FindGameObjByName(base.gameObject, "ScoreText_2").GetComponent<Text>().text = this.score.ToString();
            // Thresholds are checked in rising order and the first match returns. A score of 12000
            // fails the 5000 and 10000 checks and gets the third text; 15000 and above fall
            // through to the last one.
            if (this.score < 5000)
            {
                this.evaluationTextObj.GetComponent<Text>().text = "啊, 就这...";
                return;
            }
            if (this.score < 10000)
            {
                this.evaluationTextObj.GetComponent<Text>().text = "哎哟, 不错哦!";
                return;
            }
            if (this.score < 15000)
            {
                this.evaluationTextObj.GetComponent<Text>().text = "教练, 我想玩三消!";
                return;
            }
            this.evaluationTextObj.GetComponent<Text>().text = "你就是传说中的大神!";
        }

        private void OnClickAgainBtn()
        {
            if (this.hasClick)
            {
                return;
            }
            this.hasClick = true;
            TSingleton<SoundManager>.Instance.PlaySoundEffect("button");
            this.NewGame();
        }

        private void NewGame()
        {
            // Stops the star fade at once, before the one-frame delay below.
            this.playStarsAni = false;
            // The new-game event is sent immediately with false, while closing this panel and
            // opening MainPanel wait one frame. NewGameWithBravo sends its event inside the
            // delayed step instead.
            TSingleton<EventManager>.Instance.SendEvent<bool>(Core.Events.EventType.Logic_NewGame, false);
            System.Action<object[]> dealFun = delegate (object[] _)
            {
                this.Close(true);
                TSingleton<UIManager>.Instance.OpenUI("MainPanel");
            };
            TSingleton<TimerManager>.Instance.DelayExecByFrame(1, dealFun);
        }

        private void OnClickMenuBtn()
        {
            Debug.Log("OnClickMenuBtn");
            // Opens the menu with a tag naming this panel as the caller; this panel itself is not
            // closed here.
            TSingleton<UIManager>.Instance.OpenUI("MenuPanel", "overgamepanel");
            TSingleton<SoundManager>.Instance.PlaySoundEffect("button");
        }

        protected override void Update()
        {
            if (this.playStarsAni)
            {
                // Skips the fade while the panel's object is inactive, for example after
                // UI_HideGameOverPanel.
                if (!this.gameObject.activeInHierarchy)
                {
                    return;
                }
                this.RunStarsAni();
            }
        }

        private void RunStarsAni()
        {
            // PingPong of time over alphaStep swings alpha between 0 and 1. With alphaStep 0.5 and
            // Time.time 0.75, the input is 1.5 and alpha is 0.5; a full 0-1-0 cycle takes one
            // second.
            float a = Mathf.PingPong(Time.time / this.alphaStep, 1f);
            for (int i = 0; i < this.starsRoot.transform.childCount; i++)
            {
                Transform child = this.starsRoot.transform.GetChild(i);
                Color color = child.GetComponent<Image>().color;
                child.GetComponent<Image>().color = new Color(color.r, color.g, color.b, a);
            }
        }

        private void OnClickBravoMomentBtn()
        {
            TSingleton<SoundManager>.Instance.PlaySoundEffect("button");
            // Both replay buttons only send Logic_RequestGameReplay with their replay type; the
            // panel stays open.
            TSingleton<EventManager>.Instance.SendEvent<ReplayType>(Core.Events.EventType.Logic_RequestGameReplay, ReplayType.BravoReplay);
        }

        private void OnClickReplayBtn()
        {
            TSingleton<SoundManager>.Instance.PlaySoundEffect("button");
            TSingleton<EventManager>.Instance.SendEvent<ReplayType>(Core.Events.EventType.Logic_RequestGameReplay, ReplayType.NormalReplay);
        }

        private void OnHide()
        {
            this.gameObject.SetActive(false);
        }

        private void OnRecover()
        {
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// Removes the two handlers registered in OnUIOpen before the base close, so a closed panel
        /// no longer reacts to hide/recover events.
        /// </summary>
        public override void Close(bool autoDestroy = true)
        {
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<System.Action>(Core.Events.EventType.UI_HideGameOverPanel, this.OnHide);
            TSingleton<EventManager>.Instance.UnRegisterEventHandler<System.Action>(Core.Events.EventType.UI_RecoverGameOverPanel, this.OnRecover);
            base.Close(autoDestroy);
        }

        private void OnClickAgainBtn2()
        {
            if (this.hasClick)
            {
                return;
            }
            this.hasClick = true;
            TSingleton<SoundManager>.Instance.PlaySoundEffect("button");
            // Asks first through a confirm/cancel hint box. Confirming shows a rewarded ad whose
            // first callback starts a bravo game. Cancel and the ad's second callback both
            // re-enable the again buttons and restart the star fade.
            CommonMethod.ShowHintBox2("观看广告送Bravo", "是否要观看一段广告?", "确认", "取消", delegate
            {
                // RewardParams gets the vertical Android slot id of ExpressRewardAd1, a label and
                // the count 2.
                TSingleton<AdManager>.Instance.ShowExpressRewardAd(new RewardParams(SlotId.ExpressRewardAd1.AndroidSlotIdVert, "开局悔棋次数", 2), this.NewGameWithBravo, delegate
                {
                    this.hasClick = false;
                    this.playStarsAni = true;
                });
            }, delegate
            {
                this.hasClick = false;
                this.playStarsAni = true;
            });
        }

        private void NewGameWithBravo()
        {
            // Stops the star fade before the one-frame delay, as NewGame does.
            this.playStarsAni = false;
            System.Action<object[]> dealFun = delegate (object[] _)
            {
                this.Close(true);
                TSingleton<UIManager>.Instance.OpenUI("MainPanel");
                // Unlike NewGame, the new-game event carries true and is sent in the delayed step,
                // after MainPanel has been opened.
                TSingleton<EventManager>.Instance.SendEvent<bool>(Core.Events.EventType.Logic_NewGame, true);
            };
            TSingleton<TimerManager>.Instance.DelayExecByFrame(1, dealFun);
        }
    }
}
