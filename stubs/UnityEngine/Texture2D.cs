// Stand-in for UnityEngine.Texture and Texture2D of the Unity engine (the host, not rebuilt here):
// a size and a pixel array in memory, row by row from row 0. Apply has no graphics card to send to.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3
    }

    public class Texture
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();

        public void SetPixels(Color[] colors) => colors.CopyTo(pixels, 0);

        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }
    }
}
