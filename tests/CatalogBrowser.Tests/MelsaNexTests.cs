/*
 * These tests cover parts of the plug-in with no GUI: options saved to and read from XML,
 * catalogue addresses read from the library service, CRS translations loaded from a config file,
 * and InteropHelper calls that query or command the host. Internal classes are reached by
 * reflection by name through Call. Host answers are keyed by exact query text and cleared in each
 * constructor, and the asserted statements are read from Commands. Each test gets its own temp
 * folder, deleted in Dispose.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Xml;
using LANVARIO.MelsaNex;
using LANVARIO.Ogc.Csw;
using TeltaTro.MelsaNex.Interop;
using Xunit;

namespace CatalogBrowser.Tests
{
    /// <summary>
    /// The GUI-free pieces that MetadataManager's entries call, through the host stand-in.
    /// MetadataManager itself holds WPF-typed fields, so Mono cannot load it.
    /// </summary>
    [Collection("TeltaTroHost")]
    public class MelsaNexTests : IDisposable
    {
        /// <summary>
        /// Shared host instance, cleared in the constructor so answers and commands from earlier
        /// tests do not leak in.
        /// </summary>
        private readonly TeltaTroApplication m_host = InteropServices.TeltaTroApplication;
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public MelsaNexTests()
        {
            m_host.Commands.Clear();
            m_host.Answers.Clear();
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        /// <summary>Calls a static method of an internal class of the plug-in.</summary>
        private static object Call(string type, string method, object[] args)
        {
            // The type is looked up by full name in the assembly that holds CatalogBrowserOptions;
            // GetType returns null if the class is renamed, and GetMethod(method) finds only
            // public methods.
            Type t = typeof(CatalogBrowserOptions).Assembly.GetType("LANVARIO.MelsaNex." + type);
            return t.GetMethod(method).Invoke(null, args);
        }

        [Fact]
        public void OptionsFileIsCreatedWithDefaultsThenWrittenAndReadBack()
        {
            string file = Path.Combine(m_dir, "CatalogBrowserOptions.xml");
            // The file does not exist yet; loading it creates it with the default values checked
            // next.
            CatalogBrowserOptions options = CatalogBrowserOptions.LoadFromFile(file);
            Assert.True(File.Exists(file));
            Assert.Equal(25, options.PageSize);
            Assert.Equal(60000, options.GetRecordsTimeout);

            options.PageSize = 40;
            options.GetCapabilitiesTimeout = 5000;
            options.ShowTableListMenuOptions = false;
            options.DefaultView = ElementSetType.Full;
            options.BBoxOverlayStyle.Pen.Blue = 200;
            options.BBoxOverlayStyle.Brush.ForegroundColor = 65280;
            options.DockWindowState.Floating = false;
            options.DockWindowState.DockState.Position = DockPosition.DOCKED_BOTTOM;
            options.DockWindowState.DockState.CX = 320;
            options.RecordDetailWindowPosition = new Rectangle(5, 6, 300, 200);
            options.WriteToFile(file);

            CatalogBrowserOptions read = CatalogBrowserOptions.LoadFromFile(file);
            Assert.Equal(40, read.PageSize);
            Assert.Equal(5000, read.TimeoutConfigurationData.GetCapabilitiesTimeout);
            Assert.False(read.ShowTableListMenuOptions);
            // Never set above, so this checks that an untouched option keeps its default of true
            // across the write and read.
            Assert.True(read.ShowLayerControlMenuOptions);
            Assert.Equal(ElementSetType.Full, read.DefaultView);
            Assert.Equal(200, read.BBoxOverlayStyle.Pen.Blue);
            Assert.Equal(65280, read.BBoxOverlayStyle.Brush.ForegroundColor);
            Assert.False(read.DockWindowState.Floating);
            Assert.Equal(DockPosition.DOCKED_BOTTOM, read.DockWindowState.DockState.Position);
            Assert.Equal(320, read.DockWindowState.DockState.CX);
            Assert.Equal(new Rectangle(5, 6, 300, 200), read.RecordDetailWindowPosition);
        }

        [Fact]
        public void OptionsFileClampsAnOutOfRangePenWidth()
        {
            string file = Path.Combine(m_dir, "CatalogBrowserOptions.xml");
            // Writes a file of defaults, then the Pen Width attribute is changed to 12 directly in
            // the XML so the loader sees an out-of-range value.
            new CatalogBrowserOptions().WriteToFile(file);
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            ((XmlElement)doc.GetElementsByTagName("Pen")[0]).SetAttribute("Width", "12");
            doc.Save(file);

            // A width of 12 is read back as 7, the top of the accepted range.
            Assert.Equal(7, CatalogBrowserOptions.LoadFromFile(file).BBoxOverlayStyle.Pen.Width);
        }

        [Fact]
        public void LibraryServiceCatalogUrlsSkipEmptyEntries()
        {
            // Query 1 answers "1" and query 4 the semicolon-separated list; the trailing ';'
            // leaves an empty piece that must not become an address.
            m_host.Answers["libraryserviceinfo(1)"] = "1";
            m_host.Answers["libraryserviceinfo(4)"] = "http://127.0.0.1:8080/csw;http://127.0.0.1:8081/csw;";
            ObservableCollection<string> urls = new ObservableCollection<string>();
            Assert.True(new MelsaNexLibSrvcCSWURLAccessor().GetCatalogURLS(urls));
            Assert.Equal(new[] { "http://127.0.0.1:8080/csw", "http://127.0.0.1:8081/csw" }, urls);

            // A library service that lists nothing reads no address.
            m_host.Answers["libraryserviceinfo(4)"] = "";
            urls.Clear();
            // An empty list gives false and adds nothing.
            Assert.False(new MelsaNexLibSrvcCSWURLAccessor().GetCatalogURLS(urls));
            Assert.Empty(urls);
        }

        [Fact]
        public void CrsTranslationsLoadPastARepeatedName()
        {
            string config = Path.Combine(m_dir, "CatalogServicesUI.dll.config");
            // Two external names share one host value, so loading must accept a repeated value.
            File.WriteAllText(config, "<configuration><CrsTranslations>" +
                "<Translation External=\"urn:ogc:def:crs:EPSG::4326\" TeltaTro=\"CoordSys Earth Projection 1, 104\" />" +
                "<Translation External=\"epsg:4326\" TeltaTro=\"CoordSys Earth Projection 1, 104\" />" +
                "<Translation External=\"epsg:3857\" TeltaTro=\"CoordSys Earth Projection 10, 157\" />" +
                "</CrsTranslations></configuration>");
            object translator = Call("CoordSysTranslator", "LoadTranslations", new object[] { config });
            // ExternalToTeltaTro is also called by reflection, on the translator instance
            // LoadTranslations returned.
            Func<string, string> toHost = crs => (string)translator.GetType().GetMethod("ExternalToTeltaTro").Invoke(translator, new object[] { crs });

            Assert.Equal("CoordSys Earth Projection 1, 104", toHost("urn:ogc:def:crs:EPSG::4326"));
            Assert.Equal("CoordSys Earth Projection 1, 104", toHost("epsg:4326"));
            Assert.Equal("CoordSys Earth Projection 10, 157", toHost("epsg:3857"));
            // A name with no translation is returned unchanged.
            Assert.Equal("epsg:27700", toHost("epsg:27700"));
        }

        [Fact]
        public void MapperBoundsAreReadInLongitudeLatitudeAndTheSessionCoordSysRestored()
        {
            // The session coordinate system, which must be put back after the bounds are read.
            m_host.Answers["SessionInfo(2)"] = "Earth Projection 8, 104, \"m\", 3, 0, 0.9996, 500000, 0";
            m_host.Answers["MapperInfo(7, 5)"] = "-2.5";
            m_host.Answers["MapperInfo(7, 6)"] = "50.25";
            m_host.Answers["MapperInfo(7, 7)"] = "1.75";
            m_host.Answers["MapperInfo(7, 8)"] = "52";
            // Reflection writes out or ref results back into this array, which is how the four
            // bounds are read after the call.
            object[] args = { 7, 0.0, 0.0, 0.0, 0.0 };

            Call("InteropHelper", "GetMapperBoundsWGS84", args);

            // Index 0, the mapper id, stays 7; indices 1 to 4 take west, south, east and north
            // from MapperInfo queries 5 to 8.
            Assert.Equal(new object[] { 7, -2.5, 50.25, 1.75, 52.0 }, args);
            // The session is switched to longitude/latitude first and then restored to the value
            // answered above.
            Assert.Equal(new[] { "Set CoordSys Earth Projection 1, 104",
                "Set CoordSys Earth Projection 8, 104, \"m\", 3, 0, 0.9996, 500000, 0" }, m_host.Commands);
        }

        [Fact]
        public void TableMetadataKeysAreWrittenAsOneQuotedKeyEach()
        {
            // The key "CatalogBrowser\ServerURL\" has its trailing backslash removed and a leading
            // one added; quotes in the value are doubled.
            Call("InteropHelper", "SetTableMetadata", new object[] { "Roads", "CatalogBrowser\\ServerURL\\", "http://127.0.0.1:8080/csw?q=\"a\"" });
            Call("InteropHelper", "SetTableMetadata", new object[] { "Roads", "\\CatalogBrowser\\RecordID", "rec-1" });

            Assert.Equal(new[] {
                "Metadata Table Roads SetKey \"\\CatalogBrowser\\ServerURL\" To \"http://127.0.0.1:8080/csw?q=\"\"a\"\"\"",
                "Metadata Table Roads SetKey \"\\CatalogBrowser\\RecordID\" To \"rec-1\"" }, m_host.Commands);
        }
    }
}
