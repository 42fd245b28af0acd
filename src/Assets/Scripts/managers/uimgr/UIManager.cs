/*
 * Opens panels by name and keeps at most one tracked instance per name. OpenUI reuses the tracked
 * instance or instantiates the cached prefab, then calls OnUIOpen every time. BaseUI.Close calls
 * back into OnUIClose, which stops tracking the name, so the next OpenUI builds a new instance.
 * Prefabs load through ResourceManager once per name.
 */
using System.Collections.Generic;
using Assets.Scripts.managers.resourcemgr;
using Assets.Scripts.utility.CommonInterface;
using Assets.Scripts.utility.Singleton;
using UnityEngine;

namespace Assets.Scripts.managers.uimgr
{
    /// <summary>
    /// Panels are the prefabs UIPrefabs/panel/&lt;name&gt;, put under the object named SafeArea (the one with MatchSaveArea), else under Canvas.
    /// </summary>
    public class UIManager : TSingleton<UIManager>, IManager, IDestroy
    {
        /// <summary>
        /// Destroy clears only the open panels, so loaded prefabs stay cached.
        /// </summary>
        private Dictionary<string, GameObject> prefabDict = new Dictionary<string, GameObject>();
        private Dictionary<string, BaseUI> openUIDict = new Dictionary<string, BaseUI>();

        private UIManager()
        {
        }

        public void Destroy()
        {
            openUIDict.Clear();
        }

        public GameObject OpenUI(string name, params object[] p)
        {
            BaseUI ui;
            // Unity's == treats a destroyed panel as null, so one destroyed with its scene is
            // rebuilt.
            if (!openUIDict.TryGetValue(name, out ui) || ui == null)
            {
                ui = CreateUI(name);
                if (ui == null)
                {
                    return null;
                }
                openUIDict[name] = ui;
            }
            // Reopening an open panel calls OnUIOpen again on the same instance, so OnUIOpen must
            // reset whatever it shows.
            ui.OnUIOpen(p);
            return ui.gameObject;
        }

        public void CloseUIPanel(string name, bool autoDestroy = true)
        {
            BaseUI ui;
            if (openUIDict.TryGetValue(name, out ui) && ui != null)
            {
                // Hiding with autoDestroy false still untracks the panel, so a later OpenUI makes
                // a new instance rather than showing the hidden one.
                ui.Close(autoDestroy);
            }
        }

        public GameObject GetOpenUI(string name)
        {
            BaseUI ui;
            if (openUIDict.TryGetValue(name, out ui) && ui != null)
            {
                return ui.gameObject;
            }
            return null;
        }

        internal void OnUIClose(BaseUI ui)
        {
            BaseUI found;
            // The instance is compared, so closing an older copy does not untrack a newer panel of
            // the same name.
            if (ui.uiName != null && openUIDict.TryGetValue(ui.uiName, out found) && found == ui)
            {
                openUIDict.Remove(ui.uiName);
            }
        }

        private BaseUI CreateUI(string name)
        {
            GameObject prefab;
            if (!prefabDict.TryGetValue(name, out prefab))
            {
                prefab = TSingleton<ResourceManager>.Instance.LoadResource("UIPrefabs/panel/" + name, typeof(GameObject)) as GameObject;
                if (prefab == null)
                {
                    Debug.LogError("No UI prefab: " + name);
                    return null;
                }
                prefabDict[name] = prefab;
            }
            // GameObject.Find sees only active objects, and the lookup is repeated for each new
            // panel.
            GameObject canvas = GameObject.Find("SafeArea") ?? GameObject.Find("Canvas");
            GameObject obj = canvas != null ? Object.Instantiate(prefab, canvas.transform) : Object.Instantiate(prefab);
            obj.name = name;
            BaseUI ui = obj.GetComponent<BaseUI>();
            if (ui == null)
            {
                Debug.LogError("No BaseUI on UI prefab: " + name);
                // The bad prefab stays cached, so each later try instantiates it, logs and
                // destroys it again.
                Object.Destroy(obj);
                return null;
            }
            ui.uiName = name;
            // OnUICreate runs once per instance, before its first OnUIOpen.
            ui.OnUICreate();
            return ui;
        }
    }
}
