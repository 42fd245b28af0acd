/*
 * Helpers for other scripts: a name search through a GameObject's hierarchy, hint boxes opened
 * through the UIManager singleton with their labels and callbacks, and the length of a named clip
 * on an Animator.
 */
using System;
using Assets.Scripts.managers.uimgr;
using Assets.Scripts.panel.Common;
using Assets.Scripts.utility.Singleton;
using UnityEngine;

namespace Assets.Scripts.utility.CommonMethod
{
    public static class CommonMethod
    {
        /// <summary>
        /// Depth first among all descendants of root, inactive ones included; root itself is not
        /// checked.
        /// </summary>
        public static GameObject FindGameObjByName(GameObject root, string name)
        {
            if (root == null)
            {
                return null;
            }
            Transform rootTransform = root.transform;
            for (int i = 0; i < rootTransform.childCount; i++)
            {
                GameObject child = rootTransform.GetChild(i).gameObject;
                // Each child is tested before its own subtree, so the match reached first in child
                // order wins, not the shallowest one: a grandchild under child 0 is found before
                // child 1 of the same name.
                if (child.name == name)
                {
                    return child;
                }
                GameObject found = FindGameObjByName(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static void ShowHintBox(string msg, string okLabel, string cancelLabel, Action okAction, Action cancelAction)
        {
            // The arguments after the UI name reach OpenUI as given, so msg fills the slot that
            // ShowHintBox2 uses for its title.
            TSingleton<UIManager>.Instance.OpenUI("HintBox", msg, okLabel, cancelLabel, okAction, cancelAction);
        }

        public static void ShowHintBox2(string title, string content, string okLabel, string cancelLabel, Action okAction, Action cancelAction)
        {
            // content is not passed to OpenUI; it is set on the opened box's HintBox2 component
            // afterwards, and dropped when OpenUI returns null.
            GameObject obj = TSingleton<UIManager>.Instance.OpenUI("HintBox2", title, okLabel, cancelLabel, okAction, cancelAction);
            if (obj != null)
            {
                obj.GetComponent<HintBox2>().SetContentText(content);
            }
        }

        /// <summary>
        /// Length in seconds of the Animator's clip of that name, 0 when there is none.
        /// </summary>
        public static float GetAnimLength(this GameObject obj, string clipName)
        {
            Animator animator = obj != null ? obj.GetComponent<Animator>() : null;
            if (animator == null || animator.runtimeAnimatorController == null)
            {
                return 0;
            }
            // The first clip with a matching name wins, and null entries in the clip list are
            // skipped.
            foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
            {
                if (clip != null && clip.name == clipName)
                {
                    return clip.length;
                }
            }
            return 0;
        }
    }
}
