/*
 * Answers the input code's touch questions from mouse button 0 and the mouse position.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.managers.inputmgr
{
    /// <summary>
    /// The first touch, read from the mouse as Unity does when it simulates touches.
    /// </summary>
    public static class InputHelper
    {
        public static bool IsClickedUI()
        {
            // Returns false instead of throwing when no EventSystem is current.
            return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
        }

        public static bool IsBegan()
        {
            return Input.GetMouseButtonDown(0);
        }

        public static bool IsMoved()
        {
            // The press frame is excluded, so a frame is at most one of began and moved. Holding
            // still still counts as moved.
            return Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0);
        }

        public static bool IsEnded()
        {
            return Input.GetMouseButtonUp(0);
        }

        public static Vector2 GetTouchPos()
        {
            Vector3 pos = Input.mousePosition;
            return new Vector2(pos.x, pos.y);
        }
    }
}
