using Assets.Scripts.managers.resourcemgr;
using Assets.Scripts.managers.soundmgr;
using Assets.Scripts.managers.uimgr;
using Assets.Scripts.SavaData;
using Assets.Scripts.utility.CommonMethod;
using Assets.Scripts.utility.Singleton;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.panel.LeaderboardPanel
{
    public class LeaderboardPanel : BaseUI
    {
        protected virtual void RegEvents()
        {
        }

        protected virtual void UnregEvents()
        {
        }

        public override void OnUICreate()
        {
            this.InitUI();
            this.InitEntry();
        }

        protected void InitUI()
        {
            CommonMethod.FindGameObjByName(base.gameObject, "Close_btn").GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnCloseBtnClick));
        }

        protected void OnCloseBtnClick()
        {
            TSingleton<SoundManager>.Instance.PlaySoundEffect("button");
            this.Close(true);
        }

        protected void InitEntry()
        {
            List<ValueTuple<int, int>> list = new List<ValueTuple<int, int>>();
            List<PlayerEntryData> getData = TSingleton<LeaderboardDataCom>.Instance.GetData;
            GameObject gameObject = CommonMethod.FindGameObjByName(base.gameObject, "EntryPanel");
            for (int i = 0; i < getData.Count; i++)
            {
                list.Add(new ValueTuple<int, int>(i, getData[i].top));
            }
            list.Sort((ValueTuple<int, int> x, ValueTuple<int, int> y) => x.Item2.CompareTo(y.Item2));
            int num = (list.Count > 10) ? 10 : list.Count;
            for (int j = 0; j < num; j++)
            {
                GameObject gameObject2 = UnityEngine.Object.Instantiate(TSingleton<ResourceManager>.Instance.LoadResource("UIPrefabs/panel/LeaderboardPanelEntry/Player_Entry", typeof(GameObject))) as GameObject;
                gameObject2.transform.SetParent(gameObject.transform, false);
                PlayerEntryData playerEntryData = getData[list[j].Item1];
                gameObject2.GetComponent<PlayerEntryUI>().setData(playerEntryData.top, playerEntryData.ReNameChance, playerEntryData.cnt, playerEntryData.name, list[j].Item1);
            }
            float num2 = (float)(num * 105);
            if (num2 >= 911.6854f)
            {
                gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(624.6252f, num2);
                gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -((num2 - 911.6854f) / 2f));
            }
        }
    }
}
