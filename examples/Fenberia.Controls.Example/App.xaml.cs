using System.Windows;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Threading;

namespace Fenberia.Controls.Example
{
    /// <summary>
    /// Does the host's part: the service locator that DialogHelper resolves its windows through,
    /// the UI dispatcher, and the language given as /lang:ko.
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

            if (e.ToDictionary().TryGetValue("lang", out var language))
            {
                DynamicResource.Instance.ChangeResource(language);
            }
        }
    }
}
