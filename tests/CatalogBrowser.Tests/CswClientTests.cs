using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using CswServer;
using LANVARIO.Ogc.Csw;
using LANVARIO.Ogc.Csw.Client;
using LANVARIO.Ogc.Csw.Client.TeltaTroCSW;
using LANVARIO.Ogc.Filter;
using LANVARIO.Ogc.Ows.Client;
using Xunit;

namespace CatalogBrowser.Tests
{
    public class CswClientTests : IDisposable
    {
        private const string Csw = "http://www.opengis.net/cat/csw/2.0.2";
        private readonly CatalogServer m_server;
        private readonly Discovery m_discovery;

        public CswClientTests()
        {
            m_server = new CatalogServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "records.xml"));
            m_server.Start(0);
            m_discovery = new Discovery(new OGC_Service(m_server.BaseUrl, new OperationTimeouts(30000, 30000, 30000)));
        }

        public void Dispose()
        {
            m_server.Dispose();
        }

        /// <summary>
        /// Loads the raw XML into a document of its own, so the record's root element can be
        /// checked by itself.
        /// </summary>
        private static XmlElement Root(AbstractRecord record)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(record.RawValue);
            return doc.DocumentElement;
        }

        private static string Id(AbstractRecord record)
        {
            // If the record has no dc:identifier child, the indexer gives null and InnerText
            // throws, which fails the test.
            return Root(record)["identifier", "http://purl.org/dc/elements/1.1/"].InnerText;
        }

        private GetRecordsResponse Search(IFilter filter, int start, int max)
        {
            GetRecordsRequest request = m_discovery.CreateGetRecordsRequest();
            request.ElementSetName = ElementSetType.Brief;
            // A null filter matches every record, as the count of 11 after one delete shows.
            request.FilterConstraint = filter;
            request.StartPosition = start;
            request.MaxRecords = max;
            m_discovery.DebugMode = true;
            return m_discovery.GetRecords(request);
        }

        [Fact]
        public void GetRecordByIdGivesTheFullRecordAsItsOwnDocument()
        {
            // Single throws unless exactly one record comes back for the one id asked.
            GetRecordByIdResponse response = m_discovery.GetRecordById(ElementSetType.Full, null, new[] { "cat-rivers" });

            XmlElement record = Root(response.Records.Single());
            Assert.Equal("Record", record.LocalName);
            Assert.Equal("cat-rivers", Id(response.Records[0]));
            // An unknown id gives an empty record list rather than an exception, here with an
            // empty string as the schema argument.
            Assert.Empty(m_discovery.GetRecordById(ElementSetType.Full, "", new[] { "no-such-record" }).Records);
        }

        [Fact]
        public void DeleteByIdentifierRemovesTheRecordFromLaterSearches()
        {
            // As the record browser does: the manager is made before the service is set.
            Discovery discovery = new Discovery();
            Manager manager = new Manager(discovery);
            // Manager holds the Discovery itself, so a Service set afterwards still reaches the
            // delete.
            discovery.Service = m_discovery.Service;

            // This matches the record whose Identifier property equals cat-soils; the third
            // argument is null.
            IFilter filter = LANVARIO.Ogc.Filter.Utilities.CreatePropertyIsEqualToFilter("cat-soils", "Identifier", null);
            // DeleteByFilter gives the number of records deleted: 1 here, and 0 when repeated
            // below because the record is already gone.
            Assert.Equal(1, manager.DeleteByFilter(ProtocolMethod.Post, filter));

            Assert.Empty(m_discovery.GetRecordById(ElementSetType.Full, null, new[] { "cat-soils" }).Records);
            // Twelve records less the one deleted leaves 11 matching a search with no filter.
            Assert.Equal(11, Search(null, 1, 20).SearchResults.NumberOfRecordsMatched);
            Assert.Equal(0, manager.DeleteByFilter(ProtocolMethod.Post, filter));
        }

        [Fact]
        public void InsertMimdStoresARecordThatGetRecordByIdReturns()
        {
            // SupportsOperation gives a non-null answer when the server's capabilities list
            // InsertMIMD.
            Assert.NotNull(m_discovery.Service.SupportsOperation("LANVARIO.InsertMIMDMetadata"));
            InsertMIMDRequest request = new InsertMIMDRequest(m_discovery.Service.Url);
            request.MimdMetadata = "<mimd:Metadata xmlns:mimd=\"http://www.lanvario.com/teltatro/metadata/1.0\">"
                + "<mimd:identifier>new-table</mimd:identifier><mimd:title>Bus stops</mimd:title></mimd:Metadata>";
            request.TargetSchema = Csw;

            InsertMIMDResponse response = m_discovery.InsertMIMD(request);

            // The identifier comes from the mimd:identifier in the submitted document. It is then
            // used to fetch the record in the CSW schema and read its dc:title.
            Assert.Equal("new-table", response.RecordIdentifier);
            AbstractRecord record = m_discovery.GetRecordById(ElementSetType.Full, Csw, new[] { response.RecordIdentifier }).Records.Single();
            Assert.Equal("Bus stops", Root(record)["title", "http://purl.org/dc/elements/1.1/"].InnerText);
        }

        [Fact]
        public void AnExceptionReportThrowsWithTheServersText()
        {
            GetRecordsRequest request = m_discovery.CreateGetRecordsRequest();
            // The server does not know this output schema and answers with an exception report.
            // GetRecords turns that report into an OwsException whose message carries the server's
            // text, including the schema name.
            request.OutputSchema = "urn:no-such-schema";

            OwsException x = Assert.Throws<OwsException>(() => m_discovery.GetRecords(request));
            Assert.Contains("urn:no-such-schema", x.Message);
        }

        [Fact]
        public void AServerThatDoesNotAnswerFailsWithinTheTimeout()
        {
            // The listener is started but never accepts or answers, so the connection is made
            // while the HTTP request waits.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                string url = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/";
                Stopwatch watch = Stopwatch.StartNew();

                // The constructor contacts the server at once, so the 500 passed as the middle
                // timeout has to end the wait with a WebException of status Timeout.
                WebException x = Assert.Throws<WebException>(() => new OGC_Service(url, new OperationTimeouts(null, 500, null)));

                Assert.Equal(WebExceptionStatus.Timeout, x.Status);
                // 10000 ms leaves a wide margin over 500 ms, yet it still fails a request that
                // waits with no limit.
                Assert.True(watch.ElapsedMilliseconds < 10000);
            }
            finally
            {
                // Stop frees the port even when an assertion fails.
                silent.Stop();
            }
        }
    }
}
