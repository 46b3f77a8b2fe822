/*
 * Displays a bitmap as a nine-slice image. UnscaledPadding gives the pixel size of the four border
 * strips, and the bitmap is cut into nine cropped pieces, each shown in a named Image from the
 * control template. The template's Grid gets its outer rows and columns sized to that same
 * padding, while the middle row and column keep whatever sizing the template gives them. Changing
 * Source or UnscaledPadding, or applying a new template, all lead to UpdateView, which crops every
 * piece again from scratch. Template parts may be missing, and each missing one is skipped.
 */
using Fenberia.Controls.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Fenberia.Controls
{
    /// <summary>
    /// These attributes declare the parts that OnApplyTemplate looks up by name: nine Images, one
    /// per slice, plus the Grid whose outer rows and columns follow UnscaledPadding.
    /// </summary>
    [TemplatePart(Name = LeftTopImageName, Type = typeof(System.Windows.Controls.Image))]
    [TemplatePart(Name = RightBottomImageName, Type = typeof(System.Windows.Controls.Image))]
    [TemplatePart(Name = CenterBottomImageName, Type = typeof(System.Windows.Controls.Image))]
    [TemplatePart(Name = LeftBottomImageName, Type = typeof(System.Windows.Controls.Image))]
    [TemplatePart(Name = RightMiddleImageName, Type = typeof(System.Windows.Controls.Image))]
    [TemplatePart(Name = CenterMiddleImageName, Type = typeof(System.Windows.Controls.Image))]
    [TemplatePart(Name = LeftMiddleImageName, Type = typeof(System.Windows.Controls.Image))]
    [TemplatePart(Name = RightTopImageName, Type = typeof(System.Windows.Controls.Image))]
    [TemplatePart(Name = CenterTopImageName, Type = typeof(System.Windows.Controls.Image))]
    [TemplatePart(Name = ImageGridName, Type = typeof(Grid))]
    public class NinePatchImage : Control
    {

        #region Template TemplatePart

        internal const string LeftTopImageName = "LeftTopImage";

        /// <summary>
        /// Holds the top-left corner slice. It stays null until a template is applied, and also
        /// stays null if the template has no element with this name or that element is not an
        /// Image; the other slice fields follow the same rule.
        /// </summary>
        internal Image LeftTopImage;

        internal const string CenterTopImageName = "CenterTopImage";

        internal Image CenterTopImage;

        internal const string RightTopImageName = "RightTopImage";

        internal Image RightTopImage;

        internal const string LeftMiddleImageName = "LeftMiddleImage";

        internal Image LeftMiddleImage;

        internal const string CenterMiddleImageName = "CenterMiddleImage";

        internal Image CenterMiddleImage;

        internal const string RightMiddleImageName = "RightMiddleImage";

        internal Image RightMiddleImage;

        internal const string LeftBottomImageName = "LeftBottomImage";

        internal Image LeftBottomImage;

        internal const string CenterBottomImageName = "CenterBottomImage";

        internal Image CenterBottomImage;

        internal const string RightBottomImageName = "RightBottomImage";

        internal Image RightBottomImage;

        internal const string ImageGridName = "ImageGrid";

        /// <summary>
        /// When present, it must have at least three column and three row definitions, because
        /// SetUnscaledPadding writes to indices 0 and 2.
        /// </summary>
        internal Grid ImageGrid;

        #endregion

        #region ImageSource

        /// <summary>
        /// Only a BitmapFrame is sliced. Null, or any other ImageSource, clears all nine pieces in
        /// UpdateView.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(NinePatchImage)
            , new PropertyMetadata(null, OnSourcePropertyChanged)
            );

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NinePatchImage image = d as NinePatchImage;
            if (image == null)
            {
                return;
            }

            // A null new value stays null here, so clearing Source clears the pieces.
            ImageSource value = e.NewValue as ImageSource;
            image.SetSource(value);
        }

        /// <summary>
        /// UpdateView reads Source from the property itself, which already holds the new value by
        /// the time the change callback runs.
        /// </summary>
        private void SetSource(ImageSource value)
        {

            UpdateView();
        }

        #endregion

        #region UnscaledPadding

        /// <summary>
        /// The default is zero on every side, so the center piece covers the whole bitmap.
        /// </summary>
        public static readonly DependencyProperty UnscaledPaddingProperty =
            DependencyProperty.Register("UnscaledPadding", typeof(Thickness), typeof(NinePatchImage)
            , new PropertyMetadata(new Thickness(0.0, 0.0, 0.0, 0.0), OnUnscaledPaddingPropertyChanged)
            );

        /// <summary>
        /// The same numbers serve twice: as source-pixel offsets when cropping, and as fixed grid
        /// lengths when laying out the border rows and columns.
        /// </summary>
        public Thickness UnscaledPadding
        {
            get { return (Thickness)GetValue(UnscaledPaddingProperty); }
            set { SetValue(UnscaledPaddingProperty, value); }
        }

        private static void OnUnscaledPaddingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NinePatchImage image = d as NinePatchImage;
            if (image == null)
            {
                return;
            }

            Thickness value = (Thickness)e.NewValue;
            image.SetUnscaledPadding(value);
        }

        private void SetUnscaledPadding(Thickness value)
        {
            // Before a template is applied ImageGrid is null, so only the crops are refreshed;
            // OnApplyTemplate applies the padding to the grid later.
            if (ImageGrid != null)
            {
                // Each outer column or row gets a fixed size equal to its padding; for example,
                // Left = 10 makes column 0 exactly 10 wide. Index 1 is left to the template.
                ImageGrid.ColumnDefinitions[0].Width = new GridLength(value.Left);
                ImageGrid.ColumnDefinitions[2].Width = new GridLength(value.Right);

                ImageGrid.RowDefinitions[0].Height = new GridLength(value.Top);
                ImageGrid.RowDefinitions[2].Height = new GridLength(value.Bottom);
            }

            UpdateView();
        }

        #endregion
        static NinePatchImage()
        {
            // Points the default style key at this type, so the theme style for NinePatchImage
            // supplies the template with the named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NinePatchImage), new FrameworkPropertyMetadata(typeof(NinePatchImage)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Parts are looked up again on every template application, so the fields never refer
            // to elements from an earlier template.
            LeftTopImage = GetTemplateChild(LeftTopImageName) as Image;
            RightBottomImage = GetTemplateChild(RightBottomImageName) as Image;
            CenterBottomImage = GetTemplateChild(CenterBottomImageName) as Image;
            LeftBottomImage = GetTemplateChild(LeftBottomImageName) as Image;
            RightMiddleImage = GetTemplateChild(RightMiddleImageName) as Image;
            CenterMiddleImage = GetTemplateChild(CenterMiddleImageName) as Image;
            LeftMiddleImage = GetTemplateChild(LeftMiddleImageName) as Image;
            RightTopImage = GetTemplateChild(RightTopImageName) as Image;
            CenterTopImage = GetTemplateChild(CenterTopImageName) as Image;
            ImageGrid = GetTemplateChild(ImageGridName) as Grid;

            // Source and UnscaledPadding may have been set before any parts existed, so both are
            // applied again here. The padding step must come after ImageGrid has been found.
            // Together these two calls run UpdateView twice, and the second run produces the same
            // result.
            SetSource(Source);
            SetUnscaledPadding(UnscaledPadding);
        }

        /// <summary>
        /// Crops the current Source into up to nine pieces and assigns each one to its Image part.
        /// Any part that is null is skipped, so a partial template still shows the pieces it has.
        /// </summary>
        private void UpdateView()
        {
            // Slicing needs pixel dimensions, taken here from a BitmapFrame; a BitmapImage or
            // DrawingImage source is not a BitmapFrame and clears the pieces just as null does.
            BitmapFrame bitmapFrame = Source as BitmapFrame;
            if (bitmapFrame == null)
            {
                if (LeftTopImage != null)
                {
                    LeftTopImage.Source = null;
                }
                if (CenterTopImage != null)
                {
                    CenterTopImage.Source = null;
                }

                if (RightTopImage != null)
                {
                    RightTopImage.Source = null;
                }

                if (LeftMiddleImage != null)
                {
                    LeftMiddleImage.Source = null;
                }

                if (CenterMiddleImage != null)
                {
                    CenterMiddleImage.Source = null;
                }

                if (RightMiddleImage != null)
                {
                    RightMiddleImage.Source = null;
                }

                if (LeftBottomImage != null)
                {
                    LeftBottomImage.Source = null;
                }

                if (CenterBottomImage != null)
                {
                    CenterBottomImage.Source = null;
                }

                if (RightBottomImage != null)
                {
                    RightBottomImage.Source = null;
                }

                return;
            }

            // Worked example with a 100×60 bitmap and padding Left 10, Right 20, Top 5, Bottom 15:
            // centerWidth = 100 − 30 = 70 and centerHeight = 60 − 20 = 40.
            double centerWidth = bitmapFrame.PixelWidth - (UnscaledPadding.Left + UnscaledPadding.Right);
            double centerHeight = bitmapFrame.PixelHeight - (UnscaledPadding.Top + UnscaledPadding.Bottom);

            if (LeftTopImage != null)
            {
                // Corners keep the exact padding size; in the example this is the region at (0,0)
                // that is 10 wide and 5 high.
                Int32Rect int32Rect = BitmapHelper.GetInt32Rect(0.0, 0.0, UnscaledPadding.Left, UnscaledPadding.Top);
                CroppedBitmap croppedBitmap = new CroppedBitmap(bitmapFrame, int32Rect);
                LeftTopImage.Source = croppedBitmap;
            }
            if (CenterTopImage != null)
            {
                // The top edge strip sits between the two top corners; in the example it is (10,0)
                // with width 70 and height 5.
                Int32Rect int32Rect = BitmapHelper.GetInt32Rect(UnscaledPadding.Left, 0.0, centerWidth, UnscaledPadding.Top);
                CroppedBitmap croppedBitmap = new CroppedBitmap(bitmapFrame, int32Rect);
                CenterTopImage.Source = croppedBitmap;
            }

            if (RightTopImage != null)
            {
                // The right column starts at PixelWidth minus Right; in the example that is x =
                // 80, width 20.
                Int32Rect int32Rect = BitmapHelper.GetInt32Rect(bitmapFrame.PixelWidth - UnscaledPadding.Right, 0.0, UnscaledPadding.Right, UnscaledPadding.Top);
                CroppedBitmap croppedBitmap = new CroppedBitmap(bitmapFrame, int32Rect);
                RightTopImage.Source = croppedBitmap;
            }

            if (LeftMiddleImage != null)
            {
                // The left edge strip runs between the top and bottom rows; in the example it is
                // (0,5) with width 10 and height 40.
                Int32Rect int32Rect = BitmapHelper.GetInt32Rect(0.0, UnscaledPadding.Top, UnscaledPadding.Left, centerHeight);
                CroppedBitmap croppedBitmap = new CroppedBitmap(bitmapFrame, int32Rect);
                LeftMiddleImage.Source = croppedBitmap;
            }

            if (CenterMiddleImage != null)
            {
                // The center piece is whatever remains inside the padding; in the example it is
                // (10,5) with width 70 and height 40.
                Int32Rect int32Rect = BitmapHelper.GetInt32Rect(UnscaledPadding.Left, UnscaledPadding.Top, centerWidth, centerHeight);
                CroppedBitmap croppedBitmap = new CroppedBitmap(bitmapFrame, int32Rect);
                CenterMiddleImage.Source = croppedBitmap;
            }

            if (RightMiddleImage != null)
            {
                Int32Rect int32Rect = BitmapHelper.GetInt32Rect(bitmapFrame.PixelWidth - UnscaledPadding.Right, UnscaledPadding.Top, UnscaledPadding.Right, centerHeight);
                CroppedBitmap croppedBitmap = new CroppedBitmap(bitmapFrame, int32Rect);
                RightMiddleImage.Source = croppedBitmap;
            }

            if (LeftBottomImage != null)
            {
                // The bottom row starts at PixelHeight minus Bottom; in the example that is y =
                // 45, height 15.
                Int32Rect int32Rect = BitmapHelper.GetInt32Rect(0.0, bitmapFrame.PixelHeight - UnscaledPadding.Bottom, UnscaledPadding.Left, UnscaledPadding.Bottom);
                CroppedBitmap croppedBitmap = new CroppedBitmap(bitmapFrame, int32Rect);
                LeftBottomImage.Source = croppedBitmap;
            }

            if (CenterBottomImage != null)
            {
                Int32Rect int32Rect = BitmapHelper.GetInt32Rect(UnscaledPadding.Left, bitmapFrame.PixelHeight - UnscaledPadding.Bottom, centerWidth, UnscaledPadding.Bottom);
                CroppedBitmap croppedBitmap = new CroppedBitmap(bitmapFrame, int32Rect);
                CenterBottomImage.Source = croppedBitmap;
            }

            if (RightBottomImage != null)
            {
                // The bottom-right corner uses both offsets; in the example it is (80,45) with
                // width 20 and height 15.
                Int32Rect int32Rect = BitmapHelper.GetInt32Rect(bitmapFrame.PixelWidth - UnscaledPadding.Right, bitmapFrame.PixelHeight - UnscaledPadding.Bottom, UnscaledPadding.Right, UnscaledPadding.Bottom);
                CroppedBitmap croppedBitmap = new CroppedBitmap(bitmapFrame, int32Rect);
                RightBottomImage.Source = croppedBitmap;
            }
        }
    }
}
