// Stand-in for Unity's AudioSource: there is no sound device, so PlayOneShot prints `sound NAME`.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            Console.WriteLine("sound " + clip.name);
        }
    }
}
