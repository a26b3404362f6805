// Stand-in for Unity's audio (AudioClip, AudioSource): nothing is heard; a source keeps the clips
// it was asked to play, in order, so a run or test can read what the game played. Written from
// the project's calls only.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private AudioClip()
        {
        }

        /// <summary>
        /// A silent clip; only its name is kept.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// The stand-in's own record of PlayOneShot calls, oldest first.
        /// </summary>
        public List<AudioClip> PlayedClips { get; } = new List<AudioClip>();

        public void PlayOneShot(AudioClip clip)
        {
            PlayedClips.Add(clip);
        }
    }
}
