/*
 * A templated WPF control places an indicator part and a title part along its own width according
 * to IndicatorPosition, and shows both only while IsIndeterminate is true. Each dependency
 * property is registered in the static constructor with a change callback that forwards to an
 * instance method. OnApplyTemplate finds the two template parts, collapses them, hooks the title's
 * size changes and then replays the current property values. Margins are recomputed when the
 * control's size or visibility, the title's size, IndicatorPosition or IndicatorTitleText changes,
 * because they depend on ActualWidth values that exist only after layout.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Fenberia.Controls
{
    [TemplatePart(Name = PART_IndicatorName, Type = typeof(Grid))]
    [TemplatePart(Name = PART_IndicatorTitleName, Type = typeof(Grid))]
    public class GameStartProgressBar : Control
    {
        internal const string PART_IndicatorName = "PART_Indicator";
        internal const string PART_IndicatorTitleName = "PART_IndicatorTitle";
        internal Grid PartIndicator;
        internal FrameworkElement PartIndicatorTitle;
        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty MinimumProperty;
        public static readonly DependencyProperty MaximumProperty;
        public static readonly DependencyProperty IndicatorPositionProperty;
        public static readonly DependencyProperty IsIndeterminateProperty;
        public static readonly DependencyProperty IndicatorTitleTextProperty;

        /// <summary>
        /// Defaults are Value 50, Minimum 0, Maximum 100, IndicatorPosition 30 and IsIndeterminate
        /// false.
        /// </summary>
        static GameStartProgressBar()
        {
            ValueProperty = DependencyProperty.Register(
                nameof(Value),
                typeof(double),
                typeof(GameStartProgressBar),
                new PropertyMetadata(
                    50.0,
                    OnValuePropertyChanged));

            MinimumProperty = DependencyProperty.Register(
                nameof(Minimum),
                typeof(double),
                typeof(GameStartProgressBar),
                new PropertyMetadata(
                    0.0,
                    OnMinimumPropertyChanged));

            MaximumProperty = DependencyProperty.Register(
                nameof(Maximum),
                typeof(double),
                typeof(GameStartProgressBar),
                new PropertyMetadata(
                    100.0,
                    OnMaximumPropertyChanged));

            IndicatorPositionProperty = DependencyProperty.Register(
                nameof(IndicatorPosition),
                typeof(double),
                typeof(GameStartProgressBar),
                new PropertyMetadata(
                    30.0,
                    OnIndicatorPositionChanged));

            IsIndeterminateProperty = DependencyProperty.Register(
                nameof(IsIndeterminate),
                typeof(bool),
                typeof(GameStartProgressBar),
                new PropertyMetadata(
                    false,
                    OnIsIndeterminatePropertyChanged));

            // No default value is given here, so IndicatorTitleText starts as null.
            IndicatorTitleTextProperty = DependencyProperty.Register(
                nameof(IndicatorTitleText),
                typeof(string),
                typeof(GameStartProgressBar),
                new PropertyMetadata(
                    IndicatorTitleTextChanged));

            // WPF looks up the default style, and so the template, by this type key; without a
            // matching style no template is applied and both parts stay null.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GameStartProgressBar), new FrameworkPropertyMetadata(typeof(GameStartProgressBar)));
        }

        public GameStartProgressBar()
        {
            SizeChanged += GameStartProgressBar_SizeChanged;
            IsVisibleChanged += GameStartProgressBar_IsVisibleChanged;
        }

        private void GameStartProgressBar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible triggers a recalculation, since widths below 1 are
            // skipped while the control has no layout width.
            if (!(bool)e.NewValue) return;

            SetIndicatorPosition();
            SetIndicatorTitleText();
        }

        private void GameStartProgressBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetIndicatorPosition();
            SetIndicatorTitleText();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            PartIndicator = GetTemplateChild(PART_IndicatorName) as Grid;
            // Any element will do for the title part: the declared Grid, or a ContentControl.
            PartIndicatorTitle = GetTemplateChild(PART_IndicatorTitleName) as FrameworkElement;

            // With either part missing the control stays inert, because the positioning methods
            // return early on a null part.
            if (PartIndicator is null || PartIndicatorTitle is null)
                return;

            // Both parts start collapsed; SetIsIndeterminate below makes them visible again when
            // IsIndeterminate is true.
            PartIndicator.Visibility = PartIndicatorTitle.Visibility = Visibility.Collapsed;
            // The title's width is known only after it is laid out, so its size changes trigger
            // the same recalculation as the control's own.
            PartIndicatorTitle.SizeChanged += PartIndicatorTitle_SizeChanged;

            // Property callbacks that ran before the template was applied found no parts and did
            // nothing, so the current values are replayed here.
            SetValue(Value);
            SetMinimum(Minimum);
            SetMaximum(Maximum);
            SetIndicatorPosition();
            SetIsIndeterminate(IsIndeterminate);
        }

        private void PartIndicatorTitle_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetIndicatorPosition();
            SetIndicatorTitleText();
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// The callback is static, so it casts the owner and forwards to the instance method, doing
        /// nothing for any other type.
        /// </summary>
        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            (d as GameStartProgressBar)?.SetValue((double)e.NewValue);

        private void SetValue(double value)
        {
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        private static void OnMinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            (d as GameStartProgressBar)?.SetMinimum((double)e.NewValue);

        private void SetMinimum(double value)
        {
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        private static void OnMaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            (d as GameStartProgressBar)?.SetMaximum((double)e.NewValue);

        private void SetMaximum(double value)
        {
        }

        public double IndicatorPosition
        {
            get => (double)GetValue(IndicatorPositionProperty);
            set => SetValue(IndicatorPositionProperty, value);
        }

        private static void OnIndicatorPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is GameStartProgressBar obj)) return;

            obj.SetIndicatorPosition();
            (d as GameStartProgressBar)?.SetIndicatorTitleText();
        }

        private void SetIndicatorPosition()
        {
            if (PartIndicator is null)
                return;

            // Before the first layout ActualWidth is 0 (or NaN), and a margin computed from it
            // would be meaningless, so the current margin is kept.
            if (double.IsNaN(ActualWidth) || Math.Abs(ActualWidth) < 1 ||
                Math.Abs(IndicatorPosition) < 0)
                return;

            // IndicatorPosition is treated as a percentage of the control's width shifted by 10
            // points, and the indicator is centred on that point: width 400, position 30 and
            // indicator width 20 give 400 * 40 / 100 - 10 = 150.
            var newMargin = Math.Ceiling(ActualWidth * (IndicatorPosition + 10) / 100 - PartIndicator.ActualWidth / 2);
            PartIndicator.Margin = new Thickness(newMargin, 0, 0, 0);
        }

        public bool IsIndeterminate
        {
            get => (bool)GetValue(IsIndeterminateProperty);
            set => SetValue(IsIndeterminateProperty, value);
        }

        private static void OnIsIndeterminatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            (d as GameStartProgressBar)?.SetIsIndeterminate((bool)e.NewValue);

        /// <summary>
        /// Visibility is set before the margins are recomputed so both follow the indeterminate
        /// state together.
        /// </summary>
        private void SetIsIndeterminate(bool value)
        {
            if (PartIndicator is null)
                return;

            PartIndicator.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            PartIndicatorTitle.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            SetIndicatorTitleText();
            SetIndicatorPosition();
        }

        public string IndicatorTitleText
        {
            get => (string)GetValue(IndicatorTitleTextProperty);
            set => SetValue(IndicatorTitleTextProperty, value);
        }

        private static void IndicatorTitleTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A new title text can change the title's width, so both margins are recomputed.
            if (!(d is GameStartProgressBar obj)) return;

            obj.SetIndicatorPosition();
            obj.SetIndicatorTitleText();
        }

        private void SetIndicatorTitleText()
        {
            if (PartIndicatorTitle is null)
                return;

            // Unlike the indicator, the title also needs its own measured width of at least 1;
            // until then the margin is left as is and the title's SizeChanged handler retries.
            if (double.IsNaN(ActualWidth) || Math.Abs(ActualWidth) < 1 ||
                double.IsNaN(PartIndicatorTitle.ActualWidth) || Math.Abs(PartIndicatorTitle.ActualWidth) < 1)
                return;

            // The title's left edge sits at the same percentage point without centring: width 400
            // and position 30 give 400 * 40 / 100 = 160. Only the margin is changed here, not the
            // text.
            var newMargin = Math.Ceiling(ActualWidth * (IndicatorPosition + 10) / 100);
            PartIndicatorTitle.Margin = new Thickness(newMargin, 0, 0, 0);
        }
    }
}
