/*
 * Geometry helpers that keep a rectangle inside a bounding rectangle. KeepIn slides a rectangle
 * back inside the bound without changing its size. ResizeKeepingAspectRatio moves one corner by a
 * vector while the opposite corner stays put, in four steps. CutWithMinMax clamps the raw new
 * size. DeterminResizeRectKeepingAspectRatio clips that size to the bound and restores the
 * original height-to-width ratio. TrimInAllowedSizeKeepingAspectRation then shrinks it to the room
 * between the fixed corner and the bound's far edges. VectorToAnchorPoint picks a corner from a
 * vector's signs.
 */
using System;
using System.Windows;

namespace Fenberia.Controls.Helpers
{
    public class BoundKeeper
    {
        /// <summary>
        /// A testRect that already fits is returned as is; otherwise it is moved by the offset on
        /// each axis that brings it inside. Example: bound (0,0,100,100) and a 20x20 testRect at
        /// (90,-10) get yOffset 10 from the top check and xOffset -10 from the right check, ending
        /// at (80,0).
        /// </summary>
        public static Rect KeepIn(Rect bound, Rect testRect)
        {
            if (bound.Contains(testRect))
            {
                return testRect;
            }
            //保证传入的Rect小于边界
            if (bound.Width < testRect.Width || bound.Height < testRect.Height)
            {
                throw new ArgumentOutOfRangeException("testRect should not be bigger than bound.");
            }
            // At most one of the two checks per axis can fire, because both firing would need
            // testRect larger than bound, which is rejected above.
            double xOffset = 0;
            double yOffset = 0;

            double offsetYTop = bound.Top - testRect.Top;
            if (offsetYTop > 0)
            {
                yOffset = offsetYTop;
            }
            double offsetYBottom = bound.Bottom - testRect.Bottom;
            if (offsetYBottom < 0)
            {
                yOffset = offsetYBottom;
            }
            double offsetXLeft = bound.Left - testRect.Left;
            if (offsetXLeft > 0)
            {
                xOffset = offsetXLeft;
            }
            double offsetXRight = bound.Right - testRect.Right;
            if (offsetXRight < 0)
            {
                xOffset = offsetXRight;
            }
            return new Rect(testRect.Left + xOffset, testRect.Top + yOffset, testRect.Width, testRect.Height);
        }

        /// <summary>
        /// 根据原始大小，限制范围，resize，依此计算新的开始点% unit 矩形。点为新矩形左上角。
        /// </summary>
        public static Rect ResizeKeepingAspectRatio(Rect original, Rect bound, Size minPhysicalSize,
            Size maxPhysicalSize
            , AnchorPoint anchorPoint, Vector resizeTo)
        {
            // Zero sides are refused because the ratio divides by Width and later steps divide by
            // the ratio itself.
            if (original.Width == 0 || original.Height == 0)
            {
                throw new ArgumentOutOfRangeException("original.Width and Height cannot be zero");
            }
            
            double aspectRatio = original.Height/original.Width;
            //start vector
            Point startPoint = new Point(original.Left, original.Top);
            //find result resize rect
            var resultVector = new Size(original.Width, original.Height);
            // The named corner moves by resizeTo and the opposite corner stays fixed. For left and
            // top corners the sign is flipped, so moving outward (negative X or Y) enlarges the
            // rectangle, and startPoint is shifted afterwards. An unmatched AnchorPoint returns
            // original unchanged.
            switch (anchorPoint)
            {
                case AnchorPoint.LeftTop:
                {
                    var fixedSize = CutWithMinMax(original.Width - resizeTo.X, original.Height - resizeTo.Y,
                        minPhysicalSize, maxPhysicalSize);
                    resultVector =
                        DeterminResizeRectKeepingAspectRatio(
                            new Rect(new Point(original.Right - fixedSize.Width, original.Bottom - fixedSize.Height),
                                fixedSize)
                            , bound, aspectRatio);
                    //resize一帧后兼限制，保证OK
                    double allowedWidth = Math.Round(original.Right - bound.Left);
                    double allowedHeight = Math.Round(original.Bottom - bound.Top);
                    resultVector = TrimInAllowedSizeKeepingAspectRation(resultVector, allowedWidth, allowedHeight,
                        aspectRatio);
                    //修正point
                    startPoint.X = startPoint.X - (resultVector.Width - original.Width);
                    // This keeps Right and Bottom fixed: a Top of 100 with height 100 that grows
                    // to 125 becomes 75 and still ends at 200.
                    startPoint.Y = startPoint.Y - (resultVector.Height - original.Height);
                    break;
                }
                case AnchorPoint.RightTop:
                {
                    var fixedSize = CutWithMinMax(original.Width + resizeTo.X, original.Height - resizeTo.Y, minPhysicalSize,
                        maxPhysicalSize);
                    resultVector =
                        DeterminResizeRectKeepingAspectRatio(
                            new Rect(new Point(original.Left, original.Bottom - fixedSize.Height), fixedSize)
                            , bound,
                            aspectRatio);

                    //resize一帧后兼限制，保证OK
                    double allowedWidth = Math.Round(bound.Right - original.Left);
                    double allowedHeight = Math.Round(original.Bottom - bound.Top);
                    // Only Y is corrected below, since the left edge is the fixed one here.
                    resultVector = TrimInAllowedSizeKeepingAspectRation(resultVector, allowedWidth, allowedHeight,
                        aspectRatio);
                    //修正point
                    startPoint.Y = startPoint.Y - (resultVector.Height - original.Height);
                    break;
                }
                case AnchorPoint.LeftBottom:
                {
                    var fixedSize = CutWithMinMax(original.Width - resizeTo.X, original.Height + resizeTo.Y,
                        minPhysicalSize,
                        maxPhysicalSize);
                    resultVector =
                        DeterminResizeRectKeepingAspectRatio(
                            new Rect(new Point(original.Right - fixedSize.Width, original.Top), fixedSize)
                            , bound,
                            aspectRatio);

                    //resize一帧后兼限制，保证OK
                    double allowedWidth = Math.Round(original.Right - bound.Left);
                    double allowedHeight = Math.Round(bound.Bottom - original.Top);
                    // Only X is corrected below, since the top edge is the fixed one here.
                    resultVector = TrimInAllowedSizeKeepingAspectRation(resultVector, allowedWidth, allowedHeight,
                        aspectRatio);
                    //修正point
                    startPoint.X = startPoint.X - (resultVector.Width - original.Width);
                    break;
                }
                case AnchorPoint.RightBottom:
                {
                    // Example: original (0,0,200,100) with resizeTo (50,10) gives 250x110. Its
                    // ratio 0.44 is under 0.5, so width wins, height becomes 125, and the result
                    // is (0,0,250,125).
                    var fixedSize = CutWithMinMax(original.Width + resizeTo.X, original.Height + resizeTo.Y,
                        minPhysicalSize, maxPhysicalSize);
                    //resize一帧后限制，保证OK
                    resultVector = DeterminResizeRectKeepingAspectRatio(new Rect(original.Location, fixedSize), bound,
                        aspectRatio);
                    double allowedWidth = bound.Right - original.Left;
                    double allowedHeight = bound.Bottom - original.Top;
                    resultVector = TrimInAllowedSizeKeepingAspectRation(resultVector, allowedWidth,
                        allowedHeight, aspectRatio);
                    break;
                }
            }
            return new Rect(startPoint, resultVector);
        }

