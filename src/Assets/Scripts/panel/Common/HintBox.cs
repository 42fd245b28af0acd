/*
 * A two-button confirm box. Listeners are attached once at creation, and each open fills the three
 * texts and stores two callbacks, replacing those from any earlier open.
 */
using System;
using Assets.Scripts.managers.soundmgr;
using Assets.Scripts.managers.uimgr;
using Assets.Scripts.utility.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.panel.common
{
    /// <summary>
    /// A message with two labelled buttons. OnUIOpen(msg, okLabel, cancelLabel, okAction,
    /// cancelAction); each button closes the box, then calls its action.
    /// </summary>
    public class HintBox : BaseUI
    {
        public Text messageText;
        public Button okBtn;
        public Text okText;
        public Button cancelBtn;
        public Text cancelText;

        private Action okAction;
        private Action cancelAction;

        public override void OnUICreate()
        {
            this.okBtn.onClick.AddListener(this.OnOkBtnClick);
            this.cancelBtn.onClick.AddListener(this.OnCancelBtnClick);
        }

        public override void OnUIOpen(params object[] p)
        {
            // p needs five items. The first three are cast to string, so a non-string throws, and
            // fewer items throw out of range.
            this.messageText.text = (string)p[0];
            this.okText.text = (string)p[1];
            this.cancelText.text = (string)p[2];
            // as leaves the action null for a null or non-Action argument, and the button then
            // only closes.
            this.okAction = p[3] as Action;
            this.cancelAction = p[4] as Action;
        }

        private void OnOkBtnClick()
        {
            this.CloseAndCall(this.okAction);
        }

        private void OnCancelBtnClick()
        {
            this.CloseAndCall(this.cancelAction);
        }

        private void CloseAndCall(Action action)
        {
            TSingleton<SoundManager>.Instance.PlaySoundEffect("button");
            // Closing first untracks the box, so an action that opens a panel of this name gets a
            // fresh instance.
            this.Close(true);
            action?.Invoke();
        }
    }
}
