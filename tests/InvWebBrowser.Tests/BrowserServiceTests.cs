/*
 * Starts the browser service through the static ModuleInterface for each test and asks the engine
 * for custom-scheme URLs as a page would. Request goes through the engine's
 * GetRequestContent(url), which answers only schemes registered at that moment, so a null result
 * shows a scheme that was never registered, was unregistered or found no content. The constructor
 * lays out a site folder with page.html and puts secret.html one level above it, outside the site.
 * Dispose uninitializes the service and removes the temporary folder and any zip a test wrote, so
 * each test starts from a stopped service.
 */
using System;
using System.IO;
using System.IO.Compression;
using Autodesk.Inventor.WebBrowser;
using WebBrowserServiceProvider = Autodesk.Inventor.WebBrowserWV2.WebBrowserServiceProvider;
using Xunit;

namespace InvWebBrowser.Tests
{
    /// <summary>
    /// The service started through ModuleInterface, with the engine loaded from InvWebBrowserWV2.dll
    /// answering custom-scheme URLs as a page asks for them.
    /// </summary>
    public class BrowserServiceTests : IDisposable
    {
        readonly string _Folder = Directory.CreateTempSubdirectory("InvWebBrowserTests").FullName;
        readonly string _Site;
        string _Zip;

        public BrowserServiceTests()
        {
            _Site = Directory.CreateDirectory(Path.Combine(_Folder, "site")).FullName;
            File.WriteAllText(Path.Combine(_Site, "page.html"), "local page");
            File.WriteAllText(Path.Combine(_Folder, "secret.html"), "secret");
        }

        public void Dispose()
        {
            ModuleInterface.Uninitialize();
            Directory.Delete(_Folder, true);
            if (_Zip != null) { File.Delete(_Zip); }
        }

        static string Request(string url)
        {
            // The cast assumes the provider is the engine's WebBrowserServiceProvider, since only
            // that class has the URL overload of GetRequestContent.
            var engine = (WebBrowserServiceProvider)ModuleInterface.GetWebBrowserServiceProvider();
            CustomSchemeStream content = engine.GetRequestContent(url);
            if (content == null) { return null; }
            using (var reader = new StreamReader(content.Stream))
            {
                return reader.ReadToEnd();
            }
        }

        string LocalFileURL(string fileName)
        {
            return "localfile://" + fileName + "?" + Uri.EscapeDataString(_Site);
        }

        /// <summary>
        /// Writes a zip of dialog pages beside the library, where the scheme reads it, and returns
        /// its name.
        /// </summary>
        string WriteDialogsZip()
        {
            string name = "Dialogs" + Guid.NewGuid().ToString("N") + ".zip";
            // The zip goes beside the assembly that holds ModuleInterface, and the URL's query
            // then carries only its file name; a GUID in the name keeps the zips of separate tests
            // apart, and _Zip records the path so Dispose can delete it.
            _Zip = Path.Combine(Path.GetDirectoryName(typeof(ModuleInterface).Assembly.Location), name);
            using (ZipArchive archive = ZipFile.Open(_Zip, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry("pages/index.html").Open()))
            {
                writer.Write("dialog page");
            }
            return name;
        }

        [Fact]
        public void StartHandsTheSettingsToTheEngineAndRegistersBothSchemes()
        {
            string zip = WriteDialogsZip();
            string cachePath = Path.Combine(_Folder, "cache");

            // These four settings are read back from the engine below, which shows that Initialize
            // hands each of them on.
            Assert.True(ModuleInterface.Initialize(cachePath, "en-GB", "--lang=en-GB", 9222));

            IWebBrowserServiceProvider engine = ModuleInterface.GetWebBrowserServiceProvider();
            // Checks that the provider came from the InvWebBrowserWV2 assembly.
            Assert.Equal("InvWebBrowserWV2", engine.GetType().Assembly.GetName().Name);
            Assert.Equal(cachePath, engine.CachePath);
            Assert.Equal("en-GB", engine.Locale);
            Assert.Equal("--lang=en-GB", engine.CommandLineArguments);
            Assert.Equal(9222, engine.RemoteDebuggingPort);
            Assert.True(engine.IsInitialized);
            Assert.True(Directory.Exists(cachePath));
            Assert.Equal("local page", Request(LocalFileURL("page.html")));
            Assert.Equal("dialog page", Request("invdlgspages://pages/index.html?" + zip));

            ModuleInterface.Uninitialize();

            // After Uninitialize both schemes are unregistered, so the same two requests that
            // succeeded above now give null.
            Assert.False(engine.IsInitialized);
            Assert.Null(Request(LocalFileURL("page.html")));
            Assert.Null(Request("invdlgspages://pages/index.html?" + zip));
        }

        [Fact]
        public void FailedStartReportsFalseAndRegistersNoScheme()
        {
            // page.html is a file, so no cache folder can be created under it; Initialize must
            // report false instead of throwing, and leave no scheme registered.
            string cachePathUnderAFile = Path.Combine(_Site, "page.html", "cache");

            Assert.False(ModuleInterface.Initialize(cachePathUnderAFile, null, null, 0));
            Assert.Null(Request(LocalFileURL("page.html")));
        }

        [Fact]
        public void LocalFileServesOnlyFilesInItsFolder()
        {
            Assert.True(ModuleInterface.Initialize(null, null, null, 0));

            // A leading slash still resolves inside the site folder.
            Assert.Equal("local page", Request(LocalFileURL("/page.html")));
            Assert.Null(Request(LocalFileURL("../secret.html")));
            Assert.Null(Request(LocalFileURL("missing.html")));
            // otherfile is not a registered scheme, so the engine answers null before any file is
            // looked up.
            Assert.Null(Request("otherfile://page.html?" + Uri.EscapeDataString(_Site)));

            string current = Environment.CurrentDirectory;
            // With no query the scheme data is null, and the page is then expected to be found
            // relative to the current directory; finally puts the directory back so later tests
            // are not affected.
            Environment.CurrentDirectory = _Site;
            try
            {
                Assert.Equal("local page", Request("localfile://page.html"));
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
        }

        [Fact]
        public void DialogPagesServeZipEntriesInAnyCase()
        {
            Assert.True(ModuleInterface.Initialize(null, null, null, 0));
            string zip = WriteDialogsZip();

            // The triple slash makes the file name /PAGES/Index.HTML, which must still match the
            // entry pages/index.html despite the leading slash and the different case.
            Assert.Equal("dialog page", Request("invdlgspages:///PAGES/Index.HTML?" + zip));
            Assert.Null(Request("invdlgspages://pages/missing.html?" + zip));
        }
    }
}
