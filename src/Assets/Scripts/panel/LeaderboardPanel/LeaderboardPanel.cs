/*
 * Builds the leaderboard once, when the panel is created. The saved player entries are ranked by
 * their top value, at most ten rows are instantiated from a prefab under EntryPanel, and the panel
 * is resized to fit them. The close button plays the click sound and closes the panel.
 */
using Assets.Scripts.managers.resourcemgr;
using Assets.Scripts.managers.soundmgr;
using Assets.Scripts.managers.uimgr;
using Assets.Scripts.SavaData;
using Assets.Scripts.utility.CommonMethod;
using Assets.Scripts.utility.Singleton;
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
            CommonMethod.FindGameObjByName(base.gameObject, "Close_btn").GetComponent<Button>().onClick.AddListener(this.OnCloseBtnClick);
        }

        protected void OnCloseBtnClick()
        {
            TSingleton<SoundManager>.Instance.PlaySoundEffect("button");
            this.Close(true);
        }

        protected void InitEntry()
        {
            // Pairs each entry's position in the data list with its top value, so the sort keeps a
            // way back to the original entry.
            List<(int index, int top)> rankList = new List<(int index, int top)>();
            List<PlayerEntryData> getData = TSingleton<LeaderboardDataCom>.Instance.GetData;
            GameObject entryPanel = CommonMethod.FindGameObjByName(base.gameObject, "EntryPanel");
            for (int i = 0; i < getData.Count; i++)
            {
                rankList.Add((i, getData[i].top));
            }
            // Sorts ascending by top, so the smallest top comes first. List.Sort is not stable, so
            // entries with equal tops may come out in any order.
            rankList.Sort((x, y) => x.top.CompareTo(y.top));
            // Caps the list at ten rows; with three entries only three rows are created.
            int entryCount = (rankList.Count > 10) ? 10 : rankList.Count;
            for (int j = 0; j < entryCount; j++)
            {
                GameObject entry = UnityEngine.Object.Instantiate(TSingleton<ResourceManager>.Instance.LoadResource("UIPrefabs/panel/LeaderboardPanelEntry/Player_Entry", typeof(GameObject))) as GameObject;
                entry.transform.SetParent(entryPanel.transform, false);
                PlayerEntryData playerEntryData = getData[rankList[j].index];
                // The original list index is passed too, so the row can refer back to its data
                // entry.
                entry.GetComponent<PlayerEntryUI>().setData(playerEntryData.top, playerEntryData.ReNameChance, playerEntryData.cnt, playerEntryData.name, rankList[j].index);
            }
            // Rows are 105 high, and the panel only grows once they reach 911.6854. Ten rows give
            // 1050, so the height becomes 1050 and the panel moves down by (1050 - 911.6854) / 2 =
            // 69.1573. Eight rows (840) leave it unchanged.
            float entriesHeight = entryCount * 105;
            if (entriesHeight >= 911.6854f)
            {
                entryPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(624.6252f, entriesHeight);
                entryPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -((entriesHeight - 911.6854f) / 2f));
            }
        }
    }
}