        /// <summary>
        /// Width is checked first; only if it fits is height checked, and the other side is
        /// rederived from ar. Example: 300x150 with allowed width 250 and ar 0.5 becomes 250x125.
        /// </summary>
        private static Size TrimInAllowedSizeKeepingAspectRation(Size size, double allowedWidth, double allowedHeight,
            double ar)
        {
            if (size.Width > allowedWidth)
            {
                size.Width = allowedWidth;
                size.Height = allowedWidth*ar;
            }
            else if (size.Height > allowedHeight)
            {
                size.Height = allowedHeight;
                size.Width = allowedHeight/ar;
            }
            return size;
        }

        /// <summary>
        /// 在最多一条边能超的范围内计算size
        /// </summary>
        private static Size DeterminResizeRectKeepingAspectRatio(Rect resizeRect, Rect bound, double ar)
        {
            //仅切最一端范围
            resizeRect.Intersect(bound);
            Size fixedSize = new Size();
            // A clipped rectangle that is relatively taller than ar keeps its height and widens to
            // height/ar; otherwise it keeps its width and gets height width*ar. Either way one
            // side can grow past the clipped size, which is why callers trim afterwards.
            if ((resizeRect.Height/resizeRect.Width) >= ar)
            {
                fixedSize.Height = resizeRect.Height;
                fixedSize.Width = fixedSize.Height/ar;
            }
            else
            {
                //可能第一条边界长度比远端给切了
                fixedSize.Width = resizeRect.Width;
                fixedSize.Height = fixedSize.Width*ar;
            }
            fixedSize.Width = Math.Round(fixedSize.Width);
            fixedSize.Height = Math.Round(fixedSize.Height);

            return fixedSize;
        }

        /// <summary>
        /// Math.Min runs last, so a min above its max yields the max: width 5 with min 10 and max 8
        /// gives 8.
        /// </summary>
        private static Size CutWithMinMax(double width, double height, Size minSize, Size maxSize)
        {
            return new Size
            {
                Width = Math.Min(Math.Max(width, minSize.Width), maxSize.Width),
                Height = Math.Min(Math.Max(height, minSize.Height), maxSize.Height)
            };
        }

        /// <summary>
        /// Negative X means left and negative Y means top, since WPF's Y grows downward. A zero
        /// vector gives LeftTop, and a zero component counts as right or bottom: (0,-3) gives
        /// RightTop and (-3,0) gives LeftBottom.
        /// </summary>
        public static AnchorPoint VectorToAnchorPoint(Vector v)
        {
            if (v.X == 0 && v.Y == 0)
            {
                return AnchorPoint.LeftTop;
            }
            else if (v.X < 0)
            {
                if (v.Y < 0)
                {
                    return AnchorPoint.LeftTop;
                }
                return AnchorPoint.LeftBottom;
            }
            else
            {
                if (v.Y < 0)
                {
                    return AnchorPoint.RightTop;
                }
                return AnchorPoint.RightBottom;
            }
        }
    }
}
