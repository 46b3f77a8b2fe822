/*
 * Implements a templated WPF control that lets the user place and size a rectangle (the WidgetZone
 * part) inside a bounding area (the BoundZone part), and stores that placement in WidgetRect as
 * fractions of the area's inner size. UpdateWidgetZone turns WidgetRect into pixels. Mouse drags
 * move or resize WidgetZone directly in pixels, and on button release RecalcWidgetRect turns its
 * margin and actual size back into fractions and raises WidgetRectMoved. Moving keeps its start
 * state in _IsDragging, _DragStartPosition and _OldWidgetZonePosition, and resizing keeps it in
 * _DraggingResizeHandle, _ResizeDragStartPosition and _WidgetZoneRectBackup; each gesture
 * recomputes from that start state rather than adding steps. Template parts exist only after
 * OnApplyTemplate, so callbacks that run earlier cannot reach them, and OnApplyTemplate replays
 * every property setter.
 */
using Fenberia.Controls.Helpers;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Fenberia.Controls {

    /// <summary>
    /// Named parts looked up in OnApplyTemplate; a part the template lacks leaves its field null,
    /// and the methods that update visibility, tooltips and layout check for null before using a
    /// part.
    /// </summary>
    [TemplatePart(Name = WidgetZoneName, Type = typeof(Panel))]
    [TemplatePart(Name = BoundZoneName, Type = typeof(Panel))]
    [TemplatePart(Name = ResizeHandleGridName, Type = typeof(Grid))]
    [TemplatePart(Name = ResizeHandleTopName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = ResizeHandleBottomName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = ResizeHandleLeftName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = ResizeHandleRightName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = ResizeHandleLeftTopName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = ResizeHandleRightTopName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = ResizeHandleLeftBottomName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = ResizeHandleRightBottomName, Type = typeof(FrameworkElement))]
    [TemplateVisualState(GroupName = WidgetZoneStateGroupName, Name = WidgetZoneStateNameNormal)]
    [TemplateVisualState(GroupName = WidgetZoneStateGroupName, Name = WidgetZoneStateNameMouseOver)]
    [TemplateVisualState(GroupName = WidgetZoneStateGroupName, Name = WidgetZoneStateNamePressed)]
    [TemplateVisualState(GroupName = ControlEnabledStateGroupName, Name = ControlEnabledStateNameEnabled)]
    [TemplateVisualState(GroupName = ControlEnabledStateGroupName, Name = ControlEnabledStateNameDisabled)]
    public class WidgetPositionSelector : Control {
        /// <summary>
        /// Each name constant matches an element name in the control template, and the field beside
        /// it holds the element found under that name, assigned in OnApplyTemplate.
        /// </summary>
        internal const string WidgetZoneName = "WidgetZone";
        /// <summary>
        /// Its Margin.Left and Margin.Top are treated as its x and y inside the net area of
        /// BoundZone, and its Width and Height as its pixel size; UpdateWidgetZone, ApplyResizeDiff
        /// and the drag handlers all write it in that form.
        /// </summary>
        internal FrameworkElement WidgetZone;

        internal const string BoundZoneName = "BoundZone";
        /// <summary>
        /// The area that WidgetRect is relative to; GetNetBoundRect takes its actual size, less
        /// border thickness when it is a Border, as the 1×1 unit of WidgetRect.
        /// </summary>
        internal FrameworkElement BoundZone;

        internal const string ResizeHandleGridName = "ResizeHandleGrid";
        /// <summary>
        /// Shown only while IsSelected is true, by OnPostSelected; the handles inside it are
        /// further shown or collapsed according to ResizeMode.
        /// </summary>
        internal Grid ResizeHandleGrid;

        internal const string ResizeHandleTopName = "ResizeHandleTop";
        /// <summary>
        /// Pressing any of the eight handles starts a resize, and ApplyResizeDiff picks the rule by
        /// comparing the pressed element with these fields.
        /// </summary>
        internal FrameworkElement ResizeHandleTop;

        internal const string ResizeHandleBottomName = "ResizeHandleBottom";
        internal FrameworkElement ResizeHandleBottom;

        internal const string ResizeHandleLeftName = "ResizeHandleLeft";
        internal FrameworkElement ResizeHandleLeft;

        internal const string ResizeHandleRightName = "ResizeHandleRight";
        internal FrameworkElement ResizeHandleRight;

        internal const string ResizeHandleLeftTopName = "ResizeHandleLeftTop";
        internal FrameworkElement ResizeHandleLeftTop;

        internal const string ResizeHandleRightTopName = "ResizeHandleRightTop";
        internal FrameworkElement ResizeHandleRightTop;

        internal const string ResizeHandleLeftBottomName = "ResizeHandleLeftBottom";
        internal FrameworkElement ResizeHandleLeftBottom;

        internal const string ResizeHandleRightBottomName = "ResizeHandleRightBottom";
        internal FrameworkElement ResizeHandleRightBottom;

        #region visual states for resize handle

        /// <summary>
        /// Names passed to VisualStateManager.GoToState; the template's visual state groups have to
        /// use the same names for the transitions to take effect.
        /// </summary>
        internal const string WidgetZoneStateGroupName = "WidgetZoneStateGroup";
        internal const string WidgetZoneStateNameNormal = "Normal";
        internal const string WidgetZoneStateNameMouseOver = "MouseOver";
        internal const string WidgetZoneStateNamePressed = "Pressed";

        internal const string ControlEnabledStateGroupName = "ControlEnabledStateGroup";
        internal const string ControlEnabledStateNameEnabled = "Enabled";
        internal const string ControlEnabledStateNameDisabled = "Disabled";

        #endregion visual states for resize handle

        #region Properties

        #region IsSelected

        /// <summary>
        /// Plain backing field, not a dependency property, so IsSelected cannot be bound or styled
        /// as one and gives no change notice other than IsSelectedChanged.
        /// </summary>
        private bool _IsSelected = false;

        public event System.EventHandler IsSelectedChanged;
        private void RaiseIsSelectedChanged() {
            // Passes null as the event args, so handlers must not read them.
            IsSelectedChanged?.Invoke(this, null);
        }
        public bool IsSelected {
            get => _IsSelected;
            // OnPostSelected runs and IsSelectedChanged is raised on every assignment, even when
            // the value does not change.
            set {
                _IsSelected = value;
                OnPostSelected(value);
                RaiseIsSelectedChanged();
            }
        }
        #endregion IsSelected

        #region WidgetRect

        public Brush WidgetBackground {
            get => (Brush)GetValue(WidgetBackgroundProperty);
            set => SetValue(WidgetBackgroundProperty, value);
        }
        /// <summary>
        /// Beyond storing the value, this class does nothing when these three properties change;
        /// the defaults are a new White brush for each brush and a uniform thickness of 1.
        /// </summary>
        public static readonly DependencyProperty WidgetBackgroundProperty = DependencyProperty.Register("WidgetBackground", typeof(Brush), typeof(WidgetPositionSelector), new PropertyMetadata(new SolidColorBrush(Colors.White), OnWidgetBackgroundPropertyChanged));
        private static void OnWidgetBackgroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        }

        public Brush WidgetBorderBrush {
            get => (Brush)GetValue(WidgetBorderBrushProperty);
            set => SetValue(WidgetBorderBrushProperty, value);
        }
        public static readonly DependencyProperty WidgetBorderBrushProperty = DependencyProperty.Register("WidgetBorderBrush", typeof(Brush), typeof(WidgetPositionSelector), new PropertyMetadata(new SolidColorBrush(Colors.White), OnWidgetBorderBrushPropertyChanged));
        private static void OnWidgetBorderBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        }

        public Thickness WidgetBorderThickness {
            get => (Thickness)GetValue(WidgetBorderThicknessProperty);
            set => SetValue(WidgetBorderThicknessProperty, value);
        }
        public static readonly DependencyProperty WidgetBorderThicknessProperty = DependencyProperty.Register("WidgetBorderThickness", typeof(Thickness), typeof(WidgetPositionSelector), new PropertyMetadata(new Thickness(1), OnWidgetBorderThicknessPropertyChanged));
        private static void OnWidgetBorderThicknessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        }

        /// <summary>
        /// 表示部品の相対位置を表す矩形。
        /// </summary>
        public Rect WidgetRect {
            get => (Rect)GetValue(WidgetRectProperty);
            set => SetValue(WidgetRectProperty, value);
        }
        /// <summary>
        /// Fractions of the net bound area: X and Width scale with its width, Y and Height with its
        /// height, so the default (0.2, 0.2, 0.2, 0.2) in a 400×300 area puts the zone at (80, 60)
        /// with size 80×60. The callback runs only when the new Rect differs from the old one.
        /// </summary>
        public static readonly DependencyProperty WidgetRectProperty = DependencyProperty.Register("WidgetRect", typeof(Rect), typeof(WidgetPositionSelector), new PropertyMetadata(new Rect(0.2, 0.2, 0.2, 0.2), OnWidgetRectPropertyChanged));
        private static void OnWidgetRectPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var t = d as WidgetPositionSelector;
            if (t == null) {
                return;
            }

            // Also reached whenever RecalcWidgetRect, SetMinSize or SetMaxSize assign WidgetRect,
            // so each of those assignments lays WidgetZone out again from the fractions.
            t.SetWidgetRect((Rect)e.NewValue);
        }
        private void SetWidgetRect(Rect value) {
            UpdateWidgetZone(value);
        }
        #endregion WidgetRect

        /// <summary>
        /// 挿入位置部品の大きさを制限する矩形の最小値
        /// </summary>
        public Size MinSize {
            get => (Size)GetValue(MinSizeProperty);
            set => SetValue(MinSizeProperty, value);
        }
        /// <summary>
        /// Uses the same fractions as WidgetRect; the default 0.05 is 5% of each side of the net
        /// bound area.
        /// </summary>
        public static readonly DependencyProperty MinSizeProperty = DependencyProperty.Register("MinSize", typeof(Size), typeof(WidgetPositionSelector), new PropertyMetadata(new Size(0.05, 0.05), OnMinSizePropertyChanged));
        private static void OnMinSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var t = d as WidgetPositionSelector;
            if (t == null) {
                return;
            }

            t.SetMinSize((Size)e.NewValue);
        }
        /// <summary>
        /// 挿入位置部品の大きさを制限する矩形の最小値
        /// </summary>
        private void SetMinSize(Size value) {
            // Only grows the rect and never moves it: with WidgetRect width 0.03 and MinSize width
            // 0.05, the width becomes 0.05 and X stays put, while a width already above the
            // minimum is kept.
            double Width = Math.Max(value.Width, this.WidgetRect.Width);
            double Height = Math.Max(value.Height, this.WidgetRect.Height);
            this.WidgetRect = new Rect(this.WidgetRect.Location, new Size(Width, Height));
        }

        /// <summary>
        /// 挿入位置部品の大きさを制限する矩形の最大値
        /// </summary>
        public Size MaxSize {
            get => (Size)GetValue(MaxSizeProperty);
            set => SetValue(MaxSizeProperty, value);
        }
        /// <summary>
        /// The default (1.0, 1.0) is the whole area, so by default no limit applies beyond the area
        /// itself.
        /// </summary>
        public static readonly DependencyProperty MaxSizeProperty = DependencyProperty.Register("MaxSize", typeof(Size), typeof(WidgetPositionSelector), new PropertyMetadata(new Size(1.0, 1.0), OnMaxSizePropertyChanged));
        private static void OnMaxSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var t = d as WidgetPositionSelector;
            if (t == null) {
                return;
            }

            t.SetMaxSize((Size)e.NewValue);
        }
        /// <summary>
        /// 挿入位置部品の大きさを制限する矩形の最大値
        /// </summary>
        private void SetMaxSize(Size value) {
            // Mirror of SetMinSize that only shrinks: width 0.8 with MaxSize width 0.5 becomes
            // 0.5, position unchanged. Neither method checks the other bound, so if MinSize
            // exceeds MaxSize the one run last decides.
            double Width = Math.Min(value.Width, this.WidgetRect.Width);
            double Height = Math.Min(value.Height, this.WidgetRect.Height);
            this.WidgetRect = new Rect(this.WidgetRect.Location, new Size(Width, Height));
        }

        /// <summary>
        /// リサイズモード。リサイズが可能な向きを指示する。
        /// </summary>
        public WidgetResizeMode ResizeMode {
            get => (WidgetResizeMode)GetValue(ResizeModeProperty);
            set => SetValue(ResizeModeProperty, value);
        }
        /// <summary>
        /// The default is None, so no resize handle is visible until ResizeMode is set.
        /// </summary>
        public static readonly DependencyProperty ResizeModeProperty = DependencyProperty.Register("ResizeMode", typeof(WidgetResizeMode), typeof(WidgetPositionSelector), new PropertyMetadata(WidgetResizeMode.None, OnResizeModePropertyChanged));
        private static void OnResizeModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var t = d as WidgetPositionSelector;
            if (t == null) {
                return;
            }

            t.SetResizeMode((WidgetResizeMode)e.NewValue);
        }
        private void SetResizeMode(WidgetResizeMode value) {
            UpdateUIByResizeMode();
        }
        /// <summary>
        /// All shows every handle, Vertical only top and bottom, Horizontal only left and right,
        /// Diagonal only the four corners, and None or any other value hides all of them. The
        /// null-conditional calls let this run before the template exists; OnApplyTemplate calls it
        /// again once the handles are found. Collapsed handles take no mouse input, so they cannot
        /// start a resize.
        /// </summary>
        private void UpdateUIByResizeMode() {
            switch (this.ResizeMode) {
                case WidgetResizeMode.None:
                    this.ResizeHandleLeft?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleRight?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleTop?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleBottom?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleLeftTop?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleRightTop?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleLeftBottom?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleRightBottom?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    break;
                case WidgetResizeMode.All:
                    this.ResizeHandleLeft?.SetValue(UIElement.VisibilityProperty, Visibility.Visible);
                    this.ResizeHandleRight?.SetValue(UIElement.VisibilityProperty, Visibility.Visible);
                    this.ResizeHandleTop?.SetValue(UIElement.VisibilityProperty, Visibility.Visible);
                    this.ResizeHandleBottom?.SetValue(UIElement.VisibilityProperty, Visibility.Visible);
                    this.ResizeHandleLeftTop?.SetValue(UIElement.VisibilityProperty, Visibility.Visible);
                    this.ResizeHandleRightTop?.SetValue(UIElement.VisibilityProperty, Visibility.Visible);
                    this.ResizeHandleLeftBottom?.SetValue(UIElement.VisibilityProperty, Visibility.Visible);
                    this.ResizeHandleRightBottom?.SetValue(UIElement.VisibilityProperty, Visibility.Visible);
                    break;
                case WidgetResizeMode.Vertical:
                    this.ResizeHandleLeft?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleRight?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleTop?.SetValue(UIElement.VisibilityProperty, Visibility.Visible);
                    this.ResizeHandleBottom?.SetValue(UIElement.VisibilityProperty, Visibility.Visible);
                    this.ResizeHandleLeftTop?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleRightTop?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleLeftBottom?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleRightBottom?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    break;
                case WidgetResizeMode.Horizontal:
                    this.ResizeHandleLeft?.SetValue(UIElement.VisibilityProperty, Visibility.Visible);
                    this.ResizeHandleRight?.SetValue(UIElement.VisibilityProperty, Visibility.Visible);
                    this.ResizeHandleTop?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleBottom?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleLeftTop?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleRightTop?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleLeftBottom?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleRightBottom?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    break;
                case WidgetResizeMode.Diagonal:
                    this.ResizeHandleLeft?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleRight?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleTop?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleBottom?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleLeftTop?.SetValue(UIElement.VisibilityProperty, Visibility.Visible);
                    this.ResizeHandleRightTop?.SetValue(UIElement.VisibilityProperty, Visibility.Visible);
                    this.ResizeHandleLeftBottom?.SetValue(UIElement.VisibilityProperty, Visibility.Visible);
                    this.ResizeHandleRightBottom?.SetValue(UIElement.VisibilityProperty, Visibility.Visible);
                    break;
                default:
                    this.ResizeHandleLeft?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleRight?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleTop?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleBottom?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleLeftTop?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleRightTop?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleLeftBottom?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    this.ResizeHandleRightBottom?.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    break;
            }
        }

        /// <summary>
        /// アスペクト比を維持したままリサイズする。
        /// </summary>
        public bool KeepAspectRatio {
            get => (bool)GetValue(KeepAspectRatioProperty);
            set => SetValue(KeepAspectRatioProperty, value);
        }
        public static readonly DependencyProperty KeepAspectRatioProperty = DependencyProperty.Register("KeepAspectRatio", typeof(bool), typeof(WidgetPositionSelector), new PropertyMetadata(false, OnKeepAspectRatioPropertyChanged));
        private static void OnKeepAspectRatioPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var t = d as WidgetPositionSelector;
            if (t == null) {
                return;
            }

            t.SetKeepAspectRatio((bool)e.NewValue);
        }
        /// <summary>
        /// Does nothing; KeepAspectRatio is read inside ApplyResizeDiff on every corner-handle
        /// move, so a change takes effect at the next such call.
        /// </summary>
        private void SetKeepAspectRatio(bool value) {

        }

        /// <summary>
        /// ガイドのツールチップに表示するテキスト
        /// </summary>
        public string GuideTooltipText {
            get => (string)GetValue(GuideTooltipTextProperty);
            set => SetValue(GuideTooltipTextProperty, value);
        }
        /// <summary>
        /// Registered without a default, so it starts null.
        /// </summary>
        public static readonly DependencyProperty GuideTooltipTextProperty = DependencyProperty.Register("GuideTooltipText", typeof(string), typeof(WidgetPositionSelector), new PropertyMetadata(OnGuideTooltipTextPropertyChanged));
        private static void OnGuideTooltipTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var t = d as WidgetPositionSelector;
            if (t == null) {
                return;
            }

            t.SetGuideTooltipText((string)e.NewValue);
        }
        private void SetGuideTooltipText(string value) {
            UpdateGuideTooltips();
        }
        /// <summary>
        /// Picks GuideTooltipText while enabled and DisabledGuideTooltipText while disabled. A null
        /// or string ToolTip is replaced outright. A ToolTip object keeps its instance and gets
        /// only new Content. A ToolTip of any other type is left unchanged. The IsEnabledChanged
        /// handler calls this again so the text follows the enabled state.
        /// </summary>
        private void UpdateGuideTooltips() {
            if (this.WidgetZone == null) {
                return;
            }

            var tooltip = this.IsEnabled ? this.GuideTooltipText : this.DisabledGuideTooltipText;

            if (this.WidgetZone.ToolTip is null || this.WidgetZone.ToolTip is string) {
                this.WidgetZone.ToolTip = tooltip;
            } else if (this.WidgetZone.ToolTip is ToolTip tt) {
                tt.Content = tooltip;
            }
        }

        /// <summary>
        /// コントロールが使用不可能であるときにガイドのツールチップに表示するテキスト
        /// </summary>
        public string DisabledGuideTooltipText {
            get => (string)GetValue(DisabledGuideTooltipTextProperty);
            set => SetValue(DisabledGuideTooltipTextProperty, value);
        }
        /// <summary>
        /// Also starts null; while it is null or empty, SetDisabledGuideTooltipText switches
        /// ShowOnDisabled off.
        /// </summary>
        public static readonly DependencyProperty DisabledGuideTooltipTextProperty = DependencyProperty.Register("DisabledGuideTooltipText", typeof(string), typeof(WidgetPositionSelector), new PropertyMetadata(OnDisabledGuideTooltipTextPropertyChanged));
        private static void OnDisabledGuideTooltipTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var t = d as WidgetPositionSelector;
            if (t == null) {
                return;
            }

            t.SetDisabledGuideTooltipText((string)e.NewValue);
        }
        private void SetDisabledGuideTooltipText(string value) {
            if (this.WidgetZone != null) {
                // ShowOnDisabled is switched on only when there is text to show; without it the
                // tooltip service opens no tooltip for a disabled element, so the disabled text
                // would never appear.
                bool showOnDisabled = !string.IsNullOrEmpty(value);
                this.WidgetZone.SetValue(ToolTipService.ShowOnDisabledProperty, showOnDisabled);
            }
            UpdateGuideTooltips();
        }

        /// <summary>
        /// リサイズを開始した場合のサイズ操作用ツールチップに表示する説明
        /// </summary>
        public string ResizingGuideTooltipText {
            get => (string)GetValue(ResizingGuideTooltipTextProperty);
            set => SetValue(ResizingGuideTooltipTextProperty, value);
        }
        /// <summary>
        /// Applied to the resize handles, not to WidgetZone, and the same whether the control is
        /// enabled or not.
        /// </summary>
        public static readonly DependencyProperty ResizingGuideTooltipTextProperty = DependencyProperty.Register("ResizingGuideTooltipText", typeof(string), typeof(WidgetPositionSelector), new PropertyMetadata(OnResizingGuideTooltipTextPropertyChanged));
        private static void OnResizingGuideTooltipTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var t = d as WidgetPositionSelector;
            if (t == null) {
                return;
            }

            t.SetResizingGuideTooltipText((string)e.NewValue);
        }
        /// <summary>
        /// Sets the same text on all eight handles, whether visible or not; handles missing from
        /// the template are skipped. Unlike UpdateGuideTooltips, this replaces any ToolTip object
        /// already on a handle.
        /// </summary>
        private void SetResizingGuideTooltipText(string value) {
            UpdateResizingGuideTooltipText(ResizeHandleTop, value);
            UpdateResizingGuideTooltipText(ResizeHandleBottom, value);
            UpdateResizingGuideTooltipText(ResizeHandleLeft, value);
            UpdateResizingGuideTooltipText(ResizeHandleRight, value);
            UpdateResizingGuideTooltipText(ResizeHandleLeftTop, value);
            UpdateResizingGuideTooltipText(ResizeHandleLeftBottom, value);
            UpdateResizingGuideTooltipText(ResizeHandleRightTop, value);
            UpdateResizingGuideTooltipText(ResizeHandleRightBottom, value);
        }
        private void UpdateResizingGuideTooltipText(FrameworkElement resizeHandle, string tooltip) {
            if (resizeHandle == null) {
                return;
            }
            resizeHandle.ToolTip = tooltip;
        }
        #region events

        /// <summary>
        /// Raised after a move or resize ends, once RecalcWidgetRect has written the new fractions
        /// into WidgetRect, so handlers read the final value; setting WidgetRect from code does not
        /// raise it.
        /// </summary>
        public event EventHandler WidgetRectMoved;
        private void RaiseWidgetRectMoved() {
            WidgetRectMoved?.Invoke(this, null);
        }

        #endregion events

        #endregion Properties

        /// <summary>
        /// Points DefaultStyleKey at this type, so WPF looks up the default style, and with it the
        /// template, keyed by WidgetPositionSelector in the theme resources.
        /// </summary>
        static WidgetPositionSelector() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WidgetPositionSelector),
                 new FrameworkPropertyMetadata(typeof(WidgetPositionSelector)));
        }

        /// <summary>
        /// SizeChanged keeps the pixel layout in step with WidgetRect when the control is resized,
        /// and PreviewKeyDown sees Escape before the child elements get it.
        /// </summary>
        public WidgetPositionSelector() {
            this.SizeChanged += WidgetPositionSelector_SizeChanged;
            this.IsEnabledChanged += WidgetPositionSelector_IsEnabledChanged;

            this.PreviewKeyDown += OnPreviewKeyDown;
        }
        /// <summary>
        /// Pixel rect of WidgetZone taken when a resize handle is pressed; every ApplyResizeDiff
        /// call during that drag starts from it, so successive moves replace each other rather than
        /// add up.
        /// </summary>
        private Rect _WidgetZoneRectBackup;

        /// <summary>
        /// Clears the selection only when something is selected, and only then marks the key
        /// handled, so Escape still reaches other handlers when nothing is selected.
        /// </summary>
        private void OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            if (e.Key == System.Windows.Input.Key.Escape) {
                if (IsSelected) {
                    IsSelected = false;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Disabling deselects, which collapses the resize handles; enabling again does not restore
        /// the selection.
        /// </summary>
        private void WidgetPositionSelector_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (this.IsEnabled == false) {
                IsSelected = false;
            }
            UpdateGuideTooltips();
        }

        private void WidgetPositionSelector_SizeChanged(object sender, SizeChangedEventArgs e) {
            // Skipped while the control has zero width or height. Because WidgetRect stays fixed,
            // a rect of width 0.5 becomes 200 px at a 400 px net width and 300 px at 600.
            if (this.ActualHeight == 0 || this.ActualWidth == 0) {
                return;
            }

            UpdateWidgetZone(WidgetRect);
        }

        #region borders event

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            // Starts in Normal with no transition, then sets the enabled state group to match
            // IsEnabled.
            VisualStateManager.GoToState(this, WidgetZoneStateNameNormal, false);
            UpdateControlEnabledState();

            // enabled state
            this.IsEnabledChanged += (s, args) => {
                // Keeps the Enabled/Disabled visual state in step with IsEnabled; the handler
                // attached in the constructor takes care of selection and tooltips.
                UpdateControlEnabledState();
            };

            BoundZone = GetTemplateChild(BoundZoneName) as FrameworkElement;
            if (BoundZone != null) {
                // Any change in BoundZone's size refreshes MinPhysicalSize and MaxPhysicalSize,
                // which only the aspect-ratio corner resize reads.
                BoundZone.SizeChanged += BoundZone_SizeChanged;
            }

            WidgetZone = GetTemplateChild(WidgetZoneName) as FrameworkElement;
            if (WidgetZone != null) {
                // The drag handlers are attached before the selection handlers below, and WPF runs
                // the handlers of one event in the order they were added, so on release
                // FeOnMouseLeftButtonUp finishes the move before the selection handler reads
                // _IsDragged.
                EnableDragAndDrop(WidgetZone);
                WidgetZone.MouseEnter += (s, args) => {
                    VisualStateManager.GoToState(this, WidgetZoneStateNameMouseOver, true);
                };
                WidgetZone.MouseLeftButtonDown += (s, args) => {
                    VisualStateManager.GoToState(this, WidgetZoneStateNamePressed, true);
                };
                WidgetZone.MouseLeftButtonUp += (s, args) => {
                    VisualStateManager.GoToState(this, WidgetZoneStateNameNormal, true);

                    // When the user didn't drag and drop, toggle
                    // When the user apends some operation it's to be selected
                    if (_IsDragged == false) {
                        // _IsDragged is set only in Fe_MouseMove, and only when both offsets are
                        // non-zero, so a press and release with movement straight along one axis
                        // still counts as a click and toggles.
                        IsSelected = (IsSelected == false);
                    } else {
                        IsSelected = true;
                    }
                    _IsDragged= false;
                };
                WidgetZone.MouseLeave += (s, args) => {
                    VisualStateManager.GoToState(this, WidgetZoneStateNameNormal, true);
                };
            }

            // Each handle gets the same three mouse handlers; which side is resized is decided
            // later from the sender, not here.
            ResizeHandleGrid = GetTemplateChild(ResizeHandleGridName) as Grid;
            ResizeHandleTop = GetTemplateChild(ResizeHandleTopName) as FrameworkElement;
            LinkResizeEvents(ResizeHandleTop);
            ResizeHandleBottom = GetTemplateChild(ResizeHandleBottomName) as FrameworkElement;
            LinkResizeEvents(ResizeHandleBottom);
            ResizeHandleLeft = GetTemplateChild(ResizeHandleLeftName) as FrameworkElement;
            LinkResizeEvents(ResizeHandleLeft);
            ResizeHandleRight = GetTemplateChild(ResizeHandleRightName) as FrameworkElement;
            LinkResizeEvents(ResizeHandleRight);
            ResizeHandleLeftTop = GetTemplateChild(ResizeHandleLeftTopName) as FrameworkElement;
            LinkResizeEvents(ResizeHandleLeftTop);
            ResizeHandleRightTop = GetTemplateChild(ResizeHandleRightTopName) as FrameworkElement;
            LinkResizeEvents(ResizeHandleRightTop);
            ResizeHandleLeftBottom = GetTemplateChild(ResizeHandleLeftBottomName) as FrameworkElement;
            LinkResizeEvents(ResizeHandleLeftBottom);
            ResizeHandleRightBottom = GetTemplateChild(ResizeHandleRightBottomName) as FrameworkElement;
            LinkResizeEvents(ResizeHandleRightBottom);

            // Replays every property setter now that the parts exist. If BoundZone has not been
            // laid out yet, the net area is empty and WidgetZone gets zero size until the
            // control's SizeChanged handler lays it out again. SetMinSize and SetMaxSize may
            // assign WidgetRect, which runs UpdateWidgetZone once more through its callback.
            SetWidgetRect(WidgetRect);
            SetMinSize(MinSize);
            SetMaxSize(MaxSize);
            SetResizeMode(ResizeMode);
            SetKeepAspectRatio(KeepAspectRatio);
            OnPostSelected(IsSelected);
            SetGuideTooltipText(GuideTooltipText);
            SetDisabledGuideTooltipText(DisabledGuideTooltipText);
            SetResizingGuideTooltipText(ResizingGuideTooltipText);
        }

        private void BoundZone_SizeChanged(object sender, SizeChangedEventArgs e) {
            // MinPhysicalSize and MaxPhysicalSize are refreshed only here, so they follow
            // BoundZone's last reported size and stay 0×0 before its first SizeChanged unless they
            // are set from outside.
            UpdateMinMaxPhysicalSize();
        }

        private void LinkResizeEvents(FrameworkElement resizeHandle) {
            if (resizeHandle == null) {
                return;
            }

            resizeHandle.MouseLeftButtonDown += ResizeHandle_MouseLeftButtonDown;
            resizeHandle.MouseMove += ResizeHandle_MouseMove;
            resizeHandle.MouseLeftButtonUp += ResizeHandle_MouseLeftButtonUp;
        }

        private void ResizeHandle_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // Marked handled before the check, so a release over a handle is not passed on as
            // unhandled even when no resize was started.
            e.Handled = true;
            if (_DraggingResizeHandle == null) {
                return;
            }

            // Applies the final offset once more so the layout matches the release point, then
            // stops capture and clears _DraggingResizeHandle, which ends the resize for the move
            // handler.
            var pos = e.GetPosition(this);
            var diff = pos - _ResizeDragStartPosition;
            ApplyResizeDiff(diff);

            if (_DraggingResizeHandle != null) {
                _DraggingResizeHandle.ReleaseMouseCapture();
            }

            _DraggingResizeHandle = null;

            // WidgetRect is updated from the pixel layout only now; during the drag it keeps its
            // value from before the press.
            RecalcWidgetRect();
            RaiseWidgetRectMoved();
        }

        private void ResizeHandle_MouseMove(object sender, MouseEventArgs e) {
            // Because the press handler captured the mouse, moves keep arriving from the pressed
            // handle even outside its bounds; without a handle press, moves are left unhandled.
            if (_DraggingResizeHandle == null) {
                return;
            }
            e.Handled = true;

            var pos = e.GetPosition(this);

            // The offset is always measured from the press point, not from the last move, and is
            // applied to _WidgetZoneRectBackup, so a 30 px drag to the right gives the same width
            // however many steps it arrives in.
            var diff = pos - _ResizeDragStartPosition;
            ApplyResizeDiff(diff);
        }

        /// <summary>
        /// Applies the minimum first and the maximum last, so the maximum wins if the two cross:
        /// CutWithMinMax(500, 20, 400) is 400, and CutWithMinMax(5, 20, 400) is 20.
        /// </summary>
        private double CutWithMinMax(double value, double min, double max) {
            return Math.Min(Math.Max(value, min), max);
        }

        /// <summary>
        /// MinSize and MaxSize in pixels, rounded, set by UpdateMinMaxPhysicalSize; the
        /// aspect-ratio corner resize passes these to BoundKeeper, while the other branches work
        /// out unrounded limits themselves.
        /// </summary>
        public Size MinPhysicalSize { get; set; }

        public Size MaxPhysicalSize { get; set; }

        private void UpdateMinMaxPhysicalSize() {
            var netBoundRect = GetNetBoundRect();
            var netWidth = netBoundRect.Width;
            var netHeight = netBoundRect.Height;

            // Multiplies each fraction by the net area and rounds to whole pixels: MinSize 0.05 in
            // a 400×300 net area gives 20×15.
            MinPhysicalSize = new Size(
                Math.Round(MinSize.Width * netWidth),
                Math.Round(MinSize.Height * netHeight)
                );
            MaxPhysicalSize = new Size(
                Math.Round(MaxSize.Width * netWidth),
                Math.Round(MaxSize.Height * netHeight)
                );
        }

        /// <summary>
        /// Builds the resized pixel rect from _WidgetZoneRectBackup and the offset since the press,
        /// and writes it straight to WidgetZone. The size limits are MinSize and MaxSize scaled to
        /// the net area: 0.05 and 1.0 in a 400×300 area give 20×15 to 400×300. The edge opposite
        /// the dragged one stays fixed, and the moving edge is held inside the net area.
        /// </summary>
        private void ApplyResizeDiff(System.Windows.Vector diff) {
            // Returns when no resize is in progress or when the offset is zero, for example on a
            // press and release on a handle without moving.
            if (_DraggingResizeHandle == null || (diff.X == 0 && diff.Y == 0)) {
                return;
            }

            var netBoundRect = GetNetBoundRect();
            var minSize = new Size(MinSize.Width * netBoundRect.Width, MinSize.Height * netBoundRect.Height);
            var maxSize = new Size(MaxSize.Width * netBoundRect.Width, MaxSize.Height * netBoundRect.Height);

            // Rect is a struct, so this is a copy, and any field a branch does not assign keeps
            // its value from the press.
            var rectDiffWidgetZone = _WidgetZoneRectBackup; // XやY座標の補正値が入る
            // Bottom example: backup Y 100, height 60, dragged 200 px down in a 300 px tall area;
            // 260 passes the 15 to 300 limit, then is cut to 300 - 100 = 200 so the lower edge
            // stops at the bottom of the area.
            if (_DraggingResizeHandle == ResizeHandleBottom) {
                // Bottomの高さを制御するのはカレントサイズ。
                rectDiffWidgetZone.Height = CutWithMinMax(_WidgetZoneRectBackup.Height + diff.Y, minSize.Height, maxSize.Height);

                // 高さによって座標は変化しないが、選択部品の高さが親要素の空白部分を超えないように最大値でクリップ
                rectDiffWidgetZone.Height = Math.Min(rectDiffWidgetZone.Height, netBoundRect.Height - rectDiffWidgetZone.Y);
            } else if (_DraggingResizeHandle == ResizeHandleTop) {
                // Topもカレントサイズ。
                rectDiffWidgetZone.Height = CutWithMinMax(_WidgetZoneRectBackup.Height - diff.Y, minSize.Height, maxSize.Height);

                // 選択部品の高さが親要素の空白部分を超えないように、所属矩形の下辺でクリップ
                rectDiffWidgetZone.Height = Math.Min(rectDiffWidgetZone.Height, _WidgetZoneRectBackup.Top + _WidgetZoneRectBackup.Height);

                // Y方向に選択部品のサイズが変化したら、基準点となるY座標も連動して動くようにする
                var diffHeightThisWidget = rectDiffWidgetZone.Height - _WidgetZoneRectBackup.Height;
                // Example: backup Y 100, height 60, dragged 150 px up; the height 210 is cut to
                // 100 + 60 = 160, so Y becomes 100 - (160 - 60) = 0 and the bottom edge stays at
                // 160.
                rectDiffWidgetZone.Y = _WidgetZoneRectBackup.Top - diffHeightThisWidget;
            } else if (_DraggingResizeHandle == ResizeHandleLeft) {
                // Leftの幅を制御するのはカレントサイズ。
                rectDiffWidgetZone.Width = CutWithMinMax(_WidgetZoneRectBackup.Width - diff.X, minSize.Width, maxSize.Width);
                //  コントロールのサイズが変わっても右端を基準に動く
                rectDiffWidgetZone.Width = Math.Min(rectDiffWidgetZone.Width, _WidgetZoneRectBackup.Right);

                // Xの基準点はカレントX。リサイズに伴って、左辺もドラッグされた左辺と共に移動する。
                // As with Top, the right edge stays fixed and X moves by as much as the width grew.
                rectDiffWidgetZone.X = _WidgetZoneRectBackup.Right - rectDiffWidgetZone.Width;
            } else if (_DraggingResizeHandle == ResizeHandleRight) {
                // Rightの幅を制御するのはカレントサイズ。
                rectDiffWidgetZone.Width = CutWithMinMax(_WidgetZoneRectBackup.Width + diff.X, minSize.Width, maxSize.Width);
                // X keeps its backup value here, so the width is capped at the space to its right:
                // X 300 in a 400 px area allows at most 100 px.
                rectDiffWidgetZone.Width = Math.Min(rectDiffWidgetZone.Width, netBoundRect.Width - rectDiffWidgetZone.X);

                // Xの基準点はカレントX
            } else if (_DraggingResizeHandle == ResizeHandleLeftTop) {
                // With KeepAspectRatio, the whole corner result comes from
                // BoundKeeper.ResizeKeepingAspectRatio, given this handle's AnchorPoint and the
                // rounded MinPhysicalSize and MaxPhysicalSize rather than the local minSize and
                // maxSize.
                if (KeepAspectRatio) {
                    rectDiffWidgetZone = BoundKeeper.ResizeKeepingAspectRatio(this._WidgetZoneRectBackup, netBoundRect, MinPhysicalSize, MaxPhysicalSize, AnchorPoint.LeftTop, diff);
                } else {
                    // 幅・高さの制御はカレントサイズを制御する。
                    // Each side is held as the Left, Right, Top and Bottom branches hold it.
                    rectDiffWidgetZone.Width = Math.Min(CutWithMinMax(_WidgetZoneRectBackup.Width - diff.X, minSize.Width, maxSize.Width), _WidgetZoneRectBackup.Right);
                    rectDiffWidgetZone.Height = Math.Min(CutWithMinMax(_WidgetZoneRectBackup.Height - diff.Y, minSize.Height, maxSize.Height), _WidgetZoneRectBackup.Bottom);

                    // XとYは座標のダイレクト操作。動きは等速。
                    rectDiffWidgetZone.X = _WidgetZoneRectBackup.Right - rectDiffWidgetZone.Width;
                    rectDiffWidgetZone.Y = _WidgetZoneRectBackup.Bottom - rectDiffWidgetZone.Height;
                }
            } else if (_DraggingResizeHandle == ResizeHandleRightTop) {
                // RightTop without KeepAspectRatio: the width follows the Right rule and the
                // height follows the Top rule, so X keeps its backup value and only Y moves.
                if (KeepAspectRatio) {
                    rectDiffWidgetZone = BoundKeeper.ResizeKeepingAspectRatio(this._WidgetZoneRectBackup, netBoundRect, MinPhysicalSize, MaxPhysicalSize, AnchorPoint.RightTop, diff);
                } else {
                    // 幅・高さの制御はカレントサイズを制御する。
                    rectDiffWidgetZone.Width = Math.Min(CutWithMinMax(_WidgetZoneRectBackup.Width + diff.X, minSize.Width, maxSize.Width), netBoundRect.Width - rectDiffWidgetZone.X);
                    rectDiffWidgetZone.Height = Math.Min(CutWithMinMax(_WidgetZoneRectBackup.Height - diff.Y, minSize.Height, maxSize.Height), _WidgetZoneRectBackup.Bottom);

                    // Y座標のダイレクト操作。動きは等速。
                    rectDiffWidgetZone.Y = _WidgetZoneRectBackup.Bottom - rectDiffWidgetZone.Height;
                }
            } else if (_DraggingResizeHandle == ResizeHandleLeftBottom) {
                // LeftBottom without KeepAspectRatio: the width follows the Left rule and the
                // height follows the Bottom rule, so only X moves.
                if (KeepAspectRatio) {
                    rectDiffWidgetZone = BoundKeeper.ResizeKeepingAspectRatio(this._WidgetZoneRectBackup, netBoundRect, MinPhysicalSize, MaxPhysicalSize, AnchorPoint.LeftBottom, diff);
                } else {
                    // 幅・高さの制御はカレントサイズを制御する。
                    rectDiffWidgetZone.Width = Math.Min(CutWithMinMax(_WidgetZoneRectBackup.Width - diff.X, minSize.Width, maxSize.Width), _WidgetZoneRectBackup.Right);
                    rectDiffWidgetZone.Height = Math.Min(CutWithMinMax(_WidgetZoneRectBackup.Height + diff.Y, minSize.Height, maxSize.Height), netBoundRect.Height - rectDiffWidgetZone.Y);

                    // X座標のダイレクト操作。動きは等速。
                    rectDiffWidgetZone.X = _WidgetZoneRectBackup.Right - rectDiffWidgetZone.Width;
                }
            } else if (_DraggingResizeHandle == ResizeHandleRightBottom) {
                // RightBottom without KeepAspectRatio: the Right and Bottom rules, so X and Y both
                // keep their backup values and the top-left corner stays in place.
                if (KeepAspectRatio) {
                    rectDiffWidgetZone = BoundKeeper.ResizeKeepingAspectRatio(this._WidgetZoneRectBackup, netBoundRect, MinPhysicalSize, MaxPhysicalSize, AnchorPoint.RightBottom, diff);
                } else {
                    // 幅・高さの制御はカレントサイズを制御する。
                    rectDiffWidgetZone.Width = Math.Min(CutWithMinMax(_WidgetZoneRectBackup.Width + diff.X, minSize.Width, maxSize.Width), netBoundRect.Width - rectDiffWidgetZone.X);
                    rectDiffWidgetZone.Height = Math.Min(CutWithMinMax(_WidgetZoneRectBackup.Height + diff.Y, minSize.Height, maxSize.Height), netBoundRect.Height - rectDiffWidgetZone.Y);
                }
            }

            // Written in the margin form that GetWidgetZoneRect and RecalcWidgetRect read back;
            // the right and bottom margins stay 0.
            WidgetZone.Width = rectDiffWidgetZone.Width;
            WidgetZone.Height = rectDiffWidgetZone.Height;
            WidgetZone.Margin = new Thickness(rectDiffWidgetZone.Left, rectDiffWidgetZone.Top, 0, 0);
        }

        /// <summary>
        /// Uses ActualWidth and ActualHeight rather than Width and Height, so the result reflects
        /// the last completed layout of WidgetZone.
        /// </summary>
        private Rect GetWidgetZoneRect() {
            return new Rect(
                new Point(WidgetZone.Margin.Left, WidgetZone.Margin.Top),
                new Size(WidgetZone.ActualWidth, WidgetZone.ActualHeight));
        }

        /// <summary>
        /// Records the start state that ApplyResizeDiff works from: the pixel rect, the pressed
        /// handle and the press point relative to this control. Capturing the mouse keeps move and
        /// release events coming to this handle when the pointer leaves it.
        /// </summary>
        private void ResizeHandle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            e.Handled = true;
            _WidgetZoneRectBackup = GetWidgetZoneRect();

            _DraggingResizeHandle = sender as FrameworkElement;

            var pos = e.GetPosition(this);
            _ResizeDragStartPosition = pos;
            if (_DraggingResizeHandle != null) {
                _DraggingResizeHandle.CaptureMouse();
            }
        }

        /// <summary>
        /// While selected, the resize handles are shown and the control asks for keyboard focus,
        /// which lets the PreviewKeyDown handler see an Escape pressed while the control is
        /// selected.
        /// </summary>
        private void OnPostSelected(bool selected) {
            if (ResizeHandleGrid != null) {
                ResizeHandleGrid.Visibility = selected ? Visibility.Visible : Visibility.Collapsed;
            }
            if (selected) {
                this.Focus();
            }
        }

        /// <summary>
        /// Passes false for transitions, so the switch between Enabled and Disabled is immediate.
        /// </summary>
        private void UpdateControlEnabledState() {
            if (this.IsEnabled == true) {
                VisualStateManager.GoToState(this, ControlEnabledStateNameEnabled, false);
            }
            else {
                VisualStateManager.GoToState(this, ControlEnabledStateNameDisabled, false);
            }
        }

        #endregion borders event

        #region drag&drop

        private void EnableDragAndDrop(FrameworkElement fe) {
            fe.MouseLeftButtonDown += Fe_MouseLeftButtonDown;
            fe.MouseMove += Fe_MouseMove;
            fe.MouseLeftButtonUp += FeOnMouseLeftButtonUp;
        }

        private void FeOnMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // A release without a press on the zone, such as one pressed outside it, moves nothing.
            if (_IsDragging == false) {
                return;
            }

            // Like the press point, this position is taken relative to the root with
            // GetPosition(null), so both are in the same frame. The new left is the margin at the
            // press plus the offset: margin 80 and a pointer 40 px to the right propose 120, and
            // BoundKeeper.KeepIn may adjust that against the net area.
            var pos = e.GetPosition(null);
            double xDiff = pos.X - _DragStartPosition.X;
            double yDiff = pos.Y - _DragStartPosition.Y;

            double xNew = _OldWidgetZonePosition.X + xDiff;
            double yNew = _OldWidgetZonePosition.Y + yDiff;

            var proposeRect = new Rect(new Point(xNew, yNew), new Size(WidgetZone.ActualWidth, WidgetZone.ActualHeight));
            var correctRect = BoundKeeper.KeepIn(GetNetBoundRect(), proposeRect);
            WidgetZone.Margin = new Thickness(correctRect.Left, correctRect.Top, 0, 0);

            // Releases the capture taken in Fe_MouseLeftButtonDown, then turns the final pixel
            // placement into WidgetRect and raises WidgetRectMoved.
            WidgetZone.ReleaseMouseCapture();

            RecalcWidgetRect();
            RaiseWidgetRectMoved();

            // Only _IsDragging is cleared here; _IsDragged is left for the selection handler,
            // which runs after this one.
            _IsDragging = false;
        }

        /// <summary>
        /// Turns WidgetZone's margin and actual size into fractions of the net area: margin left
        /// 100 and actual width 80 in a 400 px wide area give X 0.25 and Width 0.2. A net area of
        /// zero width or height leaves WidgetRect unchanged rather than producing infinite or NaN
        /// fractions.
        /// </summary>
        private void RecalcWidgetRect() {
            var rect = GetNetBoundRect();
            if (rect.Width == 0 || rect.Height == 0) {
                return;
            }

            double x = WidgetZone.Margin.Left / rect.Width;
            double y = WidgetZone.Margin.Top / rect.Height;
            double width = WidgetZone.ActualWidth / rect.Width;
            double height = WidgetZone.ActualHeight / rect.Height;

            // The WidgetRect callback then runs UpdateWidgetZone, which turns these fractions back
            // into pixels.
            WidgetRect = new Rect(x, y, width, height);
        }

        private void Fe_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Cleared on every press so that an earlier gesture cannot mark this one as a drag.
            _IsDragged = false;

            if (e.LeftButton == MouseButtonState.Pressed) {
                _IsDragging = true;
                // The press point and the zone's current margin let Fe_MouseMove place the zone at
                // margin plus offset, and the capture keeps moves coming while the pointer is
                // outside the zone.
                _DragStartPosition = e.GetPosition(null);
                _OldWidgetZonePosition = new Point(WidgetZone.Margin.Left, WidgetZone.Margin.Top);

                WidgetZone.CaptureMouse();
            }
        }

        /// <summary>
        /// Returns the inner area of BoundZone with its origin at (0, 0), the origin that
        /// WidgetZone's margin is measured from; a Border of 402×302 with thickness 1 on every side
        /// gives 400×300. Gives 0×0 when BoundZone is missing or has no size; RecalcWidgetRect then
        /// skips its update, while UpdateWidgetZone produces a zero-size zone.
        /// </summary>
        private Rect GetNetBoundRect() {
            if (BoundZone == null) {
                return new Rect();
            }

            var w = BoundZone.ActualWidth;
            var h = BoundZone.ActualHeight;
            if (w == 0 || h == 0) {
                return new Rect();
            }

            if ((BoundZone is Border) == true) {
                var border = BoundZone as Border;
                w -= border.BorderThickness.Left + border.BorderThickness.Right;
                h -= border.BorderThickness.Top + border.BorderThickness.Bottom;
            }

            return new Rect(new Point(0, 0), new Size(w, h));
        }

        private void Fe_MouseMove(object sender, MouseEventArgs e) {
            if (_IsDragging == false) {
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed) {
                var pos = e.GetPosition(null);
                var xDiff = pos.X - _DragStartPosition.X;
                var yDiff = pos.Y - _DragStartPosition.Y;

                // Marks the gesture as a drag only once the pointer is off the press point on both
                // axes at the same moment.
                if (xDiff != 0 && yDiff != 0 && _IsDragged == false) {
                    _IsDragged = true;
                }

                // Every move places the zone from the margin at the press, not from its current
                // margin, so an adjusted position does not carry over into the next move.
                var xNew = this._OldWidgetZonePosition.X + xDiff;
                var yNew = this._OldWidgetZonePosition.Y + yDiff;

                var proposeRect = new Rect(new Point(xNew, yNew), new Size(WidgetZone.ActualWidth, WidgetZone.ActualHeight));
                var correctRect = BoundKeeper.KeepIn(GetNetBoundRect(), proposeRect);
                WidgetZone.Margin = new Thickness(correctRect.Left, correctRect.Top, 0, 0);
            }

            // While _IsDragging is set, every move is marked handled, including one that arrives
            // with the button already up.
            e.Handled = true;
        }
        /// <summary>
        /// _IsDragging covers the time from press to release of a move gesture; _IsDragged records
        /// whether that gesture really moved, and the selection handler set up in OnApplyTemplate
        /// reads it.
        /// </summary>
        private bool _IsDragging = false;
        private bool _IsDragged = false;
        #endregion drag&drop

        #region API

        /// <summary>
        /// Turns fractions into pixels: WidgetRect first goes through BoundKeeper.KeepIn with the
        /// unit rect (0, 0, 1, 1), then each component is multiplied by the net area. For a rect
        /// that KeepIn leaves as it is, (0.5, 0.25, 0.25, 0.5) in 400×200 gives margin (200, 50)
        /// and size 100×100. Does nothing until both BoundZone and WidgetZone have been found.
        /// </summary>
        private void UpdateWidgetZone(Rect rect) {
            if (BoundZone == null || WidgetZone == null) {
                return;
            }
            rect = BoundKeeper.KeepIn(new Rect(0, 0, 1, 1), rect);

            var netBoundRect = GetNetBoundRect();

            double x = netBoundRect.Width * rect.X;
            double y = netBoundRect.Height * rect.Y;
            double width = netBoundRect.Width * rect.Width;
            double height = netBoundRect.Height * rect.Height;

            WidgetZone.Width = width;
            WidgetZone.Height = height;
            WidgetZone.Margin = new Thickness(x, y, 0, 0);
        }

        /// <summary>
        /// Non-null only between a handle press and its release; ResizeHandle_MouseMove and
        /// ApplyResizeDiff treat null as no resize in progress, and the element it holds decides
        /// which resize rule applies.
        /// </summary>
        private FrameworkElement _DraggingResizeHandle;
        /// <summary>
        /// Relative to the root (GetPosition(null)), whereas _ResizeDragStartPosition is relative
        /// to this control; each is compared only with positions taken the same way.
        /// </summary>
        private Point _DragStartPosition;
        /// <summary>
        /// WidgetZone's left and top margin at the moment of the move press; each move and the
        /// release add the pointer offset to it.
        /// </summary>
        private Point _OldWidgetZonePosition;
        private Point _ResizeDragStartPosition;

        #endregion API
    }
}
