/*
 * Shows an error described by a CommonData parameter and turns the user's choices into messages on
 * the MVVM Light default messenger. SetParam fills in the message and the optional error code,
 * stores the service region and help address, and uses IsChecked to show either the restart panel
 * or the FAQ panel. ShowRestartPanel then sets what Close and Escape do: with the restart panel
 * they send "ExitApp", and otherwise they close the non-topmost popups. The buttons share one
 * click handler and are told apart by their Tag. The FAQ button opens the stored help address in
 * the default browser.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fenberia.Controls.Helpers;
using Fenberia.Data;
using Fenberia.Data.Models;
using GalaSoft.MvvmLight.Messaging;

namespace Fenberia.Controls
{
    /// <summary>
    /// ErrorControl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ErrorControl : UserControl, IParams
    {
        private ServiceRegion _ServiceRegion;
        private ServiceNetworks _ServiceNetwork;
        private string _Locale;
        private string _HelpUri;

        public ErrorControl()
        {
            this.InitializeComponent();
        }

        public void SetParam(
            object parameter
            )
        {
            // Any other parameter type leaves the control unchanged.
            var paramData = parameter as CommonData;

            if (paramData == null)
            {
                return;
            }

            // Turns each literal backslash-n pair in the text into a real line break, so
            // "Line1\nLine2" written with a literal backslash shows on two lines.
            this.ErrorMessageText.Text = paramData.Name.Replace("\\n", "\n");

            if (!string.IsNullOrEmpty(paramData.StringValue))
            {
                this.ErrorCodeText.Text = paramData.StringValue;
                // Shown again, as an earlier error without a code may have collapsed it.
                this.ErrorMessagePanel.Visibility = Visibility.Visible;
            }
            else
            {
                this.ErrorMessagePanel.Visibility = Visibility.Collapsed;
            }

            // IsChecked속성을 이용해서 RestartPanel을 보여줄지 Faq Panel을 보여줄지 결정한다
            this.ShowRestartPanel = paramData.IsChecked;
            // Only RegionType is read later, in ShowFaqNavigate.
            this._ServiceRegion = ServiceRegions.FindByName(paramData.ServiceRegion);
            this._ServiceNetwork = paramData.ServiceNetwork;
            this._Locale = paramData.Locale;
            // An empty string when no Uri is given, which makes ShowFaqNavigate return without
            // opening anything.
            this._HelpUri = paramData.Uri?.ToString() ?? string.Empty;

            if (this.ShowRestartPanel)
            {
                this.RestartPanel.Visibility = Visibility.Visible;
                this.FaqPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.RestartPanel.Visibility = Visibility.Collapsed;
                this.FaqPanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Set by SetParam and read by the click and Escape handlers to choose between exiting the
        /// app and closing popups.
        /// </summary>
        public bool ShowRestartPanel { get; set; }

        private void ButtonBase_OnClick(
            object sender,
            RoutedEventArgs e
            )
        {
            // The Tag is compared with the Tags constants; a tag that matches none of them does
            // nothing.
            string tag = ((Button) sender).Tag.ToString();

            switch (tag)
            {
                case Tags.Restart:
                    Messenger.Default.Send("RestartApp");
                    break;

                case Tags.Exit:
                    Messenger.Default.Send("ExitApp");
                    break;

                case Tags.Faq:
                    // 웹 브라우저를 계속 띄우기 때문에 FaqPopup은 닫아버린다.
                    this.ShowFaqNavigate();
                    // Sent after the browser is started, so the popups close while the help page
                    // stays open.
                    Messenger.Default.Send(new CommonData { Id = "CloseNonTopmostPopup" });
                    break;

                case Tags.Close:
                    // 다시 시작 버튼이 보일 과 FAQ 페이지 연결 아이콘이 보일 때
                    // 각각 처리 방식을 달리해야 한다
                    if (this.ShowRestartPanel)
                    {
                        // 창을 닫는것이 아니라 앱 종료
                        Messenger.Default.Send("ExitApp");
                    }
                    else
                    {
                        // 에러팝업창들 중 중요하지 않은 팝업창들을 닫기 위한 이벤트 호출.
                        // 다이얼로그를 닫는다
                        Messenger.Default.Send(new CommonData { Id = "CloseNonTopmostPopup" });
                    }
                    break;
            }
        }

        private void ShowFaqNavigate()
        {
            if (string.IsNullOrEmpty(this._HelpUri))
            {
                return;
            }

            string helpUri = this._HelpUri;

            // Only the four listed region types let the help page open; any other region type
            // throws ArgumentOutOfRangeException before the browser call.
            switch (this._ServiceRegion.RegionType)
            {
                case ServiceRegionType.Target:
                case ServiceRegionType.AuthTest:
                case ServiceRegionType.AuthLive:
                case ServiceRegionType.AuthGame:
                    break;                       

                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (string.IsNullOrEmpty(helpUri))
            {
                return;
            }
            
            // Not awaited, so the handler returns without waiting for the browser to start.
            WebHelper.OpenWithDefaultBrowserAsync(helpUri);
        }

        private void UserControl_PreviewKeyDown(
            object sender,
            KeyEventArgs e
            )
        {
            // Only Escape is handled here, and the event is not marked handled, so it keeps
            // routing as usual.
            if (e.Key != Key.Escape)
            {
                return;
            }

            if (this.ShowRestartPanel)
            {
                Messenger.Default.Send("ExitApp");
            }
            else
            {
                Messenger.Default.Send(new CommonData { Id = "CloseNonTopmostPopup" });
            }
        }
    }
}
