// Stand-in for the Unity engine's drawing, 2D physics and audio components, kept as data: Sprite
// (a blank placeholder with a size), SpriteRenderer, Animator, Camera, Collider2D / BoxCollider2D,
// Physics2D, AudioClip and AudioSource (which print what they play).
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Centred on the transform, ignoring rotation and the sprite's pivot. Unity's renderer bounds
    /// instead box the rotated sprite in world space.
    /// </summary>
    public sealed class Sprite : Object
    {
        internal readonly Vector2 size;

        /// <summary>A blank placeholder of the given size in world units.</summary>
        public Sprite(string name, float width, float height)
        {
            this.name = name;
            size = new Vector2(width, height);
        }
    }

    public class Renderer : Behaviour
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;

        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector2 size = sprite == null ? Vector2.zero : sprite.size;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
            }
        }
    }

    public sealed class Animator : Behaviour
    {
        public float speed = 1f;
        public string state;

        public void Play(string stateName) { state = stateName; }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int pixelWidth = 1080;
        public int pixelHeight = 1920;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return EngineHost.FindAll<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographicSize;
            float halfWidth = halfHeight * pixelWidth / pixelHeight;
            Vector3 center = transform.position;
            return new Vector3(center.x + (position.x - 0.5f) * 2f * halfWidth, center.y + (position.y - 0.5f) * 2f * halfHeight, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 center = transform.position + new Vector3(offset.x * scale.x, offset.y * scale.y, 0f);
                return new Bounds(center, new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
            }
        }
    }

    public static class Physics2D
    {
        /// <summary>A collider within the circle, or null.</summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius)
        {
            // Each collider is tested only by its axis-aligned bounds, with no layer mask, and the
            // first match in host order is returned. Unity tests the collider's real shape.
            return EngineHost.EnabledColliders().FirstOrDefault(c =>
            {
                Bounds b = c.bounds;
                float dx = point.x - Mathf.Clamp(point.x, b.min.x, b.max.x);
                float dy = point.y - Mathf.Clamp(point.y, b.min.y, b.max.y);
                return dx * dx + dy * dy <= radius * radius;
            });
        }

        /// <summary>Every collider meeting the box; the angle is left out, as the game passes 0.</summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle)
        {
            Bounds box = new Bounds(point, size);
            return EngineHost.EnabledColliders().Where(c => c.bounds.Intersects(box)).ToArray();
        }
    }

    public sealed class AudioClip : Object
    {
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;

        /// <summary>
        /// Nothing plays here: PlayOneShot, Play and Stop only print the clip name, unlike Unity,
        /// which outputs sound.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot) { Debug.Log("Sound: " + oneShot.name); }
        public void Play() { Debug.Log("Sound loop: " + clip.name); }
        public void Stop() { Debug.Log("Sound loop stopped" + (clip == null ? "" : ": " + clip.name)); }
    }
}
