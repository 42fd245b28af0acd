/*
 * Base for guide steps: a subclass sets itself up in Start and calls SetEnd when it finishes, and
 * IsEnd reports that flag.
 */
using UnityEngine;

namespace Assets.Scripts.Guide
{
    public class GuideNodeBase
    {
        protected bool isSetEnd;
        public GuideNodeBase()
        {
            isSetEnd = false;
        }

        protected void SetEnd()
        {
            isSetEnd = true;
        }

        public  bool IsEnd()
        {
            return isSetEnd;
        }

        /// <summary>
        /// Runs only the subclass cleanup and does not change the end flag.
        /// </summary>
        public void End()
        {
            BeforeEnd();
        }

        public void ReEnd()
        {
            isSetEnd = false;
        }

        public virtual void Start()
        {

        }

        public virtual void Update()
        {

        }

        protected virtual void BeforeEnd()
        {

        }
    }
}
