/*
 * Shows one frame of a horizontal image strip, chosen by State and IsChecked. The strip is cut
 * into four equal frames, or eight when CanChecked is set, and the checked frames are the second
 * four. UpdateUI sizes the control to one frame and clips to it. It then slides the template's
 * Image left so the chosen frame shows through. Changes to Source, State or IsChecked, and
 * OnApplyTemplate, all end in UpdateUI.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Fenberia.Controls
{
    [TemplatePart(Name = ImageRenderName, Type = typeof (Image))]
    public class StateImage : Control
    {
        #region Fields

        /// <summary>
        /// Registered in the static constructor with defaults false, false, ImageState.Normal and
        /// null; each change callback forwards the new value to a matching Set method.
        /// </summary>
        public static readonly DependencyProperty CanCheckedProperty;
        public static readonly DependencyProperty IsCheckedProperty;
        public static readonly DependencyProperty StateProperty;
        public static readonly DependencyProperty SourceProperty;

        internal const string ImageRenderName = "ImageRender";
        internal Image ImageRender;

        #endregion

        #region Initialization

        static StateImage()
        {
            CanCheckedProperty = DependencyProperty.Register(
                "CanChecked",
                typeof (bool),
                typeof (StateImage),
                new PropertyMetadata(false,
                    OnCanCheckedPropertyChanged));

            IsCheckedProperty = DependencyProperty.Register(
                "IsChecked",
                typeof (bool),
                typeof (StateImage),
                new PropertyMetadata(false,
                    OnIsCheckedPropertyChanged));

            StateProperty = DependencyProperty.Register(
                "State",
                typeof (ImageState),
                typeof (StateImage),
                new PropertyMetadata(ImageState.Normal,
                    OnStatePropertyChanged));

            SourceProperty = DependencyProperty.Register(
                "Source",
                typeof (ImageSource),
                typeof (StateImage),
                new PropertyMetadata(null,
                    OnSourcePropertyChanged));


            // Makes the default style lookup use StateImage as its key, so that style supplies the
            // template holding the ImageRender part.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (StateImage),
                new FrameworkPropertyMetadata(typeof (StateImage)));
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Callbacks fired before the template existed did nothing while ImageRender was null, so
        /// the current values are replayed once the part is found.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ImageRender = GetTemplateChild(ImageRenderName) as Image;
            SetSource(Source);
            SetCanChecked(CanChecked);
            SetIsChecked(IsChecked);
            SetState(State);
        }

        private void UpdateUI()
        {
            // With no Image part, either no template has been applied yet or it lacks the part, so
            // nothing can be drawn.
            if (ImageRender == null)
                return;
            if (Source == null)
            {
                // A null Source only clears the picture; the size, clip and margin from the
                // previous strip stay as they were.
                ImageRender.Source = null;
                return;
            }
            // Example: a strip 400 wide with CanChecked and IsChecked both true gives 8 frames of
            // 50. A State whose integer value is 1 then picks frame 1 + 4 = 5, so the margin is
            // -250.
            int separate = CanChecked ? 8 : 4;
            int checkedOffside = CanChecked && IsChecked ? 4 : 0;

            ImageRender.Width = Source.Width;
            ImageRender.Height = Source.Height;
            // The control becomes one frame wide while the Image keeps the full strip size, so
            // frames are not scaled and only the clipped one is visible.
            Width = Source.Width/separate;
            Height = Source.Height;
            Clip = new RectangleGeometry(new Rect(new Size
            {
                Width = Width,
                Height = Height
            }));

            double offsetX = ((int) State + checkedOffside)*Width*-1;
            ImageRender.Margin = new Thickness(offsetX, 0, 0, 0);
            ImageRender.Source = Source;
        }

        public bool CanChecked
        {
            get { return (bool) GetValue(CanCheckedProperty); }
            set { SetValue(CanCheckedProperty, value); }
        }

        private static void OnCanCheckedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as StateImage)?.SetCanChecked((bool) e.NewValue);
        }

        /// <summary>
        /// This is empty, so changing CanChecked alone does not redraw. The new frame count takes
        /// effect at the next IsChecked, State or Source change, or when the template is applied.
        /// </summary>
        private void SetCanChecked(bool value)
        {
        }

        public bool IsChecked
        {
            get { return (bool) GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        private static void OnIsCheckedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as StateImage)?.SetIsChecked((bool) e.NewValue);
        }

        private void SetIsChecked(bool value)
        {
            UpdateUI();
        }

        public ImageState State
        {
            get { return (ImageState) GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        private static void OnStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as StateImage)?.SetState((ImageState) e.NewValue);
        }

        private void SetState(ImageState value)
        {
            UpdateUI();
        }

        public ImageSource Source
        {
            get { return (ImageSource) GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as StateImage)?.SetSource((ImageSource) e.NewValue);
        }

        /// <summary>
        /// A new strip needs the frame size, clip and offset worked out again; null clears it.
        /// </summary>
        private void SetSource(ImageSource value)
        {
            UpdateUI();
        }

        #endregion
    }
}
