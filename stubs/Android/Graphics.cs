// Stand-in of Android.Graphics: bitmaps decoded, scaled and encoded for real through SkiaSharp.
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;

namespace Android.Graphics
{
    public enum Format { Translucent = -3 }

    public class Bitmap : Java.Lang.Object
    {
        internal readonly SKBitmap bitmap;

        internal Bitmap(SKBitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public int Width => bitmap.Width;
        public int Height => bitmap.Height;

        public sealed class CompressFormat
        {
            public static readonly CompressFormat Png = new CompressFormat(SKEncodedImageFormat.Png);
            public static readonly CompressFormat Jpeg = new CompressFormat(SKEncodedImageFormat.Jpeg);
            internal readonly SKEncodedImageFormat format;

            CompressFormat(SKEncodedImageFormat format)
            {
                this.format = format;
            }
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
            new Bitmap(src.bitmap.Resize(new SKImageInfo(dstWidth, dstHeight), new SKSamplingOptions(filter ? SKFilterMode.Linear : SKFilterMode.Nearest)));

        public bool Compress(CompressFormat format, int quality, Stream stream) => bitmap.Encode(stream, format.format, quality);
    }

    public static class BitmapFactory
    {
        /// <summary>Returns null when the data is not a picture.</summary>
        public static Bitmap DecodeStream(Stream stream)
        {
            var data = new MemoryStream();
            stream.CopyTo(data);
            data.Position = 0;
            SKBitmap decoded = SKBitmap.Decode(data);
            return decoded == null ? null : new Bitmap(decoded);
        }

        public static async Task<Bitmap> DecodeStreamAsync(Stream stream)
        {
            var thread = Android.Platform.Phone.BeginRequest();
            try { return await Task.Run(() => DecodeStream(stream)).ConfigureAwait(false); }
            finally { Android.Platform.Phone.EndRequest(thread); }
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }
}
