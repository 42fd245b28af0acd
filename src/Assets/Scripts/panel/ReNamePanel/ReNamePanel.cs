/*
 * Shows one leaderboard entry for renaming. OnUIOpen wires the two buttons, keeps the calling
 * PlayerEntryUI and fills the count, rank and name fields from its arguments. Ranks 1 to 3 get a
 * medal sprite built from a loaded texture; any other rank is written as text. The closeBtn button
 * hands the typed name back to that PlayerEntryUI and closes, while breakBtn only closes.
 */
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
            // Runs first because it assigns playName, which the end of this method writes to.
            this.InitUI();
            // Arguments: p[0] is the PlayerEntryUI, p[1] an int count, p[2] the int rank and p[3]
            // the name string. A wrong type throws at its cast.
            this.entryUI = (PlayerEntryUI)p[0];
            Text cntText = CommonMethod.FindGameObjByName(base.gameObject, "cnt_text").GetComponent<Text>();
            cntText.text = ((int)p[1]).ToString();
            Image medalImage = CommonMethod.FindGameObjByName(base.gameObject, "d").GetComponent<Image>();
            Text topText = CommonMethod.FindGameObjByName(base.gameObject, "top_text").GetComponent<Text>();
            int top = (int)p[2];
            // Rank 1 loads Images/1_2, rank 2 loads Images/2_3 and rank 3 loads Images/3_4. Any
            // other rank, such as 7, keeps the current medal and shows 7 in topText instead.
            if (top != 1)
            {
                if (top != 2)
                {
                    if (top != 3)
                    {
                        topText.text = top.ToString();
                        topText.gameObject.SetActive(true);
                    }
                    else
                    {
                        Texture2D texture = TSingleton<ResourceManager>.Instance.LoadResource("Images/3_4", typeof(Texture2D)) as Texture2D;
                        // The sprite covers the whole texture with a centred pivot.
                        medalImage.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    }
                }
                else
                {
                    Texture2D texture = TSingleton<ResourceManager>.Instance.LoadResource("Images/2_3", typeof(Texture2D)) as Texture2D;
                    medalImage.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
            }
            else
            {
                Texture2D texture = TSingleton<ResourceManager>.Instance.LoadResource("Images/1_2", typeof(Texture2D)) as Texture2D;
                Debug.Log(texture);
                medalImage.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            this.playName.text = (string)p[3];
        }

        protected void InitUI()
        {
            CommonMethod.FindGameObjByName(base.gameObject, "closeBtn").GetComponent<Button>().onClick.AddListener(this.OnCloseBtnClick);
            CommonMethod.FindGameObjByName(base.gameObject, "breakBtn").GetComponent<Button>().onClick.AddListener(this.OnBreakBtnClick);
            this.playName = CommonMethod.FindGameObjByName(base.gameObject, "NameText").GetComponent<Text>();
        }

        protected void OnCloseBtnClick()
        {
            // An empty name is replaced by a single space, so ReName never receives an empty
            // string.
            string newName = " ";
            if (this.playName.text != "")
            {
                newName = this.playName.text;
            }
            this.entryUI.ReName(newName);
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
