/*
 * Checks that the catalog browser's search criteria become one OGC filter. An empty
 * FilterDefinition gives no filter, while text, date and map-extent criteria combine under a
 * single ogc:And whose text part is matched against the fields that the csw:Record semantics name.
 * Each filter is written out through OgcFilterTests.WriteFilter and then read back with XPath
 * under the ogc and gml prefixes.
 */
using System;
using System.IO;
using System.Xml;
using CatalogServicesUI;
using LANVARIO.Ogc.Filter;
using LANVARIO.Ogc.Ows;
using SchemaProviderDefinitions;
using Xunit;

namespace CatalogBrowser.Tests
{
    public class BrowserSearchTests
    {
        [Fact]
        public void SearchCriteriaBecomeOneFilterOnTheSemanticsFields()
        {
            // The CSW record's semantics, as the browser gets them for the type csw:Record.
            SearchSemanticsDictionary semantics = new SearchSemanticsDictionary();
            // GetSearchSemantics fills the dictionary passed as its first argument, and null is
            // passed for the second; the criteria map their chosen semantics to fields through
            // this dictionary.
            new CswRecordSchemaProvider.CswSearchSemantics().GetSearchSemantics(semantics, null);

            FilterDefinition criteria = new FilterDefinition();
            criteria.Semantics = semantics;
            // With no text, date or map window set, CreateFilter gives null rather than an empty
            // Filter element.
            Assert.Null(criteria.CreateFilter());

            criteria.SearchText = "roads";
            criteria.TextSemantics.Add(SearchSemantic.Title);
            criteria.TextSemantics.Add(SearchSemantic.Keyword);
            criteria.DateSemantic = SearchSemantic.ModifiedDate;
            criteria.DateFrom = new DateTime(2010, 3, 5);
            // The box is given as minX, minY, maxX, maxY: -10.5 and 40 become the lower corner and
            // 5 and 52.25 the upper corner checked below. The 7 and "Map1" are not checked by this
            // test.
            criteria.MapperWindowInfo = new MapperWindowInfo(7, "Map1") { BBox = new WGS84BoundingBox(-10.5, 40, 5, 52.25) };
            criteria.SpatialOperator = SpatialOperatorSelectableEnum.overlap;

            XmlDocument doc = OgcFilterTests.WriteFilter(criteria.CreateFilter());
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("ogc", "http://www.opengis.net/ogc");
            ns.AddNamespace("gml", "http://www.opengis.net/gml");
            XmlNode and = doc.SelectSingleNode("/ogc:Filter/ogc:And", ns);
            // Three children are expected, one of them the BBOX; the text and date conditions sit
            // inside ogc:Or children.
            Assert.Equal(3, and.ChildNodes.Count);
            // The two chosen semantics, Title and Keyword, give four like-matches in all, and each
            // wraps the search text in * on both sides.
            Assert.Equal(4, and.SelectNodes("ogc:Or/ogc:PropertyIsLike[ogc:Literal='*roads*']", ns).Count);
            XmlNode title = and.SelectSingleNode("ogc:Or/ogc:PropertyIsLike/ogc:PropertyName[.='dc:title']", ns);
            // The dc prefix must resolve to the Dublin Core namespace where the property name is
            // written, so the filter carries that declaration.
            Assert.Equal("http://purl.org/dc/elements/1.1/", title.GetNamespaceOfPrefix("dc"));
            // DateFrom becomes a greater-or-equal test on dct:modified, with the date written
            // without a time zone.
            Assert.Equal("2010-03-05T00:00:00", and.SelectSingleNode("ogc:Or/ogc:PropertyIsGreaterThanOrEqualTo[ogc:PropertyName='dct:modified']/ogc:Literal", ns).InnerText);
            // An overlap with the map window is a BBOX on the record's box, corners written invariant.
            Assert.Equal("ows:BoundingBox", and.SelectSingleNode("ogc:BBOX/ogc:PropertyName", ns).InnerText);
            Assert.Equal("-10.5 40", and.SelectSingleNode("ogc:BBOX/gml:Envelope/gml:lowerCorner", ns).InnerText);
            Assert.Equal("5 52.25", and.SelectSingleNode("ogc:BBOX/gml:Envelope/gml:upperCorner", ns).InnerText);

            // Without fields for the chosen semantics the text is looked for in any text.
            criteria.TextSemantics.Clear();
            criteria.DateFrom = null;
            criteria.MapperWindowInfo = null;
            // With the text semantics, the date and the map window all cleared, only the text
            // condition is left, so the first PropertyName anywhere in the filter is the field it
            // falls back to.
            Assert.Equal("AnyText", OgcFilterTests.WriteFilter(criteria.CreateFilter()).SelectSingleNode("//ogc:PropertyName", ns).InnerText);
        }
    }
}
