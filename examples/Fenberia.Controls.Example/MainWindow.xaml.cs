using System.Windows;
using Fenberia.Controls.Helpers;
using Fenberia.Data.Enums;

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
            new ConfirmWindow
            {
                Owner = this,
                Message = "Start the game now?",
                PositiveButtonText = DynamicResource.Instance.PopupOk,
                NegativeButtonText = "Cancel",
                IsCountDown = true,
            }.ShowDialog();
        }

        private async void UpdaterError_Click(object sender, RoutedEventArgs e)
        {
            await DialogHelper.ShowUpdaterErrorAsync(NCUpdaterError.NetworkError, "E-1001", parent: this);
        }

        private void Toast_Click(object sender, RoutedEventArgs e)
        {
            this.ShowToast("Settings saved.");
        }
    }
}
