using System;
using System.Windows;
using Fenberia.Controls.Helpers;
using Fenberia.Data.Enums;
using Fenberia.Data.Models;

namespace Fenberia.Controls.Example
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private async void Alert_Click(object sender, RoutedEventArgs e)
        {
            await DialogHelper.OpenAlertDialogAsync("The game is up to date.");
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            var window = new ConfirmWindow
            {
                Owner = this,
                Message = "Start the game now?",
                PositiveButtonText = DynamicResource.Instance.PopupOk,
                NegativeButtonText = "Cancel",
                IsCountDown = true,
                AllowDontAskAnymore = true,
            };
            var result = window.ShowDialog();
            this.ShowToast($"Answer: {result}, don't ask again: {window.IsNotAskAnymore}");
        }

        private async void UpdaterError_Click(object sender, RoutedEventArgs e)
        {
            await DialogHelper.ShowUpdaterErrorAsync(NCUpdaterError.NetworkError, "E-1001", parent: this,
                para: new CommonData
                {
                    Id = NCUpdaterError.NetworkError.ToString(),
                    Name = DynamicResource.Instance["NCUpdater1"],
                    StringValue = "E-1001",
                    ServiceRegion = "NCW",
                    Uri = new Uri("https://example.com/help"),
                });
        }

        private async void PatchFailed_Click(object sender, RoutedEventArgs e)
        {
            await DialogHelper.ShowUpdaterErrorAsync(NCUpdaterError.PatchFailed, "E-3001", needRestart: true, parent: this);
        }

        private void Toast_Click(object sender, RoutedEventArgs e)
        {
            this.ShowToast("Settings saved.");
        }
    }
}
