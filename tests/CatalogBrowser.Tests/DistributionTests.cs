/*
 * These tests feed catalogue links through their handlers and file launchers and check the
 * statements sent to the host. DistributionServer is built once for the class and returns fixed
 * bytes for each URL path over loopback HTTP. Open asks DistributionInfoHandlers for a handler,
 * runs the files it returns through FileLaunchers and collects the tables opened. The shared host
 * object is cleared and primed with answers keyed by exact query text in each test's constructor,
 * and each test then compares the host's Commands with the statements it expects. The TeltaTroHost
 * collection stops tests that share the host from running in parallel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using LANVARIO.MelsaNex;
using SchemaProviderDefinitions;
using TeltaTro.MelsaNex.Interop;
using Xunit;

namespace CatalogBrowser.Tests
{
    /// <summary>
    /// Serves the test's documents from 127.0.0.1: WFS capabilities, a tile map description and archives.
    /// </summary>
    public sealed class DistributionServer : IDisposable
    {
        /// <summary>
        /// Lives as long as the fixture; closing it in Dispose is what ends the Serve loop.
        /// </summary>
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Keyed by URL path without the query string, so a request for "/wfs?REQUEST=..." gets the
        /// "/wfs" body; any other path gets 404 and an empty body.
        /// </summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly string BaseUrl;

        public DistributionServer()
        {
            // Port 0 makes the OS pick a free loopback port, which is read back and released so
            // HttpListener can take it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            BaseUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            // ReadAllBytes throws if the Data/Distribution files are not beside the test assembly,
            // so the fixture and every test fail.
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Distribution");
            Files["/wfs"] = File.ReadAllBytes(Path.Combine(data, "wfs-capabilities.xml"));
            Files["/maps/World/description.json"] = File.ReadAllBytes(Path.Combine(data, "description.json"));
            // Carries a name and a level count but no bounds; the REST tile test opens it to show
            // bounds falling back to those of the coordinate system.
            Files["/maps/Plain/description.json"] = Encoding.UTF8.GetBytes("{\"name\":\"Plain\",\"numberOfLevels\":12}");
            MemoryStream zip = new MemoryStream();
            // The archive has to be disposed before zip.ToArray so its central directory is
            // written; ToArray still works on the closed MemoryStream.
            using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create))
            {
                foreach (string name in new[] { "roads.gst", "roads.tab" })
                {
                    // Both entries hold the same short text; only their names matter to the
                    // launchers.
                    using (StreamWriter w = new StreamWriter(archive.CreateEntry(name).Open())) w.Write("!table");
                }
            }
            // Both paths get the zip bytes; the ".tar.gz" path is used only to see which extension
            // the handler takes from the name.
            Files["/data/roads.zip"] = Files["/data/roads.tar.gz"] = zip.ToArray();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            // A background thread, so a blocked GetContext cannot keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                try
                {
                    // Blocks until a request arrives; after Close it throws, the empty catch
                    // swallows that, and IsListening ends the loop.
                    HttpListenerContext context = _listener.GetContext();
                    byte[] body;
                    // body stays null on a miss, so a 404 is sent without a body.
                    context.Response.StatusCode = Files.TryGetValue(context.Request.Url.AbsolutePath, out body) ? 200 : 404;
                    if (body != null) context.Response.OutputStream.Write(body, 0, body.Length);
                    // Close sends the response and frees the connection; without it the client
                    // waits.
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    /// <summary>
    /// Opening a record's link: its handler, then the launcher of each file, against the host stand-in.
    /// Paths hold '\' as on the host; the tests run with MONO_IOMAP=all, as .ci/run sets.
    /// </summary>
    [Collection("TeltaTroHost")]
    public class DistributionTests : IClassFixture<DistributionServer>, IDisposable
    {
        /// <summary>
        /// Only Url and Name vary between tests; Protocol and Description are always null.
        /// </summary>
        private class Link : IDistributionInfo
        {
            public string Url { get; set; }
            public string Name { get; set; }
            public string Protocol { get { return null; } }
            public string Description { get { return null; } }
        }

        /// <summary>
        /// The reply to both the session coordinate system query and the EPSG:4326 lookup, so it
        /// appears verbatim in the expected Register statements.
        /// </summary>
        private const string Wgs84 = "CoordSys Earth Projection 1, 104";
        /// <summary>
        /// One host instance reached through a static property and shared by every test in the
        /// collection, which is why each constructor clears it.
        /// </summary>
        private readonly TeltaTroApplication _host = InteropServices.TeltaTroApplication;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own root folder,
        /// deleted in Dispose.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "dist" + Guid.NewGuid().ToString("N"));
        private readonly string _dir;
        private readonly string _base;

        /// <summary>
        /// xUnit creates one DistributionServer for the class and passes the same instance to every
        /// test's constructor.
        /// </summary>
        public DistributionTests(DistributionServer server)
        {
            _base = server.BaseUrl;
            // A folder whose name holds ".tab", as the user's preference folder may.
            _dir = Path.Combine(_root, "My.Tables");
            // Also creates _root, which Dispose removes along with everything written under it.
            Directory.CreateDirectory(_dir);
            _host.Commands.Clear();
            _host.Answers.Clear();
            // Preference queries 0, 12 and 13 all answer _dir, so whichever one the code asks for,
            // its output lands in the same folder.
            foreach (int preference in new[] { 0, 12, 13 })
            {
                _host.Answers["GetPreferencePath$(" + preference + ")"] = _dir;
            }
            // Every link that opens a table reports "ROADS" because this is the answer to the
            // table-name query.
            _host.Answers["TableInfo(0, 1)"] = "ROADS";
            _host.Answers["SystemInfo(2)"] = "WindowsLatin1";
            _host.Answers["SessionInfo(2)"] = Wgs84;
            // The tile tests expect File "...\tile0001" in their statements: this temp name with
            // its ".tmp" extension removed.
            _host.Answers["TempFileName$(\"\")"] = _dir + "\\tile0001.tmp";
            _host.Answers["EPSGToCoordSysString$(\"EPSG:4326\")"] = Wgs84;
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// Opens a link as MetadataManager.LaunchUrlDelegateMethod does and gives the tables the launchers opened.
        /// </summary>
        private List<string> Open(string url, string name = null)
        {
            Link link = new Link { Url = url, Name = name };
            IDistributionInfoHandler handler = DistributionInfoHandlers.GetHandler(link);
            List<string> tables = new List<string>();
            try
            {
                // Handle may return null, which the loop treats as no files.
                List<FileLaunchInfo> files = handler.Handle(link);
                // The list acts as a first-in first-out queue: the head is taken off and launched,
                // and any files the launcher returns, such as those from an unpacked archive, are
                // added at the tail until none remain.
                while (files != null && files.Count != 0)
                {
                    FileLaunchInfo file = files[0];
                    files.RemoveAt(0);
                    string table = null;
                    // table is passed by ref and stays null unless the launcher opened a table.
                    List<FileLaunchInfo> more = FileLaunchers.GetLauncher(file).Launch(file, ref table);
                    if (table != null) tables.Add(table);
                    if (more != null) files.AddRange(more);
                }
            }
            finally
            {
                // Runs even when Handle or a launcher throws, as in the failed-write test, so the
                // handler's cleanup always happens.
                handler.Cleanup();
            }
            return tables;
        }

        private static string OpenTable(string path, string alias = null)
        {
            // FileInfo.FullName turns the path into a full one; the As clause is added only when
            // an alias is given.
            return "Open Table \"" + new FileInfo(path).FullName + "\"" + (alias == null ? "" : " As \"" + alias + "\"") + " View Automatic";
        }

        private static XmlDocument Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return doc;
        }

        [Fact]
        public void WmsGetMapWritesItsDefinitionBesideTheTableInInvariantNumbers()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German culture writes -122.5 as "-122,5", so the dotted numbers asserted below show
            // the definition is written in invariant form.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(new[] { "ROADS" }, Open("http://127.0.0.1/wms?SERVICE=WMS&REQUEST=GetMap&VERSION=1.1.1&LAYERS=roads" +
                    "&SRS=EPSG:4326&BBOX=-122.5,37.25,-121.75,38&FORMAT=image/png", "Bay Roads"));
            }
            finally
            {
                // Restored in finally so a failing Open cannot leave German culture on the thread
                // for later tests.
                Thread.CurrentThread.CurrentCulture = culture;
            }
            // The link name becomes the file names as given, "Bay Roads.tab", while the alias in
            // the Open statement is "BAY_ROADS": space replaced by an underscore and upper-cased.
            string tab = _dir + "\\Bay Roads.tab", xml = _dir + "\\Bay Roads.xml";
            Assert.Equal(new[] { "Register Table \"" + xml + "\" Type \"WMS\" " + Wgs84 + " into \"" + tab + "\"", OpenTable(tab, "BAY_ROADS") }, _host.Commands);
            XmlDocument doc = Load(xml);
            // Only the part of the link up to and including '?' is kept as the GetMap address; the
            // query parameters go into the layer and box below.
            Assert.Equal("http://127.0.0.1/wms?", doc.SelectSingleNode("/MI_WMS_DEFINITION/HTTP/@GetMap").Value);
            Assert.Equal("roads", doc.SelectSingleNode("//Layer/Name").InnerText);
            XmlNode box = doc.SelectSingleNode("//Layer/BoundingBox");
            // BBOX "-122.5,37.25,-121.75,38" is split into minx, miny, maxx, maxy, with SRS taken
            // from the link.
            Assert.Equal("-122.5 37.25 -121.75 38 EPSG:4326", string.Join(" ", box.Attributes["minx"].Value, box.Attributes["miny"].Value,
                box.Attributes["maxx"].Value, box.Attributes["maxy"].Value, box.Attributes["SRS"].Value));
        }

        [Fact]
        public void WmsCrsThatIsNoEpsgCodeIsChosenByTheUser()
        {
            // CRS:84 is no EPSG code, so the projection comes from ChooseProjection and is turned
            // back into EPSG 4326, written lower case as "epsg:4326".
            _host.Answers["ChooseProjection$(\"\", True)"] = "Earth Projection 1, 0";
            _host.Answers["CoordSysStringToEPSG(\"Earth Projection 1, 0\")"] = "4326";
            Open("http://127.0.0.1/wms?REQUEST=GetMap&VERSION=1.3.0&LAYERS=roads&CRS=CRS:84", "Roads");
            Assert.EndsWith(".xml\" Type \"WMS\" Earth Projection 1, 0 into \"" + _dir + "\\Roads.tab\"", _host.Commands[0]);
            Assert.Equal("epsg:4326", Load(_dir + "\\Roads.xml").SelectSingleNode("/MI_WMS_DEFINITION/SRS").InnerText);
        }

        [Fact]
        public void WfsGetFeatureTakesTheSrsOfItsTypeFromTheCapabilities()
        {
            // EPSG:26713 is the SRS listed for topp:roads in the capabilities served at /wfs; this
            // answer maps it to the host's coordinate system.
            _host.Answers["EPSGToCoordSysString$(\"EPSG:26713\")"] = "CoordSys Earth Projection 8, 74, \"m\", -105, 0, 0.9996, 500000, 0";
            Assert.Equal(new[] { "ROADS" }, Open(_base + "wfs?SERVICE=WFS&VERSION=1.0.0&REQUEST=GetFeature&TYPENAME=topp:roads", "Roads"));
            string tab = _dir + "\\Roads.tab", xml = _dir + "\\Roads.xml";
            Assert.Equal(new[] { "Register Table \"" + xml + "\" Type \"WFS\" Charset \"WindowsLatin1\" " +
                "CoordSys Earth Projection 8, 74, \"m\", -105, 0, 0.9996, 500000, 0 Into \"" + tab + "\"", OpenTable(tab, "ROADS") }, _host.Commands);
            XmlDocument doc = Load(xml);
            // local-name() matches the elements whatever namespace prefix the writer used; the
            // stored URL is the link with its query removed.
            Assert.Equal(_base + "wfs", doc.SelectSingleNode("//*[local-name()='GetFeature']/@URL").Value);
            XmlNode feature = doc.SelectSingleNode("//*[local-name()='Feature']");
            Assert.Equal("topp:roads EPSG:26713", feature.Attributes["Name"].Value + " " + feature.Attributes["srsName"].Value);
        }

        [Fact]
        public void WfsDefinitionThatFailedToWriteCanBeWrittenAgain()
        {
            // A lone surrogate cannot be written as XML.
            Assert.ThrowsAny<ArgumentException>(() => Open(_base + "wfs?REQUEST=GetFeature&TYPENAME=topp:roads\uD800", "Roads"));
            // Same name and folder as the failed call, so this only passes if the earlier failure
            // left nothing in the way of a fresh write.
            Assert.Equal(new[] { "ROADS" }, Open(_base + "wfs?REQUEST=GetFeature&TYPENAME=topp:roads", "Roads"));
        }

        [Fact]
        public void OpenStreetMapTileUrlBecomesATileServerTable()
        {
            // Tile links open no table, so the list is empty; "5/10/12" in the link becomes
            // {LEVEL}/{ROW}/{COL} and "OSM Streets" becomes OSM_Streets.
            Assert.Empty(Open("http://a.tile.openstreetmap.org/5/10/12.png", "OSM Streets"));
            Assert.Equal(new[] { "Create Table OSM_Streets File \"" + _dir + "\\tile0001\" Type TILESERVER TileType \"LevelRowColumn\"" +
                " URL \"http://a.tile.openstreetmap.org/{LEVEL}/{ROW}/{COL}.png\" StartTileNum 0 MaxLevel 18 MinLevel 0 Height 256" +
                " CoordSys Earth Projection 10, 157, \"m\", 0 Bounds (-20037508.343, -20037508.343) (20037508.343, 20037508.343)",
                "Map From OSM_Streets" }, _host.Commands);
        }

        [Fact]
        public void TileServerAttributionIsOneQuotedString()
        {
            IDistributionInfoHandler handler = DistributionInfoHandlers.GetHandler(new Link { Url = "http://a.tile.openstreetmap.org/5/10/12.png" });
            MapBasicTileParams tileParams = new MapBasicTileParams("OSM", MapBasicTileParams.TileType.LevelRowColumn,
                "http://a.tile.openstreetmap.org/{LEVEL}/{ROW}/{COL}.png", MapBasicTileParams.StartTileNum.Zero, 18, 256, Wgs84);
            tileParams.AttributionText = "Map data \"OpenStreetMap\" contributors";
            // BuildMapBasicCreateTableStatement is a non-public instance method on the handler's
            // base type, reached by reflection; renaming or moving it breaks this test.
            string statement = (string)handler.GetType().BaseType.GetMethod("BuildMapBasicCreateTableStatement",
                BindingFlags.NonPublic | BindingFlags.Instance).Invoke(handler, new object[] { tileParams });
            // Quotes inside the attribution are doubled so the whole text stays one quoted string.
            Assert.EndsWith(" Height 256 AttributionText \"Map data \"\"OpenStreetMap\"\" contributors\" " + Wgs84, statement);
        }

        [Fact]
        public void RestTileServerTakesEachGoodValueOfItsDescription()
        {
            // The description's tileHeight (-1) is no tile size; the values after it still count.
            _host.Answers["EPSGToCoordSysString$(\"epsg:3857\")"] = "CoordSys Earth Projection 10, 157, \"m\", 0 Bounds (-1, -1) (1, 1)";
            // "5/3:4" becomes {LEVEL}/{ROW}:{COL}; the expected Width 512 and Bounds(-100.5,-50)
            // (100,50) are read from the World description despite its bad tileHeight.
            Open(_base + "maps/World/5/3:4/tile.png", "Streets");
            Assert.Equal("Create Table Streets File \"" + _dir + "\\tile0001\" Type TILESERVER TileType \"LevelRowColumn\" URL \"" + _base +
                "maps/World/{LEVEL}/{ROW}:{COL}/tile.png\" StartTileNum 1 MaxLevel 12 Height 256 Width 512" +
                " CoordSys Earth Projection 10, 157, \"m\", 0 Bounds(-100.5,-50) (100,50)", _host.Commands[0]);
            // A description without bounds keeps those of the coordinate system.
            Open(_base + "maps/Plain/5/3:4/tile.png", "Plain");
            // Index 2 because the World open recorded two statements first; with no bounds in its
            // description, Plain keeps the (-1, -1) (1, 1) bounds of the answered coordinate
            // system.
            Assert.EndsWith(" MaxLevel 12 Height 256 CoordSys Earth Projection 10, 157, \"m\", 0 Bounds (-1, -1) (1, 1)", _host.Commands[2]);
        }

        [Fact]
        public void LocalTableAndFileLinkOpenTheTable()
        {
            string path = Path.Combine(_dir, "roads.tab"), spaced = Path.Combine(_dir, "my roads.tab");
            Assert.Equal(new[] { "ROADS" }, Open(path, "Roads"));
            // The file URI encodes the space as %20, yet the Open statement holds the plain path
            // with a space.
            Assert.Equal(new[] { "ROADS" }, Open(new Uri(spaced).AbsoluteUri, "Roads"));
            Assert.Equal(new[] { OpenTable(path), OpenTable(spaced) }, _host.Commands);
        }

        [Fact]
        public void ZipIsDownloadedUnpackedAndItsTableOpenedBeforeItsGeoset()
        {
            // The served zip holds roads.gst and roads.tab, yet only one Open Table statement is
            // recorded.
            Assert.Equal(new[] { "ROADS" }, Open(_base + "data/roads.zip", "Roads"));
            // The launcher names the unpacked files in lower case.
            string path = Assert.Single(Directory.GetFiles(_dir, "*.tab", SearchOption.AllDirectories));
            Assert.Equal(new[] { OpenTable(path.ToLowerInvariant()) }, _host.Commands);
        }

        [Fact]
        public void ArchiveLinkTakesTheExtensionThatEndsTheName()
        {
            Link link = new Link { Url = _base + "data/roads.tar.gz" };
            IDistributionInfoHandler handler = DistributionInfoHandlers.GetHandler(link);
            // For "roads.tar.gz" FileInfo.Extension is the part after the last dot, ".gz".
            Assert.Equal(".gz", handler.Handle(link)[0].FileInfo.Extension);
            handler.Cleanup();
        }

        [Fact]
        public void ShapefileIsRegisteredAndLinkedUnderItsTableName()
        {
            // The shapefile sits under _root, but its table is registered in the preference folder
            // as "roads.Tab", with a lower-case base name.
            string shp = Path.Combine(_root, "Roads.shp"), tab = _dir + "\\roads.Tab";
            Assert.Equal(new[] { "ROADS" }, Open(shp));
            Assert.Equal(new[] { "Register Table \"" + new FileInfo(shp).FullName + "\" TYPE SHAPEFILE Charset \"WindowsLatin1\" " + Wgs84 +
                " PersistentCache Off Into \"" + tab + "\"", OpenTable(tab) }, _host.Commands);
        }

        /// <summary>
        /// MetadataManager.DistributionOptionActionsDelegateMethod gives the action of the handler chosen here
        /// (WebArchive 1 ... File 7, Unknown 0); Mono cannot load MetadataManager, whose fields are WPF types.
        /// </summary>
        [Fact]
        public void HandlerFollowsTheLink()
        {
            // Kept in the same order as the expected handler names below.
            string[] links =
            {
                _base + "data/roads.zip",
                "http://127.0.0.1/wms?REQUEST=GetMap&LAYERS=roads",
                _base + "wfs?REQUEST=GetFeature&TYPENAME=topp:roads",
                "http://a.tile.openstreetmap.org/5/10/12.png",
                _base + "maps/World/5/3:4/tile.png",
                "http://ecn.t0.tiles.virtualearth.net/tiles/r0230.png?g=587",
                new Uri(Path.Combine(_dir, "tiles", "roads.tab")).AbsoluteUri,
                "http://example.org/search?lang=en",
                "http://www.7zip.org/",
            };
            // Drops "DistributionInfoHandler" from the type name, e.g. WmsDistributionInfoHandler
            // gives "Wms".
            string[] handlers = Array.ConvertAll(links, url =>
                DistributionInfoHandlers.GetHandler(new Link { Url = url }).GetType().Name.Replace("DistributionInfoHandler", ""));
            Assert.Equal(new[] { "WebArchive", "Wms", "Wfs", "OpenStreetMapTileServer", "TeltaTroRestTileServer", "BingTileServer",
                "File", "Unknown", "Unknown" }, handlers);
            // Picking handlers sends no statements to the host.
            Assert.Empty(_host.Commands);
        }
    }
}
