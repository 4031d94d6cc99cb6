using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using CatalogServicesUI;
using CswServer;
using LANVARIO.Ogc.Csw;
using LANVARIO.Ogc.Csw.Client;
using Xunit;

namespace CatalogBrowser.Tests
{
    public class CatalogServicesTests
    {
        /// <summary>
        /// Reports catalog addresses as the host's library service does, empty entries included.
        /// </summary>
        private class LibraryServiceUrls : ILibSrvcCSWURLAccessor
        {
            /// <summary>
            /// These are semicolon-separated addresses. Split keeps empty pieces, so "a;;b;" adds
            /// four entries to the collection, two of them empty.
            /// </summary>
            public string List;

            public bool GetCatalogURLS(ObservableCollection<string> CatalogURLS)
            {
                foreach (string url in List.Split(';'))
                    CatalogURLS.Add(url);
                return true;
            }
        }

        private static int FreePort()
        {
            // Binding port 0 lets the system choose an unused port. Stopping the listener at once
            // leaves nothing listening there.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void ServerListIsWrittenAndReadBackWithTheLibraryCatalogs()
        {
            // A fresh random folder means Write never meets a list from an earlier run. The
            // finally block deletes the folder with its contents.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                Servers servers = new Servers();
                servers.Add(new Server { Alias = "Local", Url = "http://127.0.0.1:8001/csw", IsDataCatalog = true, RequiresQueryNamespaces = true,
                    DefaultGetRecordsOutputSchema = "http://www.isotc211.org/2005/gmd" });
                servers.Add(new Server { Alias = "Library", Url = "http://127.0.0.1:8002/csw", IsLibraryCatalog = true });
                // Write puts the list in the folder under the name MICSWServers.xml, which is the
                // file loaded back below.
                servers.Write(folder);

                Servers read = new Servers();
                // Traced through the accessor's list, 8003 is added as a library catalog and the
                // two empty pieces add nothing. 8001 is already in the file as Local, so it is not
                // added again. That gives a Count of 2: Local at 8001 and the library entry at
                // 8003.
                read.CSWURLAccessor = new LibraryServiceUrls { List = "http://127.0.0.1:8003/csw;;http://127.0.0.1:8001/csw;" };
                read.Load(Path.Combine(folder, "MICSWServers.xml"));

                Assert.Equal(2, read.Count);
                Server local = read.FetchByURL("http://127.0.0.1:8001/csw");
                Assert.Equal("Local", local.Alias);
                // Browsable reads back true even though it was never set when the list was
                // written.
                Assert.True(local.IsDataCatalog && local.RequiresQueryNamespaces && local.Browsable && !local.IsLibraryCatalog);
                Assert.Equal("http://www.isotc211.org/2005/gmd", local.DefaultGetRecordsOutputSchema);
                // Only the GetRecords output schema was set, so the GetRecordById schema reads
                // back as null and does not copy the other.
                Assert.Null(local.DefaultGetRecordByIDOutputSchema);
                Assert.True(read.FetchByURL("http://127.0.0.1:8003/csw").IsLibraryCatalog);
                // The library entry saved at 8002 is not read back, so library catalogs come only
                // from the accessor.
                Assert.Null(read.FetchByURL("http://127.0.0.1:8002/csw"));

                // A list that was never written holds only the library catalogs.
                read.Load(Path.Combine(folder, "missing.xml"));
                // Load on a missing file does not throw, and it replaces what the earlier Load put
                // in. The two entries are 8003 and 8001 from the accessor; with no file entry to
                // claim 8001, both are library catalogs, and Local is gone.
                Assert.Equal(2, read.Count);
                Assert.All(read, s => Assert.True(s.IsLibraryCatalog));
            }
            finally
            {
                // The recursive delete removes MICSWServers.xml along with the folder.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SearchOfAListedServerPagesToTheEndInTheAskedElementSet()
        {
            using (CatalogServer stub = new CatalogServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "records.xml")))
            {
                // Start(0) lets the server take any free port, and BaseUrl then carries that port.
                stub.Start(0);
                Server server = new Server { Alias = "Stand-in", Url = stub.BaseUrl };
                // The stand-in takes new MIMD records, so it is offered for creating one.
                Assert.True(server.IsTeltaTroDeveloper);

                // The requests GetRecordsHelper.GetRecords builds, page after page as
                // ResultsView.Next asks for them until its end test holds.
                Discovery discovery = new Discovery(new OGC_Service(server.Url, server.Capabilities, ConfigurationData.TimeoutConfigurationData));
                // With MaxRecords 5 and 12 matches, the pages start at 1, 6 and 11.
                ServerBrowseInfo info = new ServerBrowseInfo(server) { MaxRecords = 5 };
                List<string> ids = new List<string>();
                do
                {
                    // On the first pass NextRecord is still 0, so the search starts at 1. Later
                    // passes start where the previous page said to.
                    info.CurrentStartPosition = (info.NextRecord > 0) ? info.NextRecord : 1;
                    GetRecordsRequest req = discovery.CreateGetRecordsRequest();
                    req.ElementSetName = ElementSetType.Standard;
                    req.StartPosition = info.CurrentStartPosition;
                    req.MaxRecords = info.MaxRecords;
                    CswSearchResults page = discovery.GetRecords(req).SearchResults;
                    info.NextRecord = page.NextRecord;
                    info.CurrrentNumberOfRecordsMatched = page.NumberOfRecordsMatched;
                    foreach (AbstractRecord record in page.Records)
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(record.RawValue);
                        // The Standard element set comes back as SummaryRecord roots.
                        Assert.Equal("SummaryRecord", doc.DocumentElement.LocalName);
                        ids.Add(doc.DocumentElement["identifier", "http://purl.org/dc/elements/1.1/"].InnerText);
                    }
                } while (info.NextRecord > 0 && info.NextRecord <= info.CurrrentNumberOfRecordsMatched);

                Assert.Equal(11, info.CurrentStartPosition);
                Assert.Equal(12, info.CurrrentNumberOfRecordsMatched);
                // Twelve distinct identifiers show that all twelve matched records were seen
                // across the pages.
                Assert.Equal(12, new HashSet<string>(ids).Count);
            }
        }

        [Fact]
        public void UnreachableServerHasNoCapabilitiesAndOffersNothing()
        {
            // FreePort gives a port with nothing listening on it, so requests to this address
            // cannot connect.
            Server server = new Server { Alias = "Down", Url = "http://127.0.0.1:" + FreePort() + "/csw" };

            // Capabilities comes back null rather than throwing, and Available holds false, not
            // null.
            Assert.Null(server.Capabilities);
            Assert.False(server.Available.Value);
            // Without capabilities, the server is offered neither for creating records nor for
            // editing.
            Assert.False(server.IsTeltaTroDeveloper);
            Assert.False(server.CanEdit);
        }
    }
}
