using Fenberia.Controls.Converters;
using System.Threading.Tasks;

namespace Fenberia.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Alert Window
    /// </summary>
    [TemplatePart(Name = "TopView", Type = typeof(Grid))]
    [TemplatePart(Name = "PositiveButton", Type = typeof(Button))]
    [TemplatePart(Name = "MessageText", Type = typeof(TextBlock))]
    [TemplatePart(Name = "HyperlinkTextBlock", Type = typeof(HyperlinkTextBlock))]
    public class AlertWindow : Window
    {
        /// <summary>
        /// Top View
        /// </summary>
        internal const string TopViewName = "TopView";

        /// <summary>
        /// Confirm button.
        /// </summary>
        internal const string PositiveButtonName = "PositiveButton";

        /// <summary>
        /// Message Text
        /// </summary>
        internal const string MessageTextName = "MessageText";

        /// <summary>
        /// Hyperlink Text Block
        /// </summary>
        internal const string HyperlinkTextBlockName = "HyperlinkTextBlock";

        /// <summary>
        /// A dependency property used as the backing store for the Message property.
        /// This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty MessageProperty;

        /// <summary>
        /// A dependency property used as the backing store for the PositiveButtonText property.
        /// This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty PositiveButtonTextProperty;

        /// <summary>
        /// A dependency property used as the backing store for the HyperlinkText property.
        /// This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty HyperlinkTextProperty;

        /// <summary>
        /// A dependency property used as the backing store for the HyperlinkUri property.
        /// This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty HyperlinkUriProperty;

        public static readonly DependencyProperty CreateSsoUriFuncProperty;

        /// <summary>
        /// HyperlinkText block
        /// </summary>
        internal HyperlinkTextBlock HyperlinkTextBlock;

        /// <summary>
        /// Message Text Block
        /// </summary>
        internal TextBlock MessageText;

        /// <summary>
        /// Confirm Button
        /// </summary>
        internal Button PositiveButton;

        /// <summary>
        /// Top View Grid
        /// </summary>
        internal Grid TopView;

        /// <summary>
        /// Static Constructor
        /// </summary>
        static AlertWindow()
        {
            MessageProperty = DependencyProperty.Register(
                "Message",
                typeof(string),
                typeof(AlertWindow),
                new PropertyMetadata((string)null, OnMessagePropertyChanged));

            PositiveButtonTextProperty = DependencyProperty.Register(
                "PositiveButtonText",
                typeof(string),
                typeof(AlertWindow),
                new PropertyMetadata((string)null, OnConfirmButtonTextPropertyChanged));

            HyperlinkTextProperty = DependencyProperty.Register("HyperlinkText",
                typeof(string),
                typeof(AlertWindow),
                new PropertyMetadata(string.Empty, OnHyperlinkTextPropertyChanged));

            HyperlinkUriProperty = DependencyProperty.Register("HyperlinkUri",
                typeof(string),
                typeof(AlertWindow),
                new PropertyMetadata(string.Empty, OnHyperlinkUriPropertyChanged));

            CreateSsoUriFuncProperty = DependencyProperty.Register("CreateSsoUriFunc",
                typeof(Func<string, Task<string>>),
                typeof(AlertWindow),
                new PropertyMetadata(null, OnCreateSsoUriFuncPropertyChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(AlertWindow), new FrameworkPropertyMetadata(typeof(AlertWindow)));
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AlertWindow()
        {
            // Esc handling is wired here, so overrides of the virtual OnKeyDown replace it.
            this.KeyDown += this.OnKeyDown;
            this.Loaded += this.OnLoaded;
            // Alerts stay out of the taskbar.
            this.ShowInTaskbar = false;
            // The startup location counts only when set before the window is shown, so an alert
            // with an owner is centered on it from here, not from OnLoaded.
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// Message on the alert
        /// </summary>
        public string Message
        {
            get => (string)this.GetValue(MessageProperty);
            set => this.SetValue(MessageProperty, value);
        }

        /// <summary>
        /// Confirm Button Text
        /// </summary>
        public string PositiveButtonText
        {
            get => (string)this.GetValue(PositiveButtonTextProperty);
            set => this.SetValue(PositiveButtonTextProperty, value);
        }

        /// <summary>
        /// Hyperlink Text
        /// </summary>
        public string HyperlinkText
        {
            get => (string)this.GetValue(HyperlinkTextProperty);
            set => this.SetValue(HyperlinkTextProperty, value);
        }

        /// <summary>
        /// Hyperlink Uri
        /// </summary>
        public string HyperlinkUri
        {
            get => (string)this.GetValue(HyperlinkUriProperty);
            set => this.SetValue(HyperlinkUriProperty, value);
        }

        /// <summary>
        /// Create SSO URI
        /// </summary>
        public Func<string, Task<string>> CreateSsoUriFunc
        {
            get => (Func<string, Task<string>>)this.GetValue(CreateSsoUriFuncProperty);
            set => this.SetValue(CreateSsoUriFuncProperty, value);
        }

        /// <summary>
        /// Occur when the window is loaded on the screen.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // If no owner, show window in screen's center
            if (this.Owner == null)
            {
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                // Actual sizes are known only after layout, which is why centering happens on
                // Loaded; a 400 px wide alert on a 1920 px screen gets Left 760.
                this.Left = (SystemParameters.PrimaryScreenWidth - this.ActualWidth) / 2;
                this.Top = (SystemParameters.PrimaryScreenHeight - this.ActualHeight) / 2;
            }
            else
            {
                // Already centered on the owner, as the constructor chose CenterOwner.
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
        }

        /// <summary>
        /// key down event handler.
        /// </summary>
        public virtual void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Close the window with Escape key.
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                this.SetDialogResult(null);
                this.Close();
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.TopView = GetTemplateChild(TopViewName) as Grid;
            this.PositiveButton = GetTemplateChild(PositiveButtonName) as Button;
            this.MessageText = GetTemplateChild(MessageTextName) as TextBlock;
            this.HyperlinkTextBlock = GetTemplateChild(HyperlinkTextBlockName) as HyperlinkTextBlock;

            if (this.TopView != null)
            {
                // Move the window
                this.TopView.MouseLeftButtonDown += this.TopView_MouseLeftButtonDown;
            }

            if (this.PositiveButton != null)
            {
                // Process confirm click.
                this.PositiveButton.Click += this.PositiveButton_Click;
                // Focus goes to the confirm button, so Enter or Space confirms as soon as the
                // alert opens.
                this.PositiveButton.Focus();
            }

            // Values set before the template existed were dropped by the setters, so they are
            // applied again here once the parts are found.
            SetMessage(this.Message);
            SetConfirmButtonText(this.PositiveButtonText);
            SetHyperlinkText(this.HyperlinkText);
            SetHyperlinkUri(this.HyperlinkUri);
            // The link function is applied after the URI, so the hyperlink holds both once the
            // template is ready.
            SetCreateSsoUriFunc(this.CreateSsoUriFunc);
        }

        /// <summary>
        /// Move the window
        /// </summary>
        private void TopView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is still down, which holds inside this
            // handler.
            this.DragMove();
        }

        /// <summary>
        /// Process Confirm.
        /// </summary>
        private void PositiveButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window already closes it; Close also covers the
            // modeless case.
            this.SetDialogResult(true);
            this.Close();
        }

        /// <summary>
        /// Sets DialogResult, which only a window opened with ShowDialog has; on a window opened
        /// with Show the assignment throws InvalidOperationException, and there is nothing to set.
        /// </summary>
        protected void SetDialogResult(bool? result)
        {
            try
            {
                this.DialogResult = result;
            }
            catch (InvalidOperationException)
            {
                // Opened with Show: Close alone ends it.
            }
        }

        /// <summary>
        /// Called when the Message DateDependencyProperty Value has changed.
        /// </summary>
        /// <param name="d">The DependencyObject on which
        /// the property has changed value.</param>
        private static void OnMessagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AlertWindow)?.SetMessage((string)(e.NewValue));
        }

        /// <summary>
        /// Set the Message of the alert.
        /// </summary>
        private void SetMessage(string value)
        {
            if (this.MessageText == null)
            {
                return;
            }

            // The message passes through AsciiToCharConverter before display; a null result shows
            // as empty text.
            var converter = new AsciiToCharConverter();
            var result = converter.Convert(value, null, null, null);
            this.MessageText.Text = result?.ToString();
        }

        /// <summary>
        /// Called when the PositiveButtonText DateDependencyProperty Value has changed.
        /// </summary>
        /// <param name="d">The DependencyObject on which
        /// the property has changed value.</param>
        private static void OnConfirmButtonTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AlertWindow)?.SetConfirmButtonText((string)(e.NewValue));
        }

        /// <summary>
        /// Set the text of the confirm button.
        /// </summary>
        protected virtual void SetConfirmButtonText(string value)
        {
            if (this.PositiveButton == null)
            {
                return;
            }

            this.PositiveButton.Content = value;
        }

        /// <summary>
        /// Called when the HyperlinkText DateDependencyProperty Value has changed.
        /// </summary>
        /// <param name="d">The DependencyObject on which
        /// the property has changed value.</param>
        private static void OnHyperlinkTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AlertWindow alert = d as AlertWindow;
            if (alert == null)
            {
                return;
            }

            alert.SetHyperlinkText((string)e.NewValue);
        }

        /// <summary>
        /// Set the text of the hyperlink.
        /// </summary>
        private void SetHyperlinkText(string value)
        {
            if (this.HyperlinkTextBlock == null)
            {
                return;
            }

            this.HyperlinkTextBlock.Text = value;
        }

        /// <summary>
        /// Called when the HyperlinkUri DateDependencyProperty Value has changed.
        /// </summary>
        /// <param name="d">The DependencyObject on which
        /// the property has changed value.</param>
        private static void OnHyperlinkUriPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AlertWindow alert = d as AlertWindow;
            if (alert == null)
            {
                return;
            }

            alert.SetHyperlinkUri((string)e.NewValue);
        }

        /// <summary>
        /// Set the Uri of the hyperlink.
        /// </summary>
        private void SetHyperlinkUri(string value)
        {
            if (this.HyperlinkTextBlock == null)
            {
                return;
            }

            Uri uri;
            // A string that cannot be parsed leaves the previous Uri in place rather than clearing
            // it.
            if (Uri.TryCreate(value, UriKind.RelativeOrAbsolute, out uri))
            {
                this.HyperlinkTextBlock.Uri = uri;
            }
        }

        private static void OnCreateSsoUriFuncPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AlertWindow alert = d as AlertWindow;
            if (alert == null)
            {
                return;
            }

            alert.SetCreateSsoUriFunc((Func<string, Task<string>>)e.NewValue);
        }

        private void SetCreateSsoUriFunc(Func<string, Task<string>> value)
        {
            if (this.HyperlinkTextBlock == null)
            {
                return;
            }

            // Null clears the function on the hyperlink block.
            this.HyperlinkTextBlock.CreateSsoUriFunc = value;
        }
    }
}
