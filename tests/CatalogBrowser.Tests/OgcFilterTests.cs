/*
 * Check the OGC filter model and its helpers: value equality of filter objects, how FilterWriter
 * qualifies a namespaced property name inside an enclosing Filter element, and how the Utilities
 * factory turns free search text or an identifier into filter trees. Each test builds filters in
 * memory and inspects either the objects or the XML written for them.
 */
using System.IO;
using System.Xml;
using LANVARIO.Ogc.Filter;
using LANVARIO.Ogc.Ows;
using Xunit;

namespace CatalogBrowser.Tests
{
    using Utilities = LANVARIO.Ogc.Filter.Utilities;

    public class OgcFilterTests
    {
        /// <summary>
        /// Wraps a filter in an ogc Filter element and loads the written text into a DOM; the
        /// writer is disposed before reading so its buffered output reaches the StringWriter.
        /// </summary>
        internal static XmlDocument WriteFilter(IFilter filter)
        {
            StringWriter text = new StringWriter();
            using (XmlWriter w = XmlWriter.Create(text))
            {
                w.WriteStartElement("ogc", "Filter", "http://www.opengis.net/ogc");
                FilterWriter.Write(filter, w);
                w.WriteEndElement();
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(text.ToString());
            return doc;
        }

        [Fact]
        public void EqualityTellsOperatorsApart()
        {
            PropertyName pn = new PropertyName(null, "Depth");
            Literal one = new Literal("1");
            // Equal operands under the same operator compare equal as values, while the same
            // operands under a different operator class must not.
            Assert.Equal(new PropertyIsLessThan(pn, one), new PropertyIsLessThan(pn, one));
            // The explicit IFilter type argument lets Assert compare objects of two different
            // classes.
            Assert.NotEqual<IFilter>(new PropertyIsLessThan(pn, one), new PropertyIsGreaterThan(pn, one));
            Assert.NotEqual<IFilter>(new Add(pn, one), new Sub(pn, one));

            // Spatial operators are checked the same way, sharing one box.
            BoundingBox box = new BoundingBox(0, 0, 1, 1);
            Assert.NotEqual<IFilter>(new Contains(pn, box), new Within(pn, box));
            Assert.Equal<IFilter>(new Contains(pn, box), new Contains(pn, box));
        }

        [Theory]
        [InlineData("ogc")]
        [InlineData("")]
        public void PropertyNameWithNamespaceButNoPrefixIsWrittenQualified(string ogcPrefix)
        {
            StringWriter text = new StringWriter();
            using (XmlWriter w = XmlWriter.Create(text))
            {
                // With an empty prefix the Filter element sits in the default namespace, so the
                // writer must still invent a non-empty prefix for the property's namespace.
                w.WriteStartElement(ogcPrefix, "Filter", "http://www.opengis.net/ogc");
                FilterWriter.Write(new PropertyIsEqualTo(new PropertyName("http://127.0.0.1/app", "Road"), new Literal("A1")), w);
                w.WriteEndElement();
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(text.ToString());
            XmlElement pn = (XmlElement)doc.GetElementsByTagName("PropertyName", "http://www.opengis.net/ogc")[0];
            // Exactly two parts means the text is prefix:Road, and the prefix must resolve, from
            // the PropertyName element itself, back to the property's namespace.
            string[] parts = pn.InnerText.Split(':');
            Assert.Equal(2, parts.Length);
            Assert.Equal("Road", parts[1]);
            Assert.Equal("http://127.0.0.1/app", pn.GetNamespaceOfPrefix(parts[0]));
        }

        [Fact]
        public void SearchTextParserKeepsValuesAndSingleParts()
        {
            // A dangling operator leaves one part, which is returned alone.
            PropertyIsLike roads = Assert.IsType<PropertyIsLike>(Utilities.CreatePropertyIsLikeFilter("roads AND ", null, null));
            // The value is wrapped in * wildcards on both sides.
            Assert.Equal("*roads*", roads.Literal.Value);
            Assert.IsType<PropertyIsLike>(Utilities.CreatePropertyIsLikeFilter("x OR ", null, null));

            // Only the first '=' separates the property from the value.
            PropertyIsLike title = Assert.IsType<PropertyIsLike>(Utilities.CreatePropertyIsLikeFilter("Title=a=b", null, null));
            Assert.Equal("Title", title.PropertyName.Name);
            Assert.Equal("*a=b*", title.Literal.Value);

            // Commas still give alternatives, and AND binds parts.
            Assert.IsType<Or>(Utilities.CreatePropertyIsLikeFilter("Title=a,b", null, null));
            Assert.IsType<And>(Utilities.CreatePropertyIsLikeFilter("a AND b", null, null));
        }

        [Fact]
        public void IdentifierFilterComparesTheWholeIdentifier()
        {
            // The identifier holds '=', ',' and ' AND ', each of which the search-text parser
            // splits on; here it must arrive whole as one Literal.
            const string id = "http://127.0.0.1/r?id=5,6 AND 7";
            PropertyIsEqualTo filter = Assert.IsType<PropertyIsEqualTo>(Utilities.CreatePropertyIsEqualToFilter(id, "Identifier", null));
            // The property has no namespace, and the check relies on PropertyName and Literal
            // comparing by value.
            Assert.Equal(new PropertyName(null, "Identifier"), filter.Expression1);
            Assert.Equal(new Literal(id), filter.Expression2);
        }
    }
}
