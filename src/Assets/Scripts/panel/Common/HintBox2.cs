/*
 * Extends the common hint box with a Text field for the message body, which SetContentText
 * overwrites with the given string.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.utility.CommonMethod;
using Assets.Scripts.managers.uimgr;
using Assets.Scripts.managers.soundmgr;
using Assets.Scripts.utility.Singleton;

namespace Assets.Scripts.panel.Common
{
    public class HintBox2 : Assets.Scripts.panel.common.HintBox
    {
        public Text contentText;

        public void SetContentText(string text)
        {
            this.contentText.text = text;
        }
    }
}
