/*
 * Shows an animated busy indicator whose template supplies a Border with an ActiveStates visual
 * state group. Two switches act at different levels. LoadingIndicatorVisibility shows or collapses
 * the whole control, while IsActive moves PART_Border between the Active and Inactive states and
 * sets that Border's own Visibility. SpeedRatio scales the Active storyboard. Property callbacks
 * return until the template is applied, and OnApplyTemplate then applies the current IsActive and
 * SpeedRatio, so values set earlier still take effect.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Fenberia.Controls
{
    [TemplatePart(Name = LoadingIndicatorName, Type = typeof(FrameworkElement))]
    public class LoadingIndicator : Control
    {
        internal const string LoadingIndicatorName = "LoadingIndicator";
        /// <summary>
        /// Found by name in OnApplyTemplate; the as-cast leaves it null when the template has no
        /// such element.
        /// </summary>
        internal FrameworkElement LoadingIndicatorFramework;
        protected Border PART_Border;

        #region Loading Indicator visibility

        /// <summary>
        /// The default of false matches the Collapsed visibility set in the constructor, so the
        /// first change to true is what shows the control.
        /// </summary>
        public static readonly DependencyProperty LoadingIndicatorVisibilityProperty =
            DependencyProperty.Register("LoadingIndicatorVisibility", typeof(bool), typeof(LoadingIndicator),
                new PropertyMetadata(false, OnLoadingIndicatorVisibilityChanged));

        private Window _Window;

        #endregion Loading Indicator visibility

        #region SpeedRatio

        public static readonly DependencyProperty SpeedRatioProperty =
            DependencyProperty.Register("SpeedRatio", typeof(double), typeof(LoadingIndicator),
                new PropertyMetadata(1.0, (o, e) =>
                {
                    var indicator = (LoadingIndicator)o;

                    // Skipped while inactive because the Active storyboard is not running then.
                    // The IsActive callback reapplies SpeedRatio when IsActive turns true.
                    if (indicator.PART_Border == null || !indicator.IsActive)
                        return;
                    // The ratio goes to the Active state's storyboard in the ActiveStates group,
                    // begun on PART_Border. The same lookup repeats in the IsActive callback and
                    // in OnApplyTemplate, so renaming the group or state in the template means
                    // changing all three.
                    foreach (VisualStateGroup group in VisualStateManager.GetVisualStateGroups(indicator
                                                                                      .PART_Border))
                    {
                        if (group.Name != "ActiveStates")
                            continue;
                        foreach (VisualState state in group.States)
                        {
                            if (state.Name != "Active")
                                continue;
                            state.Storyboard.SetSpeedRatio(indicator.PART_Border, (double)e.NewValue);
                        }
                    }
                }));

        #endregion SpeedRatio

        #region IndicatorHeight

        public static readonly DependencyProperty IndicatorHeightProperty =
            DependencyProperty.Register("IndicatorHeight", typeof(double), typeof(LoadingIndicator),
                new PropertyMetadata(0.0, OnIndicatorHeightChanged));

        #endregion IndicatorHeight

        #region IndicatorWidth

        public static readonly DependencyProperty IndicatorWidthProperty =
            DependencyProperty.Register("IndicatorWidth", typeof(double), typeof(LoadingIndicator),
                new PropertyMetadata(0.0, OnIndicatorWidthChanged));

        #endregion IndicatorWidth

        #region IsActive

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(LoadingIndicator),
                new PropertyMetadata(true, (o, e) =>
                {
                    var indicator = (LoadingIndicator)o;
                    if (indicator.PART_Border == null)
                        return;
                    if (!(bool)e.NewValue)
                    {
                        VisualStateManager.GoToElementState(indicator.PART_Border, "Inactive", false);
                        // Besides moving to Inactive, the Border is collapsed so it takes no
                        // layout space.
                        indicator.PART_Border.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        VisualStateManager.GoToElementState(indicator.PART_Border, "Active", false);
                        indicator.PART_Border.Visibility = Visibility.Visible;

                        // Runs after the state change, so the Active storyboard has been begun on
                        // PART_Border by the time its speed is set.
                        foreach (VisualStateGroup group in VisualStateManager.GetVisualStateGroups(indicator
                                                                                          .PART_Border))
                        {
                            if (group.Name != "ActiveStates")
                                continue;
                            foreach (VisualState state in group.States)
                            {
                                if (state.Name != "Active")
                                    continue;
                                state.Storyboard.SetSpeedRatio(indicator.PART_Border, indicator.SpeedRatio);
                            }
                        }
                    }
                }));

        #endregion IsActive

        public LoadingIndicator()
        {
            // A local value, so a Visibility setter in a style cannot override it. From here on,
            // LoadingIndicatorVisibility switches it.
            Visibility = Visibility.Collapsed;
        }

        #region .ctor

        static LoadingIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LoadingIndicator),
                new FrameworkPropertyMetadata(typeof(LoadingIndicator)));
        }

        #endregion .ctor

        #region OnApplyTemplate

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            LoadingIndicatorFramework = GetTemplateChild(LoadingIndicatorName) as FrameworkElement;
            // The hard cast throws if PART_Border is some other element type. A missing part gives
            // null, which turns off every IsActive and SpeedRatio effect.
            PART_Border = (Border)GetTemplateChild("PART_Border");

            if (PART_Border != null)
            {
                // Transitions are turned off, so a newly applied template starts in its final
                // state at once.
                VisualStateManager.GoToElementState(PART_Border, IsActive ? "Active" : "Inactive", false);
                foreach (VisualStateGroup group in VisualStateManager.GetVisualStateGroups(PART_Border))
                {
                    if (group.Name != "ActiveStates")
                        continue;
                    foreach (VisualState state in group.States)
                    {
                        if (state.Name != "Active")
                            continue;
                        state.Storyboard.SetSpeedRatio(PART_Border, SpeedRatio);
                    }
                }

                PART_Border.Visibility = IsActive ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion OnApplyTemplate

        #region Loading indicator visibility

        /// <summary>
        /// True shows the control and false collapses it. IsActive is untouched, so a shown but
        /// inactive indicator still has its Border collapsed.
        /// </summary>
        public bool LoadingIndicatorVisibility
        {
            get => (bool)GetValue(LoadingIndicatorVisibilityProperty);
            set => SetValue(LoadingIndicatorVisibilityProperty, value);
        }

        private static void OnLoadingIndicatorVisibilityChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(d is LoadingIndicator indicator))
                return;
            indicator.SetLoadingIndicatorVisibility((bool)e.NewValue);
        }

        private void SetLoadingIndicatorVisibility(bool newValue)
        {
            // Compares whether the control is now Visible with the wanted value. Hidden counts as
            // not visible, so newValue false leaves a Hidden control Hidden, while true turns
            // Hidden or Collapsed into Visible.
            if ((Visibility == Visibility.Visible) == newValue)
                return;
            Visibility = newValue
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        #endregion Loading indicator visibility

        #region SpeedRatio

        public double SpeedRatio
        {
            get => (double)GetValue(SpeedRatioProperty);
            set => SetValue(SpeedRatioProperty, value);
        }

        private static void OnSpeedRatioChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is LoadingIndicator indicator))
                return;
            indicator.SetSpeedRatio((double)e.NewValue);
        }

        private void SetSpeedRatio(double newValue)
        {
        }

        #endregion SpeedRatio

        #region IndicatorHeight

        public double IndicatorHeight
        {
            get => (double)GetValue(IndicatorHeightProperty);
            set => SetValue(IndicatorHeightProperty, value);
        }

        private static void OnIndicatorHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is LoadingIndicator indicator))
                return;
            indicator.SetIndicatorHeight((double)e.NewValue);
        }

        private void SetIndicatorHeight(double newValue)
        {
        }

        #endregion IndicatorHeight

        #region IndicatorWidth

        public double IndicatorWidth
        {
            get => (double)GetValue(IndicatorWidthProperty);
            set => SetValue(IndicatorWidthProperty, value);
        }

        private static void OnIndicatorWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is LoadingIndicator indicator))
                return;
            indicator.SetIndicatorWidth((double)e.NewValue);
        }

        private void SetIndicatorWidth(double newValue)
        {
        }

        #endregion IndicatorWidth

        #region IsActive

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is LoadingIndicator indicator))
                return;
            indicator.SetIsActive((bool)e.NewValue);
        }

        private void SetIsActive(bool newValue)
        {
        }

        #endregion IsActive
    }
}
