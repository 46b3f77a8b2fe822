/*
 * Extends the alert window with a negative button, an optional "don't ask anymore" checkbox and an
 * optional countdown that cancels the window when it runs out. Each of the four dependency
 * properties has a change callback that forwards to a private Set method. OnApplyTemplate finds
 * the named template parts and replays the current property values through those same Set methods,
 * so values assigned before the template exists still take effect. Every Set method does nothing
 * while its template part is null. The countdown uses one DispatcherTimer held in a field:
 * starting does nothing while a timer exists, stopping clears the field, and closing the window
 * stops it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Ioc;

namespace Fenberia.Controls
{
    /// <summary>
    /// These attributes declare the named parts a theme template should provide; any of them may be
    /// absent, and the null checks below allow for that.
    /// </summary>
    [TemplatePart(Name = DontAskAnymoreCheckboxName, Type = typeof(CheckBox))]
    [TemplatePart(Name = CountdownTextName, Type = typeof(TextBlock))]
    [TemplatePart(Name = NegativeButtonName, Type = typeof(Button))]
    public class ConfirmWindow : AlertWindow
    {
        internal const string DontAskAnymoreCheckboxName = "DontAskAnymoreCheckbox";
        internal const string CountdownTextName = "CountdownText";
        /// <summary>
        /// Filled in OnApplyTemplate and null before then or when the template has no part with
        /// this name, like the other part fields.
        /// </summary>
        internal TextBlock CountdownTextBlock;
        internal const string NegativeButtonName = "NegativeButton";
        internal Button NegativeButton;

        internal CheckBox DontAskAnymoreCheckbox;
        
        /// <summary>
        /// Created by StartCountdownTimer and set back to null by StopCountdownTimer, so a null
        /// field means a new timer may be created.
        /// </summary>
        private DispatcherTimer _CountdownTimer;

        /// <summary>
        /// The starting value in seconds. With one-second ticks the text shows 10, then 9 down to
        /// 0, and the window closes on the tenth tick.
        /// </summary>
        private const int CountdownTime = 10;

        #region DependencyProperties

        /// <summary>
        /// A null or empty value hides the negative button rather than showing it empty.
        /// </summary>
        public static readonly DependencyProperty NegativeButtonTextProperty = DependencyProperty.Register("NegativeButtonText", typeof(string), typeof(ConfirmWindow), new PropertyMetadata(null, OnNegativeButtonTextPropertyChanged));
        public static readonly DependencyProperty IsNotAskAnymoreProperty = DependencyProperty.Register("IsNotAskAnymore", typeof(bool), typeof(ConfirmWindow), new PropertyMetadata(false, OnIsNotAskAnymorePropertyChanged));
        public static readonly DependencyProperty AllowDontAskAnymoreProperty = DependencyProperty.Register("AllowDontAskAnymore", typeof(bool), typeof(ConfirmWindow), new PropertyMetadata(false, OnAllowDontAskAnymorePropertyChanged));
        /// <summary>
        /// Going from false to true starts the countdown; because SetIsCountDown stops first, any
        /// restart begins again from the full count.
        /// </summary>
        public static readonly DependencyProperty IsCountDownProperty = DependencyProperty.Register("IsCountDown", typeof(bool), typeof(ConfirmWindow), new PropertyMetadata(false, OnCountDownPropertyChanged));

        #endregion

        static ConfirmWindow()
        {
            // Makes the theme style keyed to this type the one applied, instead of the base class
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ConfirmWindow), new FrameworkPropertyMetadata(typeof(ConfirmWindow)));
        }

        public override void OnApplyTemplate()
        {
            NegativeButton = GetTemplateChild(NegativeButtonName) as Button;
            DontAskAnymoreCheckbox = GetTemplateChild(DontAskAnymoreCheckboxName) as CheckBox;
            CountdownTextBlock = GetTemplateChild(CountdownTextName) as TextBlock;

            if (NegativeButton != null)
            {
                // If the template is applied again, the handler is attached to the newly found
                // button.
                NegativeButton.Click += NegativeButton_Click;
            }

            SetNegativeButtonText(NegativeButtonText);
            SetIsNotAskAnymore(IsNotAskAnymore);
            // If IsCountDown was set before the template, StartCountdownTimer returned early
            // because the countdown text block was missing; this replay is where the countdown
            // actually begins.
            SetIsCountDown(IsCountDown);
            SetAllowDontAskAnymore(AllowDontAskAnymore);

            base.OnApplyTemplate();
        }
        
        private void NegativeButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting a dialog result; OnClosing then stops any running countdown.
            Close();
        }

        #region Properties

        public string NegativeButtonText
        {
            get { return (string) GetValue(NegativeButtonTextProperty); }
            set { SetValue(NegativeButtonTextProperty, value); }
        }

        private static void OnNegativeButtonTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ConfirmWindow)?.SetNegativeButtonText((string) e.NewValue);
        }

        private void SetNegativeButtonText(string value)
        {
            if (NegativeButton == null)
            {
                return;
            }

            // For example, "Cancel" shows a button labelled Cancel, while null or "" collapses it.
            if (string.IsNullOrEmpty(value))
            {
                NegativeButton.Visibility = Visibility.Collapsed;
                return;
            }

            NegativeButton.Visibility = Visibility.Visible;
            NegativeButton.Content = value;
        }


        public bool IsNotAskAnymore
        {
            get { return (bool) GetValue(IsNotAskAnymoreProperty); }
            set { SetValue(IsNotAskAnymoreProperty, value); }
        }

        private static void OnIsNotAskAnymorePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ConfirmWindow window))
            {
                return;
            }
            
            window.SetIsNotAskAnymore((bool) e.NewValue);
        }

        /// <summary>
        /// Sets the checkbox from the property; the theme's two-way binding copies the user's tick
        /// back into IsNotAskAnymore.
        /// </summary>
        private void SetIsNotAskAnymore(bool value)
        {
            if (DontAskAnymoreCheckbox != null)
            {
                DontAskAnymoreCheckbox.IsChecked = value;
            }
        }

        public bool AllowDontAskAnymore
        {
            get { return (bool) GetValue(AllowDontAskAnymoreProperty); }
            set { SetValue(AllowDontAskAnymoreProperty, value); }
        }

        private static void OnAllowDontAskAnymorePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ConfirmWindow window))
            {
                return;
            }

            window.SetAllowDontAskAnymore((bool) e.NewValue);
        }

        private void SetAllowDontAskAnymore(bool value)
        {
            if (DontAskAnymoreCheckbox != null)
            {
                if (value)
                {
                    DontAskAnymoreCheckbox.Visibility = Visibility.Visible;
                    // The checkbox text is read from the DynamicResource instance each time the
                    // box is shown.
                    DontAskAnymoreCheckbox.Content = DynamicResource.Instance.PopupNotAskAnymore;
                }
                else
                {
                    DontAskAnymoreCheckbox.Visibility = Visibility.Collapsed;
                }
            }
        }

        public bool IsCountDown
        {
            get { return (bool)GetValue(IsCountDownProperty); }
            set { SetValue(IsCountDownProperty, value); }
        }

        private static void OnCountDownPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ConfirmWindow window))
            {
                return;
            }

            window.SetIsCountDown((bool) e.NewValue);
        }

        private void SetIsCountDown(bool value)
        {
            // Stopping first discards any old count, so the countdown never continues from an
            // earlier run.
            StopCountdownTimer();

            if (value)
            {
                StartCountdownTimer();
            }
        }

        private void StopCountdownTimer()
        {
            if (_CountdownTimer == null)
            {
                return;
            }

            _CountdownTimer.Stop();
            _CountdownTimer = null;
        }

        private void StartCountdownTimer()
        {
            // Without the text block no timer is created, so the window does not close on its own.
            if (CountdownTextBlock == null)
            {
                return;
            }

            if (_CountdownTimer == null)
            {
                // A local copy captured by the tick lambda, so each timer counts down its own
                // value while the constant stays unchanged.
                int countdownTime = CountdownTime;

                UpdateCountdownText(countdownTime);

                // The timer runs on the dispatcher of the calling thread, so its ticks can update
                // the text block and close the window directly.
                _CountdownTimer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Normal, (s, eInner) =>
                {
                    // The counter goes down before it is shown, so the first tick displays 9 after
                    // the starting 10.
                    UpdateCountdownText(--countdownTime);

                    // On the tick that takes the count from 1 to 0, the timer stops and the window
                    // closes.
                    if (countdownTime <= 0)
                    {
                        if (s is DispatcherTimer timer)
                        {
                            timer.Stop();
                        }

                        // Expiry counts as a cancel: DialogResult false where the window is
                        // modal, the same outcome as declining.
                        SetDialogResult(false);
                        Close();
                    }
                }, Dispatcher.CurrentDispatcher);

                _CountdownTimer.Start();
            }
        }

        private void UpdateCountdownText(int countdownTime)
        {
            if (CountdownTextBlock == null)
            {
                return;
            }

            // For example, a count of 7 shows "7" followed by the Sec resource string.
            CountdownTextBlock.Text = countdownTime.ToString() + DynamicResource.Instance.Sec;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Runs even when a closing handler cancels the close, so the countdown stays stopped
            // in that case.
            StopCountdownTimer();
        }
        #endregion
    }
}
