/*
 * Turns touch drags outside the UI into keyboard-style movement: once a drag travels far enough
 * from where it began, it sends a single OnSomeKeyDown event carrying W, A, S or D, and the rest
 * of that touch sends nothing more. isTouching, hasSentSwipeEvent and beganPos carry the gesture
 * between Update calls, and the start of a new touch resets them.
 */
using Assets.Scripts.utility.Singleton;
using Assets.Scripts.utility.CommonInterface;
using UnityEngine;
using Core.Events;
using EventType = Core.Events.EventType;

namespace Assets.Scripts.managers.inputmgr
{
    public class InputManager : TSingleton<InputManager>, IManager, IInit, IUpdate, IDestroy
    {
        private bool isTouching;
        private bool hasSentSwipeEvent;
        private Vector2 beganPos;
        private InputManager()
        {
             isTouching = false;
             hasSentSwipeEvent = false;
        }
        public void Init()
        {

        }
        public void Destroy()
        {

        }

        public void Update()
        {
            // While the pointer is over UI the whole frame is skipped, so the gesture state is
            // neither started nor cleared.
            if(InputHelper.IsClickedUI())
            {
                return;
            }
            if (InputHelper.IsBegan())
            {
                isTouching = true;
                hasSentSwipeEvent = false;
                beganPos = InputHelper.GetTouchPos();
            }
            else if (InputHelper.IsMoved())
            {
                if (isTouching && !hasSentSwipeEvent)
                {
                    Vector2 delta = InputHelper.GetTouchPos() - beganPos;
                    // Comparing the squared length avoids a square root; a value above 100 means
                    // the drag is longer than 10 units. For example, a delta of (8, -12) gives 64
                    // + 144 = 208, and because |y| > |x| with y negative, S is sent.
                    if (delta.SqrMagnitude() > 100)
                    {
                        KeyCode moveKey;
                        // When both axes are equal, the vertical branch is taken.
                        if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                        {
                            if (delta.x > 0)
                            {
                                moveKey = KeyCode.D;
                            }
                            else
                            {
                                moveKey = KeyCode.A;
                            }
                        }
                        else
                        {
                            if (delta.y > 0)
                            {
                                moveKey = KeyCode.W;
                            }
                            else
                            {
                                moveKey = KeyCode.S;
                            }
                        }
                        EventManager.Instance.SendEvent(EventType.OnSomeKeyDown, moveKey);
                        // This flag blocks further events until the touch ends or a new one
                        // begins.
                        hasSentSwipeEvent = true;
                    }
                }
            }
            else if (InputHelper.IsEnded())
            {
                isTouching = false;
                hasSentSwipeEvent = false;
            }
        }
    }       
}
