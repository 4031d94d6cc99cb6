/*
 * Check the OWS capabilities parser and BoundingBox corner text. Capabilities come from a sample
 * file fetched through a file URI, so the parser gets a WebResponse just as from a server; the box
 * test parses and formats corner strings, including under a decimal-comma culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using LANVARIO.Ogc.Ows;
using LANVARIO.Ogc.Ows.Client;
using Xunit;

namespace CatalogBrowser.Tests
{
    public class OwsTests
    {
        private static WebResponse Open(string file)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Ows", file);
            // WebRequest.Create on a file URI gives a file request, so no network is needed; the
            // sample must sit in Data/Ows beside the test assembly.
            return WebRequest.Create(new Uri(path)).GetResponse();
        }

        [Fact]
        public void CapabilitiesSectionsAreRead()
        {
            GetCapabilitiesResponseBase caps = new GetCapabilitiesResponseBase(Open("Capabilities.xml"));

            Assert.Equal(new[] { "Test catalog" }, caps.ServiceIdentification.Titles);
            Assert.Equal(new[] { "roads", "rivers" }, caps.ServiceIdentification.Keywords);
            Assert.Equal("CSW", caps.ServiceIdentification.ServiceType);
            Assert.Equal(new[] { "2.0.2" }, caps.ServiceIdentification.ServiceTypeVersions);
            Assert.Equal("Survey Office", caps.ServiceProvider.Name);
            Assert.Equal("Ann Smith", caps.ServiceProvider.Contact.ResponsibleParty.IndividualName);
            Assert.Equal("pointOfContact", caps.ServiceProvider.Contact.ResponsibleParty.Role);
            Assert.Equal("Springfield", caps.ServiceProvider.Contact.ContactInfo.Address.City);

            OperationsMetadata ops = caps.OperationsMetadata;
            // Operations keep document order, which the index 1 below relies on to pick
            // GetRecords.
            Assert.Equal(new[] { "GetCapabilities", "GetRecords" }, ops.Operations.Select(o => o.Name));
            Operation getRecords = ops.Operations[1];
            // Single fails if the operation lists other than exactly one GET or one POST endpoint.
            Assert.Equal("http://127.0.0.1/csw?", getRecords.Http.Get.Single().Url);
            Assert.Equal("http://127.0.0.1/csw/post", getRecords.Http.Post.Single().Url);
            NamedWithValues outputSchema = getRecords.Parameters.Single();
            Assert.Equal("outputSchema", outputSchema.Name);
            Assert.Equal(new[] { "http://www.opengis.net/cat/csw/2.0.2", "http://www.isotc211.org/2005/gmd" }, outputSchema.Values);
            // Parameters and constraints at the OperationsMetadata level are kept apart from those
            // of each operation.
            Assert.Equal("service", ops.Parameters.Single().Name);
            Assert.Equal("XML", ops.Constraints.Single().Values.Single());
            Assert.Equal("http://127.0.0.1/manager/edit", ops.LanvarioExtendedCapabilities.EditUrl);
        }

        [Fact]
        public void BoundingBoxCornerTextIsReadAndWrittenInvariantly()
        {
            BoundingBox box = new BoundingBox { Dimensions = 3 };
            // With three dimensions the text holds three numbers and LowerCornerXY takes the first
            // two, so Y is -2.
            box.LowerCorner = "1 -2 3";
            Assert.Equal(-2, box.LowerCornerXY.Y);
            box.Dimensions = 2;
            // Exponent notation is accepted in either case: 1e-5 is 0.00001 and 2.5E+1 is 25.
            box.UpperCorner = "1e-5 2.5E+1";
            Assert.Equal(0.00001, box.UpperCornerXY.X);
            Assert.Equal(25, box.UpperCornerXY.Y);
            // A minus sign without a space still starts a new number: 10-20 reads as X 10 and Y
            // -20.
            box.UpperCorner = "10-20";
            Assert.Equal(-20, box.UpperCornerXY.Y);

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Under de-DE 1.5 would format as 1,5; the corner text must still use a point and
                // one space.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal("1.5 2.5", new BoundingBox(1.5, 2.5, 3, 4).LowerCorner);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
