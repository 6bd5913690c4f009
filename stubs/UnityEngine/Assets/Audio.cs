// Stand-in for UnityEngine.AudioClip and AudioSource: no sound; a clip knows its length from its Ogg Vorbis data, a source its play state.
using System;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, OGGVORBIS = 14 }

    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }
        public AudioDataLoadState loadState { get; private set; }

        internal AudioClip() { }

        // Reads an Ogg Vorbis file's identification header (channels, rate) and its last page's granule position (samples).
        internal static AudioClip FromOgg(byte[] data)
        {
            var clip = new AudioClip { loadState = AudioDataLoadState.Failed };
            int id = IndexOf(data, new byte[] { 1, (byte)'v', (byte)'o', (byte)'r', (byte)'b', (byte)'i', (byte)'s' }, 0);
            if (id < 0 || id + 16 > data.Length || IndexOf(data, new byte[] { (byte)'O', (byte)'g', (byte)'g', (byte)'S' }, 0) != 0)
                return clip;
            clip.channels = data[id + 11];
            clip.frequency = BitConverter.ToInt32(data, id + 12);
            for (int p = data.Length - 14; p >= 0; p--)
            {
                if (data[p] == 'O' && data[p + 1] == 'g' && data[p + 2] == 'g' && data[p + 3] == 'S')
                {
                    long granule = BitConverter.ToInt64(data, p + 6);
                    if (granule < 0) continue;
                    clip.samples = (int)granule;
                    break;
                }
            }
            if (clip.frequency <= 0) return clip;
            clip.length = clip.samples / (float)clip.frequency;
            clip.loadState = AudioDataLoadState.Loaded;
            return clip;
        }

        static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (int i = start; i <= data.Length - pattern.Length; i++)
            {
                int k = 0;
                while (k < pattern.Length && data[i + k] == pattern[k]) k++;
                if (k == pattern.Length) return i;
            }
            return -1;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// No sound plays, and isPlaying stays true until Stop is called, whereas Unity sets it
        /// back to false when a clip that does not loop reaches its end.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }
}
