/*
 * A button that shows the boolean IsOnAir through the "OnAir" or "OffAir" visual state of the
 * OnAirStates group. A change to the property goes through the static callback to SetIsOnAir.
 * OnApplyTemplate makes the same call because the visual states exist only once the template is
 * applied.
 */
namespace Fenberia.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    [TemplateVisualState(Name = "OffAir", GroupName = "OnAirStates")]
    [TemplateVisualState(Name = "OnAir", GroupName = "OnAirStates")]
    public class OnAirButton : Button
    {
        public static readonly DependencyProperty IsOnAirProperty = DependencyProperty.Register(
            "IsOnAir",
            typeof(bool),
            typeof(OnAirButton),
            new PropertyMetadata(false, OnIsOnAirPropertyChanged));

        public bool IsOnAir
        {
            get => (bool)this.GetValue(IsOnAirProperty);
            set => this.SetValue(IsOnAirProperty, value);
        }

        private static void OnIsOnAirPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OnAirButton button = d as OnAirButton;
            if (button == null)
            {
                return;
            }

            button.SetIsOnAir((bool)e.NewValue);
        }

        /// <summary>
        /// The state switches without transitions, and the result of GoToState is ignored, so a
        /// template without these states shows no change.
        /// </summary>
        private void SetIsOnAir(bool value)
        {
            if (!value)
            {
                VisualStateManager.GoToState(this, "OffAir", false);
            }
            else
            {
                VisualStateManager.GoToState(this, "OnAir", false);
            }
        }

        static OnAirButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OnAirButton), new FrameworkPropertyMetadata(typeof(OnAirButton)));
        }

        public OnAirButton()
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.SetIsOnAir(this.IsOnAir);
        }
    }
}
