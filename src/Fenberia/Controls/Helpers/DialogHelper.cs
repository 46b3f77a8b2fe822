/*
 * Shows at most one non-topmost popup at a time over a window, and returns a task that completes
 * with the popup's result. It also shows a modal alert dialog. OpenNonTopmostPopupDialogAsync
 * fills the two static fields. The popup ends either through a CommonData message handled by
 * CommonDataHandler or through Escape. Both paths go through SetPopupResult, which closes the
 * popup, detaches both handlers and clears the fields. ShowUpdaterErrorAsync builds an error
 * payload and opens ErrorControl through the same path.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fenberia.Controls;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models;
using Fenberia.Data.Models.Login;
using CommonServiceLocator;

namespace Fenberia.Controls.Helpers
{
    public static class DialogHelper
    {
        public const string SelfUpdaterDialog = nameof(SelfUpdaterDialog);
        /// <summary>
        /// Non-null exactly while a popup is open. Its task is what the opener's caller awaits, and
        /// while it is set, later open requests return null at once.
        /// </summary>
        private static TaskCompletionSource<object> _ReturnObjectTCS;
        /// <summary>
        /// The open popup, kept so SetPopupResult can close it and detach the Escape handler.
        /// </summary>
        private static PopupNonTopmost _NonTopmostPopup;

        public static async Task ShowUpdaterErrorAsync(NCUpdaterError error, string extErrorMessage = "", bool needRestart = false, FrameworkElement parent = null, CommonData para = null)
        {
            try
            {
                // Without a parent, the first open window whose runtime type name is
                // SelfUpdaterDialog is used; if none is open, parent stays null.
                if (parent == null)
                    parent = Application.Current.Windows.OfType<Window>().FirstOrDefault(p => p.GetType().Name == SelfUpdaterDialog);

                // Resource key built from the enum's numeric value; for example, a value of 3
                // gives NCUpdater3.
                string updaterError = $"NCUpdater{(int)error}";
                var resourceContent = DynamicResource.Instance[updaterError];
                string value = resourceContent;
                // A para supplied by the caller is passed on as is; otherwise one is built from
                // the enum name, the localized text, the extra message and the restart flag.
                if (para == null)
                    para = new CommonData
                        {
                            Id         = error.ToString(),
                            Name       = value,
                            StringValue = extErrorMessage,
                            IsChecked = needRestart
                        };
            }
            catch (Exception ex)
            {
                // A failed lookup is only logged; the popup below is still requested, with para
                // possibly still null.
                NCLog.Logger.Instance.Error(ex);
            }

            // If parent is not a Window, the cast yields null, and the open call returns a null
            // result without showing anything.
            await OpenNonTopmostPopupDialogAsync(typeof(ErrorControl), parent as Window, para);
        }

        public static Task<object> OpenNonTopmostPopupDialogAsync(Type openType, Window placementTarget, object parameter)
        {
            // Only one popup can be open at a time: while one is open, or when there is no target,
            // the request completes at once with null.
            if (_ReturnObjectTCS != null || placementTarget == null)
            {
                return Task.FromResult<object>(null);
            }

            // A minimized target is restored first, since the popup is placed relative to it.
            if (placementTarget.WindowState == WindowState.Minimized)
            {
                placementTarget.WindowState = WindowState.Normal;
            }

            // Content comes from the service locator under a new GUID key. Anything that is not a
            // FrameworkElement ends the request with null before the parameter is handed over
            // through IParams.
            if (!(ServiceLocator.Current.GetInstance(openType, Guid.NewGuid().ToString()) is FrameworkElement content))
                return Task.FromResult<object>(null);
            (content as IParams)?.SetParam(parameter);

            _NonTopmostPopup = ServiceLocator.Current.GetInstance(typeof(PopupNonTopmost), Guid.NewGuid().ToString()) as PopupNonTopmost;
            if (_NonTopmostPopup == null)
                return Task.FromResult<object>(null);

            var dimBorder = (System.Windows.Media.SolidColorBrush)Application.Current.Resources["Brush_DimBorder"];

            // The content sits in a Border that uses the Brush_DimBorder resource and is sized to
            // the content's own Width and Height.
            Border popupImagApplyChild = new Border()
            {
                Child = content,
                Background = dimBorder,
                Width = content.Width,
                Height = content.Height,
            };

            _NonTopmostPopup.Child = popupImagApplyChild;
            _NonTopmostPopup.Topmost = false;
            // Relative placement puts the popup's top-left corner at the target window's top-left
            // corner.
            _NonTopmostPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
            _NonTopmostPopup.PlacementTarget = placementTarget;
            _NonTopmostPopup.AllowsTransparency = true;
            _NonTopmostPopup.IsOpen = true;
            // Set only once the popup is open, so a request that fails before it does not block
            // every later one.
            _ReturnObjectTCS = new TaskCompletionSource<object>();

            // Both ways of ending the popup are hooked only after it is open; SetPopupResult
            // removes them again.
            _NonTopmostPopup.KeyDown += NonTopmoustPopupKeyDown;
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<CommonData>(Application.Current, CommonDataHandler);

            return _ReturnObjectTCS.Task;
        }

        /// <summary>
        /// Unregisters itself before looking at the message, then maps the message Id to the
        /// popup's result.
        /// </summary>
        private static void CommonDataHandler(CommonData obj)
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<CommonData>(Application.Current, CommonDataHandler);

            switch (obj.Id)
            {
                case "ConfirmNonTopmostPopup":
                    SetPopupResult(obj.ObjectValue);
                    break;

                case "CancelNonTopmostPopup":
                    // Cancel yields a SavedUserId with AccountTypeIndex "1", which differs from
                    // the null result given by Close and Escape.
                    SetPopupResult(new SavedUserId {AccountTypeIndex = "1",});
                    break;

                case "CloseNonTopmostPopup":
                    SetPopupResult(null);
                    break;
            }
        }

        private static void NonTopmoustPopupKeyDown(object sender, KeyEventArgs e)
        {
            // Escape ends the popup the same way as CloseNonTopmostPopup, with a null result.
            if (e.Key == Key.Escape)
            {
                SetPopupResult(null);
            }
        }

        private static void SetPopupResult(object result)
        {
            // After the first result the field is null, so a later Escape or message does nothing
            // instead of completing the task twice.
            if (_ReturnObjectTCS == null) { return; }
            var returnObjectTCS = _ReturnObjectTCS;
            _NonTopmostPopup.IsOpen = false;
            _NonTopmostPopup.KeyDown -= NonTopmoustPopupKeyDown;
            // Escape closes without a message, so the message handler is removed here as well.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<CommonData>(Application.Current, CommonDataHandler);
            // Clearing both fields lets the next popup open, also from a continuation that
            // SetResult runs inline, which is why the result is set last.
            _ReturnObjectTCS = null;
            _NonTopmostPopup = null;
            returnObjectTCS.SetResult(result);
        }

        public static Task OpenAlertDialogAsync(string message, string buttonText = "OK")
        {
            var dialog = ServiceLocator.Current.GetInstance<AlertWindow>(Guid.NewGuid().ToString());
            // Turns literal backslash-n sequences into real line breaks.
            dialog.Message = message.Replace(@"\n", "\n");
            // The default "OK" is swapped for the localized PopupOk text; any other caption is
            // shown as given.
            dialog.PositiveButtonText = buttonText == "OK" ? (string)DynamicResource.Instance.PopupOk : buttonText;

            // ShowDialog runs as a task on the caller's synchronization context, so this must be
            // called from the UI thread; the returned task completes when the dialog closes.
            var uiContext = TaskScheduler.FromCurrentSynchronizationContext();
            var token     = new System.Threading.CancellationTokenSource();
            var task      = Task<bool?>.Factory.StartNew(() => dialog.ShowDialog(), token.Token, TaskCreationOptions.None, uiContext);
            return task;
        }
    }
}
