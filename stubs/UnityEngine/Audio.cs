// A plain stand-in for the Unity engine: sound. Nothing is decoded or heard; each sound started
// prints one line naming the clip and its object.
using System.IO;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal byte[] data;
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, minDistance = 1, maxDistance = 500;
        public bool loop;
        public void Play()
        {
            Host.Print("sound " + (clip == null ? "(none)" : clip.name) + " on " + gameObject.name + (loop ? " (loop)" : string.Empty));
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Host.Print("sound " + (oneShot == null ? "(none)" : oneShot.name) + " on " + gameObject.name);
        }
    }

    /// <summary>Reads a file:// address at once and names the clip after the file.</summary>
    public class WWW
    {
        public bool isDone { get { return true; } }
        public AudioClip audioClip { get; private set; }

        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            audioClip = new AudioClip { name = Path.GetFileName(path) };
            if (File.Exists(path)) audioClip.data = File.ReadAllBytes(path);
        }
    }
}
