// Stand-in for Unity's UnityEngine.Texture, Texture2D, RenderTexture and Sprite: sizes and references only,
// no pixels are kept or drawn.
namespace UnityEngine
{
    public class Texture : Object
    {
        private int textureWidth, textureHeight;

        protected Texture() { }

        public virtual int width { get { return textureWidth; } set { textureWidth = value; } }
        public virtual int height { get { return textureHeight; } set { textureHeight = value; } }
    }

    public class Texture2D : Texture
    {
        // A blank asset (the host's placeholder art) is Unity's 8x8 placeholder size.
        private Texture2D() : this(8, 8) { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
        private bool created;

        private RenderTexture() : this(256, 256, 24) { }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int depth { get; set; }

        public static RenderTexture active { get; set; }

        public bool Create() { created = true; return true; }
        public bool IsCreated() => created;
        public void Release() { created = false; }
    }

    public class Sprite : Object
    {
        private Texture2D spriteTexture;
        private Rect spriteRect;
        private Vector2 spritePivot;
        private float spritePixelsPerUnit = 100f;

        private Sprite() { }

        // pivot is normalized (0..1) as passed to Create; the property gives it in pixels, as Unity does.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                spriteTexture = texture,
                spriteRect = rect,
                spritePivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                spritePixelsPerUnit = pixelsPerUnit,
                name = texture != null ? texture.name : string.Empty,
            };
        }

        public Texture2D texture => spriteTexture;
        public Rect rect => spriteRect;
        public Rect textureRect => spriteRect;
        public Vector2 pivot => spritePivot;
        public float pixelsPerUnit => spritePixelsPerUnit;
    }
}
