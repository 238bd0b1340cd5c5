// Stand-in for Unity's rendering, physics, audio and UI components (UnityEngine, UnityEngine.UI, TMPro):
// they hold their state and nothing is drawn or heard. Collider2D is a box of `size` around its object.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color;
        public Sprite sprite;
    }

    public class Collider2D : Component
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying;
        public void Play() => isPlaying = true;
    }

    public class ParticleSystem : Component
    {
        public Color startColor;
        public List<Sprite> sprites = new List<Sprite>();
        public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule { sprites = sprites };

        public struct TextureSheetAnimationModule
        {
            internal List<Sprite> sprites;
            public void AddSprite(Sprite sprite) => sprites.Add(sprite);
        }
    }

    public class Camera : Component
    {
        public Color backgroundColor;
        public float nearClipPlane = 0.3f, orthographicSize = 5;

        // over a portrait screen of 1080 x 1920 pixels
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            // Camera rotation is ignored here, unlike Unity's ScreenToWorldPoint, which applies
            // it.
            return new Vector3(c.x + (p.x / 1080 - 0.5f) * orthographicSize * 1080 / 960, c.y + (p.y / 1920 - 0.5f) * orthographicSize * 2, c.z + p.z);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
