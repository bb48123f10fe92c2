// Stand-in for the engine's looks and sound, plain: the camera's view, renderers, placeholder
// sprites and clips, particles, animator triggers and audio sources that only keep their state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// Returns whatever camera the object search finds, with no check of tag or enabled state;
        /// Unity returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();

        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 center = transform.position;
            return new Vector3(center.x + (position.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
                center.y + (position.y / Screen.height - 0.5f) * 2 * orthographicSize, center.z + position.z);
        }

        // Whether a point, with half a unit of sprite around it, is inside the view.
        internal bool Sees(Vector3 point)
        {
            Vector3 center = transform.position;
            return Mathf.Abs(point.x - center.x) <= orthographicSize * aspect + 0.5f && Mathf.Abs(point.y - center.y) <= orthographicSize + 0.5f;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isVisible => PlayerLoop.IsVisible(this);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    // Placeholder art: a sprite is only its name.
    public class Sprite : Object { }

    // Placeholder sound: a clip is its name and length.
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public void Play() { isPlaying = true; isPaused = false; }
        public void Stop() { isPlaying = isPaused = false; }
        public void Pause() { isPaused = isPlaying; isPlaying = false; }
        public void UnPause() { isPlaying = isPlaying || isPaused; isPaused = false; }
        public void PlayOneShot(AudioClip clip) { oneShots.Add(clip); }
        /// <summary>
        /// The volume scale is ignored and the clip is only added to oneShots; Unity plays the clip
        /// at that volume.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { oneShots.Add(clip); }
    }

    public class Animator : Behaviour
    {
        public readonly List<string> triggers = new List<string>();

        /// <summary>
        /// Only records the trigger name in triggers; Unity sets the trigger parameter on the
        /// animator's controller.
        /// </summary>
        public void SetTrigger(string name) { triggers.Add(name); }
    }

    public class Canvas : Behaviour { }

    public class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 1;
        public Color startColor = Color.white;
        public float startRotation;
        public bool loop;
        float playedAt = float.NegativeInfinity;

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public float duration { get => system.m_Duration; set => system.m_Duration = value; }
        }

        public MainModule main => new MainModule(this);
        public bool isPlaying => loop ? playedAt > float.NegativeInfinity : Time.time - playedAt < m_Duration;

        public void Play() { playedAt = Time.time; }
        public void Stop() { playedAt = float.NegativeInfinity; }
    }
}
