/*
 * Converts page coordinates to drawing coordinates by multiplying by a scale factor. Most helpers
 * scale their arguments and then call the matching Graphics method. Integer results are rounded
 * with Convert.ToInt32, which rounds halves to even. GetScale picks a power-of-two factor between
 * two sizes, and ScaleInt can nudge its rounding toward floor or ceiling.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Imaging;
using Zentevik.Pronto.Common;

namespace Zentevik.Pronto.Editor.ViewModel
{
    public static class Scaling
    {
		/// <summary>
		/// Turns on anti-aliased shapes and text, high-quality bilinear image scaling, source-over
		/// blending and high-quality pixel offsets for g; call it before drawing for these settings
		/// to apply.
		/// </summary>
		public static void SetGraphicsRenderingQuality(Graphics g)
		{
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.TextRenderingHint = TextRenderingHint.AntiAlias;
			g.InterpolationMode = InterpolationMode.HighQualityBilinear;
			g.CompositingMode = CompositingMode.SourceOver;
			g.PixelOffsetMode = PixelOffsetMode.HighQuality;
		}

        public static void DrawScaledLine(this Graphics g, float scale, Pen p, float x1, float y1, float x2, float y2)
        {
            g.DrawLine(p, x1 * scale, y1 * scale, x2 * scale, y2 * scale);
        }

        public static void DrawScaledRectangle(this Graphics g, float scale, Pen p, float x, float y, float w, float h)
        {
            g.DrawRectangle(p, x * scale, y * scale, w * scale, h * scale);
        }

        public static void DrawScaledRectangle(Graphics g, float scale, Pen p, Rectangle rect)
        {
            g.DrawRectangle(p, Scaling.ScaleRectangle(rect, scale));
        }

        public static void DrawScaledImage(Graphics g, float scale, Image i, float x, float y, float w, float h)
        {
            g.DrawImage(i, x * scale, y * scale, w * scale, h * scale);
        }

        public static void DrawScaledImage(Graphics g, float scale, Image i, Rectangle rect)
        {
            g.DrawImage(i, Scaling.ScaleRectangle(rect, scale));
        }

        public static void FillScaledRectangle(Graphics g, float scale, Brush b, Rectangle rect)
        {
            g.FillRectangle(b, Scaling.ScaleRectangle(rect, scale));
        }
        
        public static void DrawScaledString(Graphics g, float scale, String s, Font f, Brush b, PointF p, StringFormat format)
        {
            g.DrawString(s, f, b, p, format);
        }

        public static void DrawScaledString(Graphics g, float scale, String s, Font f, Brush b, float x, float y, StringFormat format)
        {
            g.DrawString(s, f, b, x * scale, y * scale, format);
        }

        /// <summary>
        /// Each field is rounded on its own, so the scaled right edge can differ from the scaled
        /// original right edge. For example, X=1, Width=1 at scale 1.5 gives X=2, Width=2, right
        /// edge 4 instead of 3.
        /// </summary>
        public static Rectangle ScaleRectangle(Rectangle rect, float scale)
        {
            return new Rectangle
            {
                X = Convert.ToInt32(rect.X * scale),
                Y = Convert.ToInt32(rect.Y * scale),
                Height = Convert.ToInt32(rect.Height * scale),
                Width = Convert.ToInt32(rect.Width * scale)
            };
        }

        public static void SetScaledClip(Graphics g, float scale, Rectangle rect)
        {
            g.SetClip(Scaling.ScaleRectangle(rect, scale));
        }

        public static PointF ScalePoint(PointF p, float scale)
        {
            return new PointF(p.X * scale, p.Y * scale);
        }

        public static Point ScalePoint(Point p, float scale)
        {
            return new Point(Convert.ToInt32(p.X * scale), Convert.ToInt32(p.Y * scale));
        }

        /// <summary>
        /// Returns a power of two that maps s1 toward s2. The smaller size is doubled while both
        /// its dimensions still fit in the larger, and each doubling halves the scale, or doubles
        /// it when s1 was the larger. So 100x50 against 400x200 gives 0.25, and the reverse gives
        /// 4. Equal sizes, or sizes where neither fits inside the other, give 1.
        /// </summary>
        public static float GetScale(Size s1, Size s2)
        {
            float scale = 1.0f;
            Boolean inverted;
            if (s1.Height != s2.Height || s1.Width != s2.Width)
            {
                Size small, big;
                if (s1.Height <= s2.Height && s1.Width <= s2.Width)
                {
                    small = s1;
                    big = s2;
                    inverted = false;
                }
                else
                {
                    small = s2;
                    big = s1;
                    inverted = true;
                }
                while (small.Width * 2 <= big.Width && small.Height * 2 <= big.Height)
                {
                    small.Height *= 2;
                    small.Width *= 2;
                    scale = inverted ? scale *= 2 : scale /= 2;
                }
            }
            return scale;
        }

        /// <summary>
        /// Rounds number*scale to the nearest integer, halves to even. If the conversion throws, as
        /// on overflow, a warning is logged and 0 is returned.
        /// </summary>
        public static Int32 ScaleInt(Int32 number, float scale)
        {
            Int32 scaledNumber = 0;
            try
            {
                scaledNumber = Convert.ToInt32(number * scale);
            }
            catch (Exception ex)
            {
                Log.Warning(ex.Message);
            }

            return scaledNumber;
        }

        /// <summary>
        /// Starts from the nearest-integer result and moves it one step when dividing back by scale
        /// overshoots (Floor) or undershoots (Ceiling) the input. Floor: 7 at 0.5 is 3.5, which
        /// rounds to 4; 4/0.5 = 8 &gt; 7, giving 3. Ceiling: 5 at 0.5 is 2.5, which rounds to 2;
        /// 2/0.5 = 4 &lt; 5, giving 3. A failed conversion leaves 0.
        /// </summary>
        public static Int32 ScaleInt(Int32 number, float scale, Rounding rounding)
        {
            Int32 scaledNumber = 0;
            try
            {
                scaledNumber = Convert.ToInt32(number * scale);

                switch (rounding)
                {
                    case Rounding.Floor:
                        if (scaledNumber / scale > number)
                        {
                            scaledNumber--;
                        }
                        break;

                    case Rounding.Ceiling:
                        if (scaledNumber / scale < number)
                        {
                            scaledNumber++;
                        }
                        break;

                    case Rounding.Round:
                        // do nothing, this operation is fine as is, the scaling is
                        // done with rounding to the nearest integer.
                        break;

                    default:
                        Log.Error("Default case reached");
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex.Message);
            }

            return scaledNumber;
        }

        /// <summary>
        /// Width and height are rounded independently, halves to even.
        /// </summary>
        public static Size ScaleSize(Size size, float scale)
        {
            return new Size
            {
                Width = Convert.ToInt32(size.Width * scale),
                Height = Convert.ToInt32(size.Height * scale)
            };
        }
    }
}
