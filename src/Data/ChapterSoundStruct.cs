/*
 * Holds two audio clips, each with a delay. [Range] limits only the Inspector sliders, to 0–3 and
 * 0–6.
 */
using Data;

using UnityEngine;

namespace Data
{
    [System.Serializable]
    public struct ChapterSoundStruct
    {
        public AudioClip clip;
        [Range(0f, 3f)]
        public float delay;
        public AudioClip clip2;
        [Range(0f, 6f)]
        public float delay2;
    }
}
