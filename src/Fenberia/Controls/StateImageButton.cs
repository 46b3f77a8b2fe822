/*
 * A Button whose template holds a StateImage part, so the strip frames appear inside the button.
 * The button's Source is handed on to that part whenever it changes and again when the template is
 * applied. The constructor gives every instance a hand cursor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Fenberia.Controls
{
    [TemplatePart(Name = StateImageName, Type = typeof (StateImage))]
    public class StateImageButton : Button
    {
        #region Fields

        public static readonly DependencyProperty SourceProperty;
        internal const string StateImageName = "StateImage";
        internal StateImage StateImage;

        #endregion

        #region Initialization

        static StateImageButton()
        {
            SourceProperty = DependencyProperty.Register(
                "Source",
                typeof (ImageSource),
                typeof (StateImageButton),
                new PropertyMetadata(null,
                    OnSourcePropertyChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(StateImageButton),
                new FrameworkPropertyMetadata(typeof (StateImageButton)));
        }

        public StateImageButton()
        {
            Cursor = Cursors.Hand;
        }

        #endregion

        #region Public Members

        /// <summary>
        /// SetSource drops a Source set before the template existed, so the current value is pushed
        /// to the newly found part here.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            StateImage = GetTemplateChild(StateImageName) as StateImage;
            SetSource(Source);
        }

        public ImageSource Source
        {
            get { return (ImageSource) GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as StateImageButton)?.SetSource((ImageSource) e.NewValue);
        }

        private void SetSource(ImageSource value)
        {
            // Before the template is applied, or if it has no StateImage part, the value stays
            // only on this button.
            if (StateImage == null)
                return;
            StateImage.Source = value;
        }

        #endregion
    }
}
