using Assets.Scripts.managers.resourcemgr;
using Assets.Scripts.managers.soundmgr;
using Assets.Scripts.managers.uimgr;
using Assets.Scripts.utility.CommonMethod;
using Assets.Scripts.utility.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.panel.ReNamePanel
{
    public class ReNamePanel : BaseUI
    {
        protected PlayerEntryUI entryUI;
        protected Text playName;

        protected virtual void RegEvents()
        {
        }

        protected virtual void UnregEvents()
        {
        }

        public override void OnUICreate()
        {
        }

        public override void OnUIOpen(params object[] p)
        {
            this.InitUI();
            this.entryUI = (PlayerEntryUI)p[0];
            Text component = CommonMethod.FindGameObjByName(base.gameObject, "cnt_text").GetComponent<Text>();
            component.text = ((int)p[1]).ToString();
            CommonMethod.FindGameObjByName(base.gameObject, "InputField");
            Image image2 = CommonMethod.FindGameObjByName(base.gameObject, "d").GetComponent<Image>();
            Text text = CommonMethod.FindGameObjByName(base.gameObject, "top_text").GetComponent<Text>();
            int num = (int)p[2];
            if (num != 1)
            {
                if (num != 2)
                {
                    if (num != 3)
                    {
                        Text text2 = text;
                        num = (int)p[2];
                        text2.text = num.ToString();
                        text.gameObject.SetActive(true);
                    }
                    else
                    {
                        Texture2D texture2D = (TSingleton<ResourceManager>.Instance.LoadResource("Images/3_4", typeof(Texture2D)) as Texture2D);
                        image2.sprite = Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
                    }
                }
                else
                {
                    Texture2D texture2D2 = (TSingleton<ResourceManager>.Instance.LoadResource("Images/2_3", typeof(Texture2D)) as Texture2D);
                    image2.sprite = Sprite.Create(texture2D2, new Rect(0f, 0f, texture2D2.width, texture2D2.height), new Vector2(0.5f, 0.5f));
                }
            }
            else
            {
                Texture2D texture2D3 = (TSingleton<ResourceManager>.Instance.LoadResource("Images/1_2", typeof(Texture2D)) as Texture2D);
                Debug.Log(texture2D3);
                image2.sprite = Sprite.Create(texture2D3, new Rect(0f, 0f, texture2D3.width, texture2D3.height), new Vector2(0.5f, 0.5f));
            }
            this.playName.text = (string)p[3];
        }

        protected void InitUI()
        {
            CommonMethod.FindGameObjByName(base.gameObject, "closeBtn").GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnCloseBtnClick));
            CommonMethod.FindGameObjByName(base.gameObject, "breakBtn").GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnBreakBtnClick));
            this.playName = CommonMethod.FindGameObjByName(base.gameObject, "NameText").GetComponent<Text>();
        }

        protected void OnCloseBtnClick()
        {
            string text = " ";
            if (this.playName.text != "")
            {
                text = this.playName.text;
            }
            this.entryUI.ReName(text);
            this.Close(true);
            TSingleton<SoundManager>.Instance.PlaySoundEffect("button");
        }

        protected void OnBreakBtnClick()
        {
            this.Close(true);
            TSingleton<SoundManager>.Instance.PlaySoundEffect("button");
        }
    }
}
