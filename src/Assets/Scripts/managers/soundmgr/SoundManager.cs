/*
 * Plays named one-shot clips from Resources/Sounds through one shared AudioSource that is created
 * on first use.
 */
using Assets.Scripts.utility.Singleton;
using UnityEngine;

namespace Assets.Scripts.managers.soundmgr
{
    public class SoundManager : TSingleton<SoundManager>
    {
        private AudioSource audioSource;

        private SoundManager()
        {
        }

        public void PlaySoundEffect(string name)
        {
            AudioClip clip = Resources.Load<AudioClip>("Sounds/" + name);
            // A missing clip logs and returns before any AudioSource is made.
            if (clip == null)
            {
                Debug.LogWarning("No sound: " + name);
                return;
            }
            if (audioSource == null)
            {
                GameObject obj = new GameObject("SoundManager");
                // Kept across scene loads, so the lazily made source outlives the scene it was
                // first used in.
                Object.DontDestroyOnLoad(obj);
                audioSource = obj.AddComponent<AudioSource>();
            }
            audioSource.PlayOneShot(clip);
        }
    }
}
