// Stand-in for UnityEngine.Texture / Texture2D / RenderTexture / WebCamTexture: sizes kept; no pixel is drawn or read.
namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
    public enum RenderTextureFormat { ARGB32 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public class Texture2D : Texture
    {
        /// <summary>A blank texture, as the stand-in builds a prefab's reference.</summary>
        Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }

        /// <summary>Nothing is on a screen here to read.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>The start of a PNG (signature and size); no image codec here, so no pixel data follows.</summary>
        public byte[] EncodeToPNG()
        {
            byte[] png = new byte[24];
            new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82 }.CopyTo(png, 0);
            png[16] = (byte)(width >> 24); png[17] = (byte)(width >> 16); png[18] = (byte)(width >> 8); png[19] = (byte)width;
            png[20] = (byte)(height >> 24); png[21] = (byte)(height >> 16); png[22] = (byte)(height >> 8); png[23] = (byte)height;
            return png;
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>A blank texture, as the stand-in builds a prefab's reference.</summary>
        RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public RenderTextureFormat format { get; set; }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return new RenderTexture(width, height, depthBuffer) { format = format };
        }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public struct WebCamDevice
    {
        public string name { get; set; }
        public bool isFrontFacing { get; set; }
    }

    /// <summary>There is no camera on this device: devices is empty.</summary>
    public sealed class WebCamTexture : Texture
    {
        public WebCamTexture(string deviceName) { }
        public static WebCamDevice[] devices { get { return new WebCamDevice[0]; } }
        public bool isPlaying { get; private set; }
        public int videoRotationAngle { get { return 0; } }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
