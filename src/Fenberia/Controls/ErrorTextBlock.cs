namespace Fenberia.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Error Message Text Block
    /// </summary>
    [TemplatePart(Name = PART_TextBlockName, Type = typeof(TextBlock))]
    public class ErrorTextBlock : Control
    {
        /// <summary>
        /// Name of the TextBlock Portion of the template
        /// </summary>
        private const string PART_TextBlockName = "PART_TextBlock";

        /// <summary>
        /// Error Text String Format
        /// </summary>
        private const string DefaultErrorTextFormat = "Error: {0} {1}";

        /// <summary>
        /// TextBlock associated with the template
        /// </summary>
        private TextBlock _textBlock;

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorTextBlock"/> class.
        /// </summary>
        public ErrorTextBlock()
        {
        }

        static ErrorTextBlock()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ErrorTextBlock),
                new FrameworkPropertyMetadata(typeof(ErrorTextBlock)));
        }

        /// <summary>
        /// ErrorCode Dependency Property
        /// </summary>
        public static readonly DependencyProperty ErrorCodeProperty = DependencyProperty.Register(
            "ErrorCode",
            typeof(object),
            typeof(ErrorTextBlock),
            new PropertyMetadata(null, OnErrorCodePropertyChanged));

        /// <summary>
        /// ErrorMessage Dependency Property
        /// </summary>
        public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register(
            "ErrorMessage",
            typeof(string),
            typeof(ErrorTextBlock),
            new PropertyMetadata(string.Empty, OnErrorMessagePropertyChanged));

        /// <summary>
        /// TextFormat Dependency Property
        /// </summary>
        public static readonly DependencyProperty TextFormatProperty = DependencyProperty.Register(
            "TextFormat",
            typeof(string),
            typeof(ErrorTextBlock),
            new PropertyMetadata(DefaultErrorTextFormat, OnTextFormatPropertyChanged));

        /// <summary>
        /// Gets or sets the error code for the text block to display.
        /// </summary>
        public object ErrorCode
        {
            get { return this.GetValue(ErrorCodeProperty); }
            set { this.SetValue(ErrorCodeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the error message for the text block to display.
        /// </summary>
        public string ErrorMessage
        {
            get { return (string)this.GetValue(ErrorMessageProperty); }
            set { this.SetValue(ErrorMessageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the format string that the control uses to display the
        /// error message.
        /// </summary>
        public string TextFormat
        {
            get { return (string)this.GetValue(TextFormatProperty); }
            set { this.SetValue(TextFormatProperty, value); }
        }

        /// <summary>
        /// Overridable method that is called when the control template is
        /// applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Template lookups run before the texts are rendered; until then UpdateText does
            // nothing because the TextBlock is null.
            _textBlock = this.GetTemplateChild(PART_TextBlockName) as TextBlock;

            // The three calls each re-render the full text, so one would be enough; they apply any
            // values set before the template arrived.
            SetErrorCode(ErrorCode);
            SetErrorMessage(ErrorMessage);
            SetTextFormat(TextFormat);
        }

        /// <summary>
        /// PropertyChangedCallback for ErrorCode DependencyProperty.
        /// </summary>
        /// <param name="d">Object the DependencyProperty is attached to.</param>
        /// <param name="e">Property Changed event parameters.</param>
        private static void OnErrorCodePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ErrorTextBlock errorTextBlock = d as ErrorTextBlock;
            if (errorTextBlock != null)
            {
                errorTextBlock.SetErrorCode(e.NewValue);
            }
        }

        /// <summary>
        /// PropertyChangedCallback for ErrorMessage DependencyProperty.
        /// </summary>
        /// <param name="d">Object the DependencyProperty is attached to.</param>
        /// <param name="e">Property Changed event parameters.</param>
        private static void OnErrorMessagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ErrorTextBlock errorTextBlock = d as ErrorTextBlock;
            if (errorTextBlock != null)
            {
                errorTextBlock.SetErrorMessage((string)e.NewValue);
            }
        }

        /// <summary>
        /// PropertyChangedCallback for TextFormat DependencyProperty.
        /// </summary>
        /// <param name="d">Object the DependencyProperty is attached to.</param>
        /// <param name="e">Property Changed event parameters.</param>
        private static void OnTextFormatPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ErrorTextBlock errorTextBlock = d as ErrorTextBlock;
            if (errorTextBlock != null)
            {
                errorTextBlock.SetTextFormat((string)e.NewValue);
            }
        }

        /// <summary>
        /// Action performed in response to ErrorCode Property being changed.
        /// </summary>
        /// <param name="value">New error code value.</param>
        private void SetErrorCode(object value)
        {
            // The other two inputs are read from the current property values, so the text always
            // reflects all three.
            UpdateText(value, ErrorMessage, TextFormat);
        }

        /// <summary>
        /// Action performed in response to ErrorMessage Property being changed.
        /// </summary>
        /// <param name="value">New error message value.</param>
        private void SetErrorMessage(string value)
        {
            UpdateText(ErrorCode, value, TextFormat);
        }

        /// <summary>
        /// Action performed in response to TextFormat Property being changed.
        /// </summary>
        /// <param name="value">New text format value.</param>
        private void SetTextFormat(string value)
        {
            UpdateText(ErrorCode, ErrorMessage, value);
        }
        
        /// <summary>
        /// Sets the TextBlock Text using the format specified.
        /// </summary>
        /// <param name="errorCode">Error ErrorCode.</param>
        /// <param name="errorMessage">Error ErrorMessage.</param>
        /// <param name="textFormat">String format for the text.</param>
        private void UpdateText(object errorCode, string errorMessage, string textFormat)
        {
            if (this._textBlock == null)
            {
                return;
            }

            // The format gets the code as {0} and the message as {1}; with the default format,
            // code 42 and message "Timeout" show "Error: 42 Timeout". A null format throws
            // ArgumentNullException, and a format using {2} or higher throws FormatException.
            this._textBlock.Text = string.Format(textFormat, errorCode, errorMessage);
        }
    }
}
