namespace Fenberia.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Linq;
    using System.Windows.Media.Animation;

    /// <summary>
    /// ToastSlider
    /// </summary>
    [TemplatePart(Name = "PART_Track", Type = typeof(Track))]
    [TemplatePart(Name = "PART_Thumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_ToolTipPopup", Type = typeof(Popup))]
    [TemplatePart(Name = "PART_Border", Type = typeof(Border))]
    public class ToastSlider : Slider
    {
        /// <summary>
        /// Track
        /// </summary>
        public const string TrackName = "PART_Track";

        /// <summary>
        /// Thumb
        /// </summary>
        public const string ThumbkName = "PART_Thumb";

        /// <summary>
        /// Tooltip Popup
        /// </summary>
        public const string ToolTipPopupName = "PART_ToolTipPopup";

        /// <summary>
        /// Border
        /// </summary>
        public const string BorderName = "PART_Border";

        /// <summary>
        /// Name of VisualState Group
        /// </summary>
        public const string VisualStateGroupName = "CommonStates";

        /// <summary>
        /// Name of Appear State
        /// </summary>
        public const string ActivePopupState = "Active";

        /// <summary>
        /// Name of InAppear State
        /// </summary>
        public const string InActivePopupState = "InActive";

        /// <summary>
        /// Popup for Toast
        /// </summary>
        private Popup _Popup;

        /// <summary>
        /// Sound Volume Up/Down Icon Border
        /// </summary>
        private Border _Border;

        /// <summary>
        /// Static Constructor.
        /// </summary>
        static ToastSlider()
        {
            // The template must supply a "CommonStates" group with an "Active" state for the popup
            // to animate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToastSlider), new FrameworkPropertyMetadata(typeof(ToastSlider)));
        }

        /// <summary>
        /// OnApplyTemplate
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this._Popup = GetTemplateChild(ToolTipPopupName) as Popup;
            this._Border = GetTemplateChild(BorderName) as Border;
            // Start hidden without transitions so the popup does not show before the value first
            // changes.
            VisualStateManager.GoToState(this, InActivePopupState, false);
        }

        /// <summary>
        /// Action performed in response to Value Property being changed.
        /// </summary>
        /// <param name="oldValue">The value before the property change.</param>
        /// <param name="newValue">The value after the property change.</param>
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            // Positioning runs before the state change so the popup is already placed when the
            // animation starts.
            this.UpdatePopupPosition(oldValue, newValue);
            this.ShowPopup();
        }

        /// <summary>
        /// Update the position of the Popup.
        /// </summary>
        /// <param name="oldValue">The value before the property change.</param>
        /// <param name="newValue">The value after the property change.</param>
        private void UpdatePopupPosition(double oldValue, double newValue)
        {
            // Without the popup template part, only positioning is skipped; the state change and
            // animation still run.
            if (this._Popup == null)
            {
                return;
            }

            // Set the Initial Position
            this._Popup.HorizontalOffset = 0.0;

            // Calcurate the 1 point scale level of the slider.
            double pointScale = ActualWidth / (Maximum - Minimum);

            // Check if old value is smaller than new value or not.
            if (newValue > oldValue && newValue != Maximum)
            {
                // Control boundary
                // Add the old value pointscale to the new x data position.
                this._Popup.HorizontalOffset += pointScale;
            }
            else if (newValue < oldValue && newValue != Minimum)
            {
                // Control boundary
                // Subtract the old value pointscale to the new x data position.
                this._Popup.HorizontalOffset -= pointScale;
            }
        }

        /// <summary>
        /// Show Popup
        /// </summary>
        private void ShowPopup()
        {
            // Change the visual state from InActive to Active
            // if state transition has succesfully done.
            if (VisualStateManager.GoToState(this, ActivePopupState, false))
            {
                // Play Active Storyboard.
                this.RefreshStoryboard(_Border, ActivePopupState);
            }
        }

        /// <summary>
        /// Refresh the Storyboard of the state name.
        /// </summary>
        /// <param name="targetObj">The object that state has.</param>
        /// <param name="stateName">The name of the state on the object stated above.</param>
        private void RefreshStoryboard(FrameworkElement targetObj, string stateName)
        {
            // Get and refresh the Storyboard
            Storyboard storyboard = GetStoryboard(targetObj, stateName);
            // Stopping first restarts the animation from the beginning on every value change, so
            // the popup stays visible while the slider keeps moving.
            if (storyboard != null)
            {
                // Stop the eyecatcher Storyboard
                storyboard.Stop();

                // Start the eyecatcher Storyboard
                storyboard.Begin(targetObj);
            }
        }

        /// <summary>
        /// Get the Storyboard of the state name.
        /// </summary>
        /// <param name="targetObj">The object that state has.</param>
        /// <param name="stateName">The name of the state on the object stated above.</param>
        /// <returns>
        /// A Storyboard object.
        /// </returns>
        private Storyboard GetStoryboard(FrameworkElement targetObj, string stateName)
        {
            // The state groups are read from the given element, here the border, not from the
            // slider, so they must be declared on that template element.
            return VisualStateManager.GetVisualStateGroups(targetObj)
                                        .OfType<VisualStateGroup>()
                                        .Where(g => g.Name == VisualStateGroupName)
                                        .SelectMany(g => g.States.OfType<VisualState>(), (g, state) => new { g, state })
                                        .Where(d => d.state.Name == stateName)
                                        .Select(d => d.state.Storyboard)
                                        .FirstOrDefault();
        }
    }
}
