// Part of the plain stand-in of the Unity engine: art assets (textures and sprites), blank placeholders here.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        /// <summary>A blank placeholder texture of size 0 x 0.</summary>
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        /// <summary>A blank placeholder sprite (the host's stand-in for art).</summary>
        public Sprite() { }
    }
}
