using System;
using System.Globalization;
using System.Threading;
using Microsoft.CSharp.RuntimeBinder;
using Xunit;

namespace Fenberia.Controls.Tests
{
    public class DynamicResourceTests : IDisposable
    {
        private readonly CultureInfo _UICulture = Thread.CurrentThread.CurrentUICulture;
        private readonly DynamicResource _Resource = new DynamicResource();

        public DynamicResourceTests()
        {
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentUICulture = _UICulture;
        }

        [Fact]
        public void TheIndexerGivesTheTextTheKeyWhenMissingAndEmptyForEmpty()
        {
            Assert.Equal("OK", _Resource["PopupOk"]);
            Assert.Equal("NoSuchKey", _Resource["NoSuchKey"]);
            Assert.Equal("", _Resource[""]);
        }

        [Fact]
        public void AMemberReadThroughDynamicGivesTheTextAndAMissingOneThrows()
        {
            dynamic resource = _Resource;

            Assert.Equal("OK", (string)resource.PopupOk);
            Assert.Throws<RuntimeBinderException>(() => (string)resource.NoSuchKey);
        }

        [Fact]
        public void TheKoreanTextComesBackUnderTheKoreanUICulture()
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("ko");

            Assert.Equal("확인", _Resource["PopupOk"]);
        }
    }
}
