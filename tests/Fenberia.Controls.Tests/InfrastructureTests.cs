using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fenberia.Controls.Helpers;
using Fenberia.Controls.Infrastructure;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Win32;
using Xunit;

namespace Fenberia.Controls.Tests
{
    public class ObjectInjectorTests
    {
        public class Service
        {
        }

        [Fact]
        public void ProvideValue_ResolvesTheRegisteredServiceOrAllOfItsInstances()
        {
            SimpleIoc.Default.Register<Service>();
            try
            {
                var instance = SimpleIoc.Default.GetInstance<Service>();

                Assert.Same(instance, new ObjectInjector { SubjectType = typeof(Service) }.ProvideValue(null));
                var all = (IEnumerable<object>)new ObjectInjector { SubjectType = typeof(Service), IsArray = true }.ProvideValue(null);
                Assert.Equal(new object[] { instance }, all.ToArray());
            }
            finally
            {
                SimpleIoc.Default.Unregister<Service>();
            }
        }

        [Fact]
        public void ProvideValue_WithoutSubjectTypeThrows()
        {
            Assert.Throws<NullReferenceException>(() => new ObjectInjector().ProvideValue(null));
        }
    }

    public class AsyncRelayCommandTests
    {
        [Fact]
        public async Task ExecuteAsync_RunsTheDelegate()
        {
            var runs = 0;
            var command = new AsyncRelayCommand(() => Task.Run(() => runs++));

            await command.ExecuteAsync(null);

            Assert.Equal(1, runs);
        }

        [Fact]
        public void CanExecute_FollowsCanExecuteAndIsTrueWithoutIt()
        {
            var allowed = false;
            var command = new AsyncRelayCommand(() => Task.CompletedTask, () => allowed);

            Assert.False(command.CanExecute(null));
            allowed = true;
            Assert.True(command.CanExecute(null));
            Assert.True(new AsyncRelayCommand(() => Task.CompletedTask).CanExecute(null));
        }
    }

    public class StackExtensionsTests
    {
        [Fact]
        public void PeekOrDefault_GivesDefaultWhenEmptyElseTheTopWhichStays()
        {
            var stack = new Stack<string>();
            Assert.Null(stack.PeekOrDefault());

            stack.Push("bottom");
            stack.Push("top");

            Assert.Equal("top", stack.PeekOrDefault());
            Assert.Equal(2, stack.Count);
        }
    }

    /// <summary>
    /// Sets and removes the HTTP open command in the registry, and puts back what it held before.
    /// </summary>
    public class WebHelperTests : IDisposable
    {
        private const string CommandKey = @"HTTP\shell\open\command";
        private readonly object _Saved = Registry.ClassesRoot.OpenSubKey(CommandKey)?.GetValue(null);

        public void Dispose()
        {
            Registry.ClassesRoot.DeleteSubKeyTree(CommandKey, false);
            if (_Saved != null)
            {
                using (var key = Registry.ClassesRoot.CreateSubKey(CommandKey))
                {
                    key.SetValue(null, _Saved);
                }
            }
        }

        [Fact]
        public void AntiCacheUrl_AppendsTheTimeAsAQueryParameter()
        {
            Assert.Matches(@"^https://a\.test/n\.html\?v=\d{14}$", WebHelper.AntiCacheUrl("https://a.test/n.html"));
            Assert.Matches(@"^https://a\.test/n\.html\?x=1&v=\d{14}$", WebHelper.AntiCacheUrl("https://a.test/n.html?x=1"));
            Assert.Equal("", WebHelper.AntiCacheUrl(""));
        }

        [Fact]
        public void ABrowserIsFoundOnlyWhenTheHttpOpenCommandIsSet()
        {
            using (var key = Registry.ClassesRoot.CreateSubKey(CommandKey))
            {
                key.SetValue(null, "\"/opt/web/Browser.exe\" -url \"%1\"");
            }

            Assert.Equal("/opt/web/browser.exe", WebHelper.GetSystemDefaultBrowserPath());
            Assert.True(WebHelper.HasSystemDefaultBrowser());

            Registry.ClassesRoot.DeleteSubKeyTree(CommandKey, false);
            Assert.False(WebHelper.HasSystemDefaultBrowser());
        }
    }
}
