using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

namespace Fenberia.Controls.Example
{
    /// <summary>
    /// Does the host's part: the service locator that DialogHelper resolves its windows through,
    /// the UI dispatcher, the language given as /lang:ko, and the error popup's "RestartApp" and
    /// "ExitApp" messages.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<AlertWindow>();
            SimpleIoc.Default.Register<ErrorControl>();
            SimpleIoc.Default.Register<PopupNonTopmost>();
            DispatcherHelper.Initialize();

            // The handler closes over e, so it is kept alive rather than held weakly.
            Messenger.Default.Register<string>(this, message =>
            {
                if (message == "RestartApp")
                {
                    Process.Start(Assembly.GetEntryAssembly().Location, string.Join(" ", e.Args.Select(arg => $"\"{arg}\"")));
                }

                if (message == "RestartApp" || message == "ExitApp")
                {
                    Shutdown();
                }
            }, keepTargetAlive: true);

            if (e.ToDictionary().TryGetValue("lang", out var language))
            {
                DynamicResource.Instance.ChangeResource(language);
            }
        }
    }
}
