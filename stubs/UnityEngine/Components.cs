/*
 * Stand-in for the Unity engine's built-in components and assets: Camera, renderers, TextMesh, Light,
 * CanvasGroup, Sprite, Texture2D, Material, Shader, audio, Animation, Animator, ParticleSystem and
 * 2D physics (colliders, Rigidbody2D, Physics2D queries). Nothing is drawn, heard or simulated: each
 * keeps its state, and a clip or animation plays for its length.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;
        public float depth;
        private float _aspect = -1;

        public float aspect
        {
            get => _aspect > 0 ? _aspect : (float)Screen.width / Screen.height;
            set => _aspect = value;
        }

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        internal static IEnumerable<Camera> AllByDepth => Object.FindObjectsOfType<Camera>().Where(c => c.enabled).OrderByDescending(c => c.depth);

        /// <summary>
        /// This stub always maps as an unrotated orthographic camera whose screen height spans
        /// twice orthographicSize, even when orthographic is false. Unity projects through the
        /// perspective frustum in that case and honours the camera's rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var halfHeight = Screen.height / 2f;
            var p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) / halfHeight * orthographicSize,
                p.y + (position.y - halfHeight) / halfHeight * orthographicSize, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var halfHeight = Screen.height / 2f;
            var p = transform.position;
            return new Vector3(Screen.width / 2f + (position.x - p.x) / orthographicSize * halfHeight,
                halfHeight + (position.y - p.y) / orthographicSize * halfHeight, position.z - p.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public int sortingLayerID;
        public string sortingLayerName = "Default";
        public Material material;
        /// <summary>
        /// In this stub the box is centred on the transform's position and sized by its lossy scale
        /// (by the sprite's size for SpriteRenderer). Unity gives the world bounds of the rendered
        /// geometry.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, lossySize);
        internal virtual Vector3 lossySize => transform.lossyScale;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        internal override Vector3 lossySize => sprite == null ? Vector3.zero : Vector3.Scale(transform.lossyScale, sprite.bounds.size);
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];
        public Color startColor = Color.white;
        public Color endColor = Color.white;

        public int positionCount
        {
            get => _positions.Length;
            set => Array.Resize(ref _positions, value);
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public Vector3 GetPosition(int index) => _positions[index];

        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length));
        }

        public int GetPositions(Vector3[] positions)
        {
            var count = Math.Min(positions.Length, _positions.Length);
            Array.Copy(_positions, positions, count);
            return count;
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
        public Color color = Color.white;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class Texture : Object
    {
        public int width;
        public int height;
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public enum TextureFormat
    {
        RGB24 = 3
    }

    public enum FilterMode
    {
        Bilinear = 1,
        Trilinear
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        /// <summary>Takes the size of a PNG image; false for data that is not one.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is accepted here, and only its size is read, with no pixels kept.
            // Unity's LoadImage also takes JPG data and decodes the image.
            var signature = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(signature))
            {
                return false;
            }
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;
        /// <summary>
        /// Centred on the origin whatever the pivot in this stub, while in Unity the bounds shift
        /// with the pivot. Here pivot also reads back exactly as passed to Create, whereas Unity
        /// reports it in pixels.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader, so an unknown name never gives null as it does in Unity.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;

        public Material(Shader shader)
        {
            this.shader = shader;
        }
    }

    public class AudioClip : Object
    {
        public float length;

        /// <summary>Host: a silent clip of the given length.</summary>
        public static AudioClip Create(string name, float length) => new AudioClip { name = name, length = length };
    }

    /// <summary>
    /// Plays a clip for its length (scaled time) after an optional delay; one-shots are recorded.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool mute;
        public bool loop;
        [NonSerialized] private float _startTime = float.NaN;

        /// <summary>Host: the clips played, in order (Play and PlayOneShot).</summary>
        [NonSerialized] public readonly List<AudioClip> Played = new List<AudioClip>();

        /// <summary>
        /// Timed by Time.time, so timeScale speeds up, slows or freezes playback here. Unity's
        /// audio keeps playing regardless of timeScale.
        /// </summary>
        public bool isPlaying =>
            clip != null && !float.IsNaN(_startTime) && Time.time >= _startTime && (loop || Time.time < _startTime + clip.length);

        public float time => isPlaying ? Time.time - _startTime : 0;

        public void Play() => PlayDelayed(0);

        public void PlayDelayed(float delay)
        {
            _startTime = Time.time + delay;
            if (clip != null)
            {
                Played.Add(clip);
            }
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot != null)
            {
                Played.Add(oneShot);
            }
        }

        public void Stop() => _startTime = float.NaN;
    }

    public class AnimationClip : Object
    {
        public float length = 1;
    }

    public class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public float length => clip?.length ?? 0;
    }

    /// <summary>
    /// Holds named clips; Play starts the default clip (or one by name) for its length.
    /// </summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public List<AnimationClip> clips = new List<AnimationClip>();
        [NonSerialized] private AnimationClip _playing;
        [NonSerialized] private float _startTime;

        public AnimationState this[string name]
        {
            get
            {
                var found = clips.Concat(new[] { clip }).FirstOrDefault(c => c != null && c.name == name);
                return found == null ? null : new AnimationState { clip = found, name = name };
            }
        }

        public bool isPlaying => _playing != null && Time.time < _startTime + _playing.length;

        public bool IsPlaying(string name) => isPlaying && _playing.name == name;

        public bool Play() => Play(clip?.name);

        public bool Play(string animation)
        {
            var found = this[animation ?? ""];
            if (found == null)
            {
                return false;
            }
            _playing = found.clip;
            _startTime = Time.time;
            return true;
        }

        public void Stop() => _playing = null;

        public void Rewind()
        {
            _startTime = Time.time;
        }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();

        /// <summary>
        /// Any name is stored here. Unity warns about a parameter its controller lacks and keeps
        /// nothing.
        /// </summary>
        public void SetBool(string name, bool value) => _bools[name] = value;
        public bool GetBool(string name) => _bools.TryGetValue(name, out var value) && value;
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] private bool _playing;
        private readonly EmissionModule _emission = new EmissionModule();
        private readonly ShapeModule _shape = new ShapeModule();

        public bool isPlaying => _playing;
        public EmissionModule emission => _emission;
        public ShapeModule shape => _shape;

        public void Play(bool withChildren = true)
        {
            foreach (var ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                ps._playing = true;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (var ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                ps._playing = false;
            }
        }

        public class EmissionModule
        {
            public bool enabled = true;
        }

        public class ShapeModule
        {
            public Vector3 scale = Vector3.one;
        }
    }

    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezePosition = 3,
        FreezeAll = 7
    }

    /// <summary>Keeps its values; MovePosition moves the object; there is no simulation.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public bool isKinematic;
        public RigidbodyConstraints2D constraints;

        /// <summary>Host: the forces added, in order.</summary>
        [NonSerialized] public readonly List<Vector2> Forces = new List<Vector2>();

        public void MovePosition(Vector2 position)
        {
            // The transform moves at once in this stub, whereas Unity applies MovePosition during
            // the next physics step.
            transform.position = new Vector3(position.x, position.y, transform.position.z);
        }

        public void AddForce(Vector2 force) => Forces.Add(force);
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>The collider's world box.</summary>
        public Bounds bounds
        {
            get
            {
                var local = LocalBox();
                var corners = new[]
                {
                    new Vector3(local.xMin, local.yMin), new Vector3(local.xMax, local.yMin),
                    new Vector3(local.xMin, local.yMax), new Vector3(local.xMax, local.yMax)
                }.Select(c => transform.TransformPoint(c)).ToList();
                var min = new Vector3(corners.Min(c => c.x), corners.Min(c => c.y), transform.position.z);
                var max = new Vector3(corners.Max(c => c.x), corners.Max(c => c.y), transform.position.z);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal abstract Rect LocalBox();

        internal abstract bool ContainsLocal(Vector2 local);

        public bool OverlapPoint(Vector2 point) => ContainsLocal((Vector2)transform.InverseTransformPoint(point) - offset);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Rect LocalBox() => new Rect(offset.x - size.x / 2, offset.y - size.y / 2, size.x, size.y);

        internal override bool ContainsLocal(Vector2 local) => Math.Abs(local.x) <= size.x / 2 && Math.Abs(local.y) <= size.y / 2;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Rect LocalBox() => new Rect(offset.x - radius, offset.y - radius, radius * 2, radius * 2);

        internal override bool ContainsLocal(Vector2 local) => local.sqrMagnitude <= radius * radius;
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        internal override Rect LocalBox()
        {
            if (points.Length == 0)
            {
                return new Rect(offset.x, offset.y, 0, 0);
            }
            var minX = points.Min(p => p.x);
            var minY = points.Min(p => p.y);
            return new Rect(offset.x + minX, offset.y + minY, points.Max(p => p.x) - minX, points.Max(p => p.y) - minY);
        }

        internal override bool ContainsLocal(Vector2 local)
        {
            var inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                if ((points[i].y > local.y) != (points[j].y > local.y) &&
                    local.x < (points[j].x - points[i].x) * (local.y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject => collider?.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Transform transform => collider?.transform;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        internal static IEnumerable<Collider2D> ActiveColliders() => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled);

        /// <summary>The nearest collider (smallest z) under a world point, outside the Ignore Raycast layer.</summary>
        internal static Collider2D TopColliderAt(Vector2 point) =>
            ActiveColliders().Where(c => c.gameObject.layer != 2 && c.OverlapPoint(point))
                .OrderBy(c => c.transform.position.z).FirstOrDefault();

        /// <summary>The first collider met along the ray, by distance; a ray of zero length tests its origin.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            var dir = direction.normalized;
            // The ray is sampled at points rather than traced. A finite ray steps about every 0.05
            // units, and an infinite one takes 1000 steps of 0.1, so it reaches only 100 units. A
            // collider narrower than a step can be missed, and point is the sample that hit rather
            // than the exact edge Unity reports.
            var steps = float.IsInfinity(distance) ? 1000 : Math.Max(1, (int)(distance / 0.05f));
            var step = float.IsInfinity(distance) ? 0.1f : distance / steps;
            for (var i = 0; i <= steps; i++)
            {
                var point = origin + dir * (step * i);
                var hit = ActiveColliders().FirstOrDefault(c => c.gameObject.layer != 2 && c.OverlapPoint(point));
                if (hit != null)
                {
                    return new RaycastHit2D { collider = hit, point = point };
                }
                if (dir == Vector2.zero)
                {
                    break;
                }
            }
            return default;
        }
    }
}
