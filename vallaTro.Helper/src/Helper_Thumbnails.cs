/*
 * Loads an image file, redraws it onto a new bitmap that either fits inside the given box or is
 * stretched to it, and saves the result as a JPEG at the requested quality.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace vallaTro.Helper
{
    /// <summary>
    /// 生成缩略图(JPEG)
    /// </summary>
    public static class Helper_Thumbnails
    {
        /// <summary>
        /// mode为"1"时按比例缩放到width×height之内 否则缩放为width×height
        /// </summary>
        public static void CreationThumbnail(string bySrc, string byDst, int byWidth, int byHeight, string byMode, int byQuality)
        {
            using (Image vSrc = Image.FromFile(bySrc))
            {
                int vWidth = byWidth, vHeight = byHeight;
                if (byMode == "1")
                {
                    // Taking the smaller ratio keeps the aspect ratio. Example: an 800×600 source
                    // in a 200×200 box gives min(0.25, 0.333) = 0.25, so the result is 200×150.
                    double vScale = Math.Min((double)byWidth / vSrc.Width, (double)byHeight / vSrc.Height);
                    // Math.Max stops a very thin image from collapsing to a zero-sized bitmap.
                    // Example: 10000×10 into 100×100 gives a height of 0.1, which truncates to 0
                    // and is raised to 1.
                    vWidth = Math.Max(1, (int)(vSrc.Width * vScale));
                    vHeight = Math.Max(1, (int)(vSrc.Height * vScale));
                }
                using (Bitmap vBmp = new Bitmap(vWidth, vHeight))
                {
                    using (Graphics g = Graphics.FromImage(vBmp))
                    {
                        // The white fill shows through any transparent source pixels, since JPEG
                        // keeps no alpha channel.
                        g.Clear(Color.White);
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.DrawImage(vSrc, 0, 0, vWidth, vHeight);
                    }
                    ImageCodecInfo vCodec = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
                    using (EncoderParameters vParams = new EncoderParameters(1))
                    {
                        vParams.Param[0] = new EncoderParameter(Encoder.Quality, (long)byQuality);
                        vBmp.Save(byDst, vCodec, vParams);
                    }
                }
            }
        }
    }
}
