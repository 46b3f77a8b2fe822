/*
 * Adds to the confirm window an extra message panel with a title and body, a path shown when an
 * external popup address is set, and a text block that holds the confirm button text. It follows
 * the same pattern as ConfirmWindow: change callbacks forward to Set methods, and OnApplyTemplate
 * finds this class's parts, replays its property values and then calls the base, which does the
 * same for the ConfirmWindow parts. The title and body pass through AsciiToCharConverter before
 * display. After either one changes, the panel's visibility is worked out again from both text
 * blocks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Fenberia.Controls.Converters;
using Fenberia.Data.Models;

namespace Fenberia.Controls
{
    [TemplatePart(Name = PositiveButtonTextBlockName, Type = typeof(TextBlock))]
    [TemplatePart(Name = AdditionalMessagePanelName, Type = typeof(Grid))]
    [TemplatePart(Name = AdditionalMessageTitleTextBlockName, Type = typeof(TextBlock))]
    [TemplatePart(Name = AdditionalMessageTextBlockName, Type = typeof(TextBlock))]
    [TemplatePart(Name = PopupPathName, Type = typeof(Path))]
    public class ExtensionConfirmWindow : ConfirmWindow
    {
        internal const string PositiveButtonTextBlockName = "PositiveButtonTextBlock";
        internal const string AdditionalMessagePanelName = "AdditionalMessagePanel";
        internal const string AdditionalMessageTitleTextBlockName = "AdditionalMessageTitleTextBlock";
        internal const string AdditionalMessageTextBlockName = "AdditionalMessageTextBlock";
        internal const string PopupPathName = "PopupPath";

        /// <summary>
        /// Filled in OnApplyTemplate and null until then or when the template lacks the part; each
        /// setter below checks for null first.
        /// </summary>
        internal TextBlock PositiveButtonTextBlock;
        internal Grid AdditionalMessagePanel;
        internal TextBlock AdditionalMessageTitleTextBlock;
        internal TextBlock AdditionalMessageTextBlock;
        internal Path PopupPath;

        public static readonly DependencyProperty AdditionalMessageTitleProperty = DependencyProperty.Register("AdditionalMessageTitle", typeof(string), typeof(ExtensionConfirmWindow), new PropertyMetadata(null, OnAdditionalMessageTitlePropertyChanged));
        public static readonly DependencyProperty AdditionalMessageProperty = DependencyProperty.Register("AdditionalMessage", typeof(string), typeof(ExtensionConfirmWindow), new PropertyMetadata(null, OnAdditionalMessagePropertyChanged));
        /// <summary>
        /// Only whether this value is empty affects the window: it shows or hides PopupPath.
        /// </summary>
        public static readonly DependencyProperty ExternalPopupUriProperty = DependencyProperty.Register("ExternalPopupUri", typeof(string), typeof(ExtensionConfirmWindow), new PropertyMetadata(null, OnExternalPopupUriPropertyChanged));

        static ExtensionConfirmWindow()
        {
            // Picks the theme style keyed to this type instead of the ConfirmWindow style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtensionConfirmWindow), new FrameworkPropertyMetadata(typeof(ExtensionConfirmWindow)));
        }

        public override void OnApplyTemplate()
        {
            PositiveButtonTextBlock = GetTemplateChild(PositiveButtonTextBlockName) as TextBlock;
            AdditionalMessagePanel = GetTemplateChild(AdditionalMessagePanelName) as Grid;
            AdditionalMessageTitleTextBlock = GetTemplateChild(AdditionalMessageTitleTextBlockName) as TextBlock;
            AdditionalMessageTextBlock = GetTemplateChild(AdditionalMessageTextBlockName) as TextBlock;
            PopupPath = GetTemplateChild(PopupPathName) as Path;

            // Replays values that were set before the template existed, the same way the base
            // class does.
            SetAdditionalMessageTitle(AdditionalMessageTitle);
            SetAdditionalMessage(AdditionalMessage);
            SetExternalPopupUri(ExternalPopupUri);

            // Called after this class's parts are set, so the base then finds and replays the
            // negative button, checkbox and countdown parts.
            base.OnApplyTemplate();
        }

        #region Properties

        public string AdditionalMessageTitle
        {
            get { return (string) GetValue(AdditionalMessageTitleProperty); }
            set { SetValue(AdditionalMessageTitleProperty, value); }
        }

        private static void OnAdditionalMessageTitlePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ExtensionConfirmWindow)?.SetAdditionalMessageTitle((string) e.NewValue);
        }

        private void SetAdditionalMessageTitle(string value)
        {
            if (AdditionalMessageTitleTextBlock == null)
            {
                return;
            }

            // Called with null target type, parameter and culture; a null result leaves the title
            // text null.
            var converter = new AsciiToCharConverter();
            AdditionalMessageTitleTextBlock.Text = converter.Convert(value, null, null, null)?.ToString();

            // Runs after the text is set, because the visibility check reads the text blocks
            // rather than the properties.
            SetAdditionalMessagePanelVisibility();
        }

        public string AdditionalMessage
        {
            get { return (string) GetValue(AdditionalMessageProperty); }
            set { SetValue(AdditionalMessageProperty, value); }
        }

        private static void OnAdditionalMessagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ExtensionConfirmWindow)?.SetAdditionalMessage((string) e.NewValue);
        }

        private void SetAdditionalMessage(string value)
        {
            if (AdditionalMessageTextBlock == null)
            {
                return;
            }

            var converter = new AsciiToCharConverter();
            // The body gets the same conversion as the title.
            AdditionalMessageTextBlock.Text = converter.Convert(value, null, null, null)?.ToString();

            SetAdditionalMessagePanelVisibility();
        }

        public string ExternalPopupUri
        {
            get { return (string) GetValue(ExternalPopupUriProperty); }
            set { SetValue(ExternalPopupUriProperty, value); }
        }

        private static void OnExternalPopupUriPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ExtensionConfirmWindow)?.SetExternalPopupUri((string) e.NewValue);
        }

        private void SetExternalPopupUri(string value)
        {
            if (PopupPath == null)
            {
                return;
            }

            // For example, null or "" collapses the path, and any non-empty address shows it.
            if (string.IsNullOrEmpty(value))
            {
                PopupPath.Visibility = Visibility.Collapsed;
                return;
            }

            PopupPath.Visibility = Visibility.Visible;
        }

        private void SetAdditionalMessagePanelVisibility()
        {
            if (AdditionalMessagePanel == null)
            {
                return;
            }

            // Reads the converted texts; the panel shows if either one is non-empty, for example
            // an empty title with a body "x", and collapses only when both are null or empty.
            if (!string.IsNullOrEmpty(AdditionalMessageTitleTextBlock?.Text) ||
                !string.IsNullOrEmpty(AdditionalMessageTextBlock?.Text))
            {
                AdditionalMessagePanel.Visibility = Visibility.Visible;
                return;
            }

            AdditionalMessagePanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Overrides the base class hook so the text goes into the template's text block; it does
        /// nothing until the template has been applied.
        /// </summary>
        protected override void SetConfirmButtonText(string value)
        {
            if (PositiveButtonTextBlock == null)
            {
                return;
            }

            PositiveButtonTextBlock.Text = value;
        }

        #endregion
    }
}
