// Stand-in for Unity's Animator: there are no animation clips; Play only remembers the state.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public string state { get; private set; }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return null; }
        }

        public void Play(string stateName)
        {
            state = stateName;
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; } = new AnimationClip[0];
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }
}
