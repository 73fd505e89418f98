// Stand-in for Unity (UnityEngine): plain assets (text, audio clip, sprite) and the components that hold them.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
            bytes = Encoding.UTF8.GetBytes(text);
        }

        // Stand-in only: an asset made from a file's bytes (such as a workbook).
        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
            text = Encoding.UTF8.GetString(bytes);
        }

        public string text { get; }

        public byte[] bytes { get; }
    }

    public class AudioClip : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color { get; set; } = Color.white;

        public Sprite sprite { get; set; }
    }

    public class Animator : Behaviour
    {
    }

    // Plays nothing; keeps the last clip it was asked to play.
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;

        public void PlayDelayed(float delay) => Play();

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            this.clip = clip;
            Play();
        }
    }
}
