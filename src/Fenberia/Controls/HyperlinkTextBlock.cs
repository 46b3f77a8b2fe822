/*
 * Shows a line of text with one clickable part, built as Runs around a Hyperlink inside the
 * templated TextBlock. Applying the template and any change to Text, Uri or HyperlinkText all
 * rebuild the inlines through MakeText. MakeText finds the link part either from a backslash-brace
 * marker in Text or from HyperlinkText. A click opens Uri, first passing it through
 * CreateSsoUriFunc on a worker thread when that is set. Dispose and each rebuild detach the click
 * handler before clearing the inlines, so a discarded Hyperlink keeps no reference to the control.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using NCLog;

namespace Fenberia.Controls
{
    /// <summary>
    /// The template must supply a TextBlock named PART_TextBlock; without it, every rebuild returns
    /// at once and nothing is shown.
    /// </summary>
    [TemplatePart(Name = PART_TextBlockName, Type = typeof(TextBlock))]
    public class HyperlinkTextBlock : Control, IDisposable
    {
        private const string PART_TextBlockName = "PART_TextBlock";

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
            typeof(HyperlinkTextBlock), new PropertyMetadata(TextChanged));

        public static readonly DependencyProperty UriProperty = DependencyProperty.Register("Uri", typeof(Uri),
            typeof(HyperlinkTextBlock), new PropertyMetadata(UriChanged));

        public static readonly DependencyProperty HyperlinkTextProperty = DependencyProperty.Register(
            "HyperlinkText", typeof(string),
            typeof(HyperlinkTextBlock), new PropertyMetadata(HyperLinkTextChanged));

        /// <summary>
        /// Set while MakeText rebuilds. MakeText assigns Uri, which raises UriChanged and calls
        /// MakeText again; this flag makes that nested call return instead of rebuilding twice.
        /// </summary>
        private bool _isWork;
        private TextBlock _PartTextBlock;
        /// <summary>
        /// The Uri that MakeText last made from HyperlinkText, so it is remade when that changes.
        /// </summary>
        private Uri _HyperlinkTextUri;

        public HyperlinkTextBlock()
        {
        }

        static HyperlinkTextBlock()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HyperlinkTextBlock),
                new FrameworkPropertyMetadata(typeof(HyperlinkTextBlock)));
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Uri Uri
        {
            get => (Uri)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }

        public string HyperlinkText
        {
            get => (string)GetValue(HyperlinkTextProperty);
            set => SetValue(HyperlinkTextProperty, value);
        }

        /// <summary>
        /// When set, it receives Uri.AbsoluteUri on a click and returns the address that is
        /// actually opened. It runs from a thread-pool task, so it cannot read this control's
        /// dependency properties.
        /// </summary>
        public Func<string, Task<string>> CreateSsoUriFunc { get; set; }

        /// <summary>
        /// Only the first Hyperlink is detached. That covers everything built here, since each
        /// rebuild adds at most one link.
        /// </summary>
        public void Dispose()
        {
            if (_PartTextBlock == null || !_PartTextBlock.Inlines.Any())
                return;
            var hyperlink = _PartTextBlock.Inlines.OfType<Hyperlink>().FirstOrDefault();
            if (hyperlink == null)
                return;
            hyperlink.PreviewMouseDown -= Link_PreviewMouseDown;
            _PartTextBlock.Inlines.Clear();
        }

        public override void OnApplyTemplate()
        {
            // The as-cast leaves the field null when the part is missing or of another type, and
            // MakeText then does nothing. Calling MakeText here renders values that were set
            // before the template existed.
            _PartTextBlock = GetTemplateChild(PART_TextBlockName) as TextBlock;
            MakeText();
        }

        private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = (HyperlinkTextBlock)d;
            _this.MakeText();
        }

        private static void UriChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = (HyperlinkTextBlock)d;
            _this.MakeText();
        }

        private static void HyperLinkTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = (HyperlinkTextBlock)d;
            _this.MakeText();
        }

        private void MakeText()
        {
            if (_PartTextBlock == null)
                return;
            lock (this)
            {
                if (_isWork) return;
                _isWork = true;
            }

            if (_PartTextBlock.Inlines.Any())
            {
                var hyperlink = _PartTextBlock.Inlines.OfType<Hyperlink>().FirstOrDefault();
                if (hyperlink != null)
                    hyperlink.PreviewMouseDown -= Link_PreviewMouseDown;
                _PartTextBlock.Inlines.Clear();
            }

            if (!string.IsNullOrEmpty(Text))
            {
                if (string.IsNullOrEmpty(HyperlinkText))
                {
                    // The pattern matches a literal backslash-brace pair lazily, so only the first
                    // marker counts. Text "See \{help\} now" gives match "\{help\}" and link text
                    // "help". With no marker, or with Uri unset, the TextBlock is left empty.
                    var regex = new Regex(@"\\{.*?\\}");
                    var match = regex.Match(Text);
                    if (match.Success)
                    {
                        var replaceText = match.Value.Replace("\\{", "").Replace("\\}", "");
                        if (Uri != null)
                            SetHyperlinkToPartTextBlock(Text, match.Value, replaceText, Uri);
                    }
                }
                else
                {
                    // Every "%s" becomes HyperlinkText. When Uri is unset, or was made here from an
                    // earlier HyperlinkText, HyperlinkText itself is parsed as the address; words
                    // that are no absolute address leave it unset.
                    if (Text.Contains("%s"))
                    {
                        var resultText = Text.Replace("%s", HyperlinkText);
                        // ReferenceEquals tells a Uri made here from an earlier HyperlinkText
                        // apart from one the caller set. The caller's Uri is kept, while a cached
                        // one is remade, so a new HyperlinkText updates the address.
                        if (Uri == null || ReferenceEquals(Uri, _HyperlinkTextUri))
                        {
                            Uri.TryCreate(HyperlinkText, UriKind.Absolute, out _HyperlinkTextUri);
                            Uri = _HyperlinkTextUri;
                        }
                        // Only the first occurrence of HyperlinkText in the replaced text becomes
                        // the link. Later ones, whether from repeated %s or already present in
                        // Text, stay plain.
                        SetHyperlinkToPartTextBlock(resultText, HyperlinkText, HyperlinkText, Uri);
                    }
                    else
                    {
                        // Without %s, HyperlinkText is linked only where it already appears in
                        // Text.
                        SetHyperlinkToPartTextBlock(Text, HyperlinkText, HyperlinkText, Uri);
                    }
                }
            }

            _isWork = false;
        }


        private void SetHyperlinkToPartTextBlock(string sourceText, string findText, string hyperText, Uri uri)
        {
            try
            {
                if (string.IsNullOrEmpty(sourceText))
                    return;
                // If findText is absent, the text is shown as it is, with no link.
                var findIdx = sourceText.IndexOf(findText, StringComparison.Ordinal);
                if (findIdx < 0)
                {
                    _PartTextBlock.Inlines.Add(new Run(sourceText));
                    return;
                }
                // Example: sourceText "Read help first" with findText "help" gives findIdx 5,
                // startText "Read " and endText " first". The link shows hyperText, which differs
                // from findText in the marker form, where "\{help\}" is shown as "help".
                var startText = sourceText.Substring(0, findIdx);
                var endText = sourceText.Substring(findIdx + findText.Length);
                _PartTextBlock.Inlines.Add(new Run(startText));
                var link = new Hyperlink {NavigateUri = uri};
                link.PreviewMouseDown += Link_PreviewMouseDown;
                link.Inlines.Add(new Run(hyperText));
                _PartTextBlock.Inlines.Add(link);
                _PartTextBlock.Inlines.Add(new Run(endText));
            }
            catch (Exception ex)
            {
                // The failure is logged at debug level and swallowed; inlines added before it stay
                // in place.
                Logger.Instance.Debug(ex.Message);
            }
        }

        /// <summary>
        /// Opens the control's Uri property, not the Hyperlink's NavigateUri. The two match when
        /// the link was built here. Without a Uri there is nothing to open.
        /// </summary>
        private void Link_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Uri == null)
                return;
            if (CreateSsoUriFunc != null)
            {
                // The address is read here on the UI thread, because the task body cannot read the
                // dependency property from a worker thread.
                var uri = Uri.AbsoluteUri;
                Task.Run(async () =>
                {
                    // Nothing awaits this task, so a failure is logged here or it would be lost.
                    try
                    {
                        uri = await CreateSsoUriFunc(uri);
                        Process.Start(new ProcessStartInfo(uri));
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Error(ex);
                    }
                });
            }
            else
            {
                Process.Start(new ProcessStartInfo(Uri.AbsoluteUri));
            }
        }
    }
}
