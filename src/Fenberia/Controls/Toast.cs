namespace Fenberia.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using NCLog;

    /// <summary>
    /// Toast
    /// </summary>
    [TemplatePart(Name = LayoutRootName, Type = typeof(FrameworkElement))]
    public class Toast : Control
    {
        /// <summary>
        /// Toast Layout Root Element
        /// </summary>
        internal const string LayoutRootName = "LayoutRoot";

        /// <summary>
        /// When the Toast Appears, this storyboard will start.
        /// </summary>
        private Storyboard ToastAppearStoryboard;

        /// <summary>
        /// Layout Root of the Toast.
        /// </summary>
        internal FrameworkElement LayoutRoot;

        /// <summary>
        /// A dependency property used as the backing store for the Message property.
        /// This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty MessageProperty;

        /// <summary>
        /// Message on Toast
        /// </summary>
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// Called when the Message DateDependencyProperty Value has changed.
        /// </summary>
        /// <param name="d">The DependencyObject on which
        /// the property has changed value.</param>
        private static void OnMessagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Toast toast = d as Toast;
            if (toast == null)
            {
                return;
            }

            toast.SetMessage((string)(e.NewValue));
        }

        /// <summary>
        /// Set the Message of Toast.
        /// </summary>
        private void SetMessage(string value)
        {
        }

        /// <summary>
        /// Static Constructor.
        /// </summary>
        static Toast()
        {
            MessageProperty = DependencyProperty.Register("Message", typeof(string),
                typeof(Toast), new PropertyMetadata(string.Empty, OnMessagePropertyChanged));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Toast),
                new FrameworkPropertyMetadata(typeof(Toast)));
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Toast()
        {
            // Spanning int.MaxValue rows and columns makes the toast cover the whole root Grid
            // whatever its layout; other panels ignore these values.
            this.SetValue(Grid.ColumnSpanProperty, int.MaxValue);
            this.SetValue(Grid.RowSpanProperty, int.MaxValue);
            Loaded += this.Toast_Loaded;
        }

        /// <summary>
        /// Occur when the Toast is loaded on the window.
        /// </summary>
        private void Toast_Loaded(object sender, RoutedEventArgs e)
        {
            // OnApplyTemplate runs before Loaded, so the storyboard is already picked up here when
            // the template defines one.
            if (this.ToastAppearStoryboard != null)
            {
                this.ToastAppearStoryboard.Begin();
            }
        }

        /// <summary>
        /// Create a new instance of the Toast and add it to the window.
        /// They will be disappared after the storyboard completed.
        /// </summary>
        /// <param name="message">A text on toast.</param>
        /// <param name="window">A window that the toast will appear on.</param>
        public static void Show(string message, Window window)
        {
            if (window == null)
            {
                Logger.Instance.Debug("Toast: window cannot be null!");
                return;
            }

            Panel rootPanel = FindRootPanel(window);

            if (rootPanel == null)
            {
                Logger.Instance.Debug("Toast: window's rootPanel cannot be null!");
                return;
            }

            Toast toast = new Toast
            {
                Message = message
            };

            // Adding to a live panel loads the toast, which starts its animation; without a
            // storyboard the toast stays in the panel.
            rootPanel.Children.Add(toast);
        }

        /// <summary>
        /// Call when the template has applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            LayoutRoot = GetTemplateChild(LayoutRootName) as FrameworkElement;

            // Process animation when the Toast appear.
            if (LayoutRoot != null && LayoutRoot.Resources.Contains("ToastAppearStoryboard"))
            {
                this.ToastAppearStoryboard = LayoutRoot.Resources["ToastAppearStoryboard"] as Storyboard;
                // The Completed handler removes the toast; the "as" cast yields null and this line
                // throws if the resource is not a Storyboard.
                this.ToastAppearStoryboard.Completed += new EventHandler(this.ToastAppearStoryboard_Completed);
            }
        }

        /// <summary>
        /// Occur when the animation has completed.
        /// </summary>
        private void ToastAppearStoryboard_Completed(object sender, EventArgs e)
        {
            // The toast may already have been removed from its panel by other code before the
            // animation ends.
            if (this.Parent == null)
            {
                return;
            }

            // Remove this Toast from the Parent.
            if (this.Parent is Panel)
            {
                (this.Parent as Panel).Children.Remove(this);
            }
        }

        /// <summary>
        /// Find the Panel Object from window Content.
        /// </summary>
        /// <param name="window">A window that the Toast will appear on.</param>
        /// <returns>
        /// A Panel object where the Toast will be added.
        /// </returns>
        private static Panel FindRootPanel(Window window)
        {
            if (window.Content == null)
            {
                return null;
            }

            return FindRootPanel(window.Content);
        }

        /// <summary>
        /// Find the Panel Object from specified content.
        /// </summary>
        /// <param name="content">A content that the Toast will appear on.</param>
        /// <returns>
        /// A Panel object where the Toast will be added.
        /// </returns>
        private static Panel FindRootPanel(object content)
        {
            // Only a Panel or a chain of Decorators (such as Border) is searched; a ContentControl
            // or other element as window content gives null.
            if (content == null)
            {
                return null;
            }

            if (content is Panel)
            {
                // if the Content is Panel object, it is the target to be added.
                return content as Panel;
            }
            else if (content is Decorator)
            {
                // If the Content is Decorator object, Recursive call for the child of the Decorator.
                return FindRootPanel((content as Decorator).Child);
            }
            else
            {
                // Not Found
                return null;
            }
        }
    }
}
