using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Fenberia.Controls.Helpers;
using Xunit;

namespace Fenberia.Controls.Tests
{
    /// <summary>
    /// Gives each test its own folder under the temp folder, removed afterwards.
    /// </summary>
    public abstract class TempFolderTest : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "FenberiaTests", Guid.NewGuid().ToString("N"));

        protected TempFolderTest()
        {
            Directory.CreateDirectory(Folder);
        }

        protected string PathOf(string name) => Path.Combine(Folder, name);

        public virtual void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

    public class FileHelperTests : TempFolderTest
    {
        [Fact]
        public void GetInstallerTypeFileName_TakesTheFirstExeOrMsiWithTheExactCase()
        {
            Assert.Equal("patch.msi", FileHelper.GetInstallerTypeFileName(new[] { "readme.txt", "setup.EXE", "patch.msi", "app.exe" }));
            Assert.Null(FileHelper.GetInstallerTypeFileName(new[] { "readme.txt", "setup.EXE" }));
        }

        [Fact]
        public void WriteFileInfoMap_WritesAsciiEntriesEachEndingInACarriageReturn()
        {
            FileHelper.WriteFileInfoMap(PathOf("map"), new List<string> { "a.pak 12", "é" });

            Assert.Equal(Encoding.ASCII.GetBytes("a.pak 12\r?\r"), File.ReadAllBytes(PathOf("map")));
        }

        [Fact]
        public void ConcatenateFiles_JoinsTheInputsInOrderSkippingNullsAndRefusesABlankOutput()
        {
            File.WriteAllText(PathOf("1"), "one,");
            File.WriteAllText(PathOf("2"), "two");

            Assert.True(FileHelper.ConcatenateFiles(PathOf("out"), new[] { PathOf("1"), null, PathOf("2") }));
            Assert.Equal("one,two", File.ReadAllText(PathOf("out")));
            Assert.False(FileHelper.ConcatenateFiles("", new[] { PathOf("1") }));
        }
    }

    public class FileSizeHelperTests
    {
        [Theory]
        [InlineData(500, "500 B")]
        [InlineData(1536, "1.5 KB")]
        [InlineData(2048, "2 KB")]
        [InlineData(2048.0 * 1024 * 1024 * 1024 * 1024, "2048 TB")]
        public void SizeToHumanReadableText_PicksTheUnitAndDropsTrailingZeros(double size, string expected)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal(expected, FileSizeHelper.SizeToHumanReadableText(size));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }

    public class XmlHelperTests : TempFolderTest
    {
        [Fact]
        public void WriteXmlFile_WritesOneEmptyRootElement()
        {
            Assert.True(XmlHelper.WriteXmlFile(PathOf("settings.xml"), "Settings"));
            Assert.Equal("<Settings />", File.ReadAllText(PathOf("settings.xml")));
        }

        [Fact]
        public void WriteXmlFile_GivesFalseForAPathThatCannotBeWritten()
        {
            Assert.False(XmlHelper.WriteXmlFile(Path.Combine(Folder, "missing", "settings.xml"), "Settings"));
        }

        [Fact]
        public void GetXmlFromStream_ReturnsTheText()
        {
            Assert.Equal("<Game />", XmlHelper.GetXmlFromStream(new MemoryStream(Encoding.UTF8.GetBytes("<Game />"))));
        }
    }

    [DataContract]
    public class SavedSetting
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int Volume { get; set; }
    }

    public class SerializeHelperTests : TempFolderTest
    {
        [Fact]
        public void ADataContractObjectGoesToXmlAndBack()
        {
            File.WriteAllText(PathOf("s.xml"), SerializeHelper.DataContractSerializerSerialize(new SavedSetting { Name = "Main", Volume = 7 }));

            var read = SerializeHelper.ReadDataFromXmlFile<SavedSetting>(PathOf("s.xml"));

            Assert.Equal("Main", read.Name);
            Assert.Equal(7, read.Volume);
        }

        [Fact]
        public void AMissingFileOrMalformedXmlGivesNull()
        {
            File.WriteAllText(PathOf("bad.xml"), "<SavedSetting");

            Assert.Null(SerializeHelper.ReadDataFromXmlFile<SavedSetting>(PathOf("missing.xml")));
            Assert.Null(SerializeHelper.ReadDataFromXmlFile<SavedSetting>(PathOf("bad.xml")));
        }
    }

    public class DriveHelperTests
    {
        [Fact]
        public void GetTotalFreeSpace_GivesFreeBytesForATempPathAndMinusOneForARelativeOne()
        {
            Assert.True(DriveHelper.GetTotalFreeSpace(Path.Combine(Path.GetTempPath(), "x")) > 0);
            Assert.Equal(-1, DriveHelper.GetTotalFreeSpace("relative/x"));
        }
    }

    public class VcDiffHelperTests : TempFolderTest
    {
        [Fact]
        public void Decode_AppliesTheDeltaToTheOriginal()
        {
            File.WriteAllText(PathOf("original"), "The launcher version 1.0 with its files.");
            File.WriteAllText(PathOf("target"), "The launcher version 1.1 with its patched files.");
            var xdelta = System.Diagnostics.Process.Start("xdelta3", $"-e -s \"{PathOf("original")}\" \"{PathOf("target")}\" \"{PathOf("delta")}\"");
            xdelta.WaitForExit();
            Assert.Equal(0, xdelta.ExitCode);

            var result = VcDiffHelper.Decode(PathOf("original"), PathOf("delta"), PathOf("output"));

            Assert.Equal(VcDiffHelper.vcdiff_error.VCDIFF_ERROR_SUCCESS, result);
            Assert.Equal(File.ReadAllBytes(PathOf("target")), File.ReadAllBytes(PathOf("output")));
        }

        [Fact]
        public void Decode_WithAMissingOriginalFailsToOpenAndWritesNothing()
        {
            File.WriteAllText(PathOf("delta"), "delta");

            var result = VcDiffHelper.Decode(PathOf("missing"), PathOf("delta"), PathOf("output"));

            Assert.Equal(VcDiffHelper.vcdiff_error.VCDIFF_ERROR_OPEN_FILE, result);
            Assert.False(File.Exists(PathOf("output")));
        }
    }
}
