/*
 * Check the search semantics that the record and server schema providers fill in, and the
 * dictionary that holds them. A minimal capabilities document, parsed as the client parses real
 * ones, supplies the GetRecords SupportedISOQueryables constraint, and each provider merges those
 * queryables into its own field names per semantic. The remaining tests use the dictionary alone:
 * a fresh one already holds a list for every semantic, splits its keys into text and date groups,
 * empties lists in Initialize and removes a pair only when both key and list match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using LANVARIO.Ogc.Ows.Client;
using SchemaProviderDefinitions;
using Xunit;

namespace CatalogBrowser.Tests
{
    /// <summary>
    /// Search semantics of the schema providers (002, 003, 004).
    /// </summary>
    public class SchemaProviderTests
    {
        /// <summary>
        /// The server offers four ISO queryables, Title, AlternateTitle, CreationDate and
        /// RevisionDate; the expected lists below are built from these.
        /// </summary>
        private const string Capabilities =
            "<csw:Capabilities xmlns:csw='http://www.opengis.net/cat/csw/2.0.2' xmlns:ows='http://www.opengis.net/ows' xmlns:xlink='http://www.w3.org/1999/xlink' version='2.0.2'>" +
            "<ows:OperationsMetadata><ows:Operation name='GetRecords'>" +
            "<ows:DCP><ows:HTTP><ows:Post xlink:href='http://127.0.0.1/csw'/></ows:HTTP></ows:DCP>" +
            "<ows:Constraint name='SupportedISOQueryables'><ows:Value>Title</ows:Value><ows:Value>AlternateTitle</ows:Value>" +
            "<ows:Value>CreationDate</ows:Value><ows:Value>RevisionDate</ows:Value></ows:Constraint>" +
            "</ows:Operation></ows:OperationsMetadata></csw:Capabilities>";

        /// <summary>The SupportedISOQueryables of GetRecords, read as the client reads capabilities.</summary>
        private static NamedWithValues IsoQueryables()
        {
            // The document goes through a temporary file so it is read by the same WebRequest path
            // as remote capabilities; the file is deleted even when parsing or a Single lookup
            // throws.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, Capabilities);
            try
            {
                var caps = new GetCapabilitiesResponseBase(WebRequest.Create(new Uri(path)).GetResponse());
                return caps.OperationsMetadata.Operations.Single(o => o.Name == "GetRecords")
                    .Constraints.Single(c => c.Name == "SupportedISOQueryables");
            }
            finally
            {
                File.Delete(path);
            }
        }

        private static ISearchSemanticsDefinition Semantics(string key)
        {
            var providers = new List<ISearchSemanticsProvider>();
            CswRecordSchemaProvider.Register.AddProviders(providers);
            MIDevServerSchemaProvider.Register.AddProviders(providers);
            // Both registries add their providers to one list; Single demands that exactly one
            // provider answers the key, so none or two answers fail the test.
            return providers.Select(p => p.GetSearchSemantics(key)).Single(d => d != null);
        }

        [Fact]
        public void CswRecordSemanticsFollowTheServersQueryables()
        {
            var dictionary = new SearchSemanticsDictionary();
            Semantics("CSW:Record").GetSearchSemantics(dictionary, IsoQueryables());

            // Each list starts with the provider's own names and then takes matching server
            // queryables: AlternateTitle joins Title, RevisionDate joins the modified date.
            Assert.Equal(new[] { "title", "dc:title", "AlternateTitle" }, dictionary[SearchSemantic.Title]);
            Assert.Equal(new[] { "abstract", "dct:abstract" }, dictionary[SearchSemantic.Abstract]);
            Assert.Equal(new[] { "subject", "dc:subject" }, dictionary[SearchSemantic.Keyword]);
            Assert.Equal(new[] { "CreationDate" }, dictionary[SearchSemantic.CreationDate]);
            Assert.Equal(new[] { "Modified", "dct:modified", "RevisionDate" }, dictionary[SearchSemantic.ModifiedDate]);
            // No server queryable matches a published date and the provider adds none, so the list
            // exists but is empty.
            Assert.Empty(dictionary[SearchSemantic.PublishedDate]);
            // The general date list gathers the modified names plus both server date queryables.
            Assert.Equal(new[] { "Modified", "dct:modified", "CreationDate", "RevisionDate" }, dictionary[SearchSemantic.Date]);
            Assert.Equal("http://purl.org/dc/elements/1.1/", dictionary.Namespaces.LookupNamespace("dc"));
            // DCMI terms end in a slash; without it dct:abstract and dct:modified name nothing.
            Assert.Equal("http://purl.org/dc/terms/", dictionary.Namespaces.LookupNamespace("dct"));
        }

        [Fact]
        public void MIDevSemanticsUseTheServersFieldNames()
        {
            var dictionary = new SearchSemanticsDictionary();
            Semantics("midev").GetSearchSemantics(dictionary, IsoQueryables());

            // This provider uses the server's capitalised field names where the other uses
            // prefixed ones.
            Assert.Equal(new[] { "title", "Title", "AlternateTitle" }, dictionary[SearchSemantic.Title]);
            Assert.Equal(new[] { "abstract", "Abstract" }, dictionary[SearchSemantic.Abstract]);
            Assert.Equal(new[] { "subject", "Subject" }, dictionary[SearchSemantic.Keyword]);
            Assert.Contains("RevisionDate", dictionary[SearchSemantic.ModifiedDate]);
            Assert.Contains("CreationDate", dictionary[SearchSemantic.Date]);
        }

        [Fact]
        public void UnknownKeyGetsNoSemantics()
        {
            var providers = new List<ISearchSemanticsProvider>();
            CswRecordSchemaProvider.Register.AddProviders(providers);
            MIDevServerSchemaProvider.Register.AddProviders(providers);
            // Every registered provider must return null, not an empty definition, for a key it
            // does not know.
            Assert.All(providers, p => Assert.Null(p.GetSearchSemantics("gmd:MD_Metadata")));
        }

        private static List<SearchSemantic> Keys(IEnumerator pairs)
        {
            var keys = new List<SearchSemantic>();
            while (pairs.MoveNext())
                keys.Add(((KeyValuePair<SearchSemantic, List<string>>)pairs.Current).Key);
            return keys;
        }

        [Fact]
        public void DictionarySplitsTextAndDateSemantics()
        {
            var dictionary = new SearchSemanticsDictionary();
            dictionary[SearchSemantic.Title].Add("dc:title");

            // Keys are sorted by enum value before comparing, so the order in which the
            // enumerators yield them does not matter.
            Assert.Equal(new List<SearchSemantic> { SearchSemantic.Title, SearchSemantic.Abstract, SearchSemantic.Keyword },
                Keys(dictionary.TextSearchSemantics()).OrderBy(k => k).ToList());
            Assert.Equal(new List<SearchSemantic> { SearchSemantic.CreationDate, SearchSemantic.ModifiedDate, SearchSemantic.PublishedDate, SearchSemantic.Date },
                Keys(dictionary.DateSearchSemantics()).OrderBy(k => k).ToList());

            var text = dictionary.TextSearchSemantics();
            while (text.MoveNext())
            {
                var pair = (KeyValuePair<SearchSemantic, List<string>>)text.Current;
                if (pair.Key == SearchSemantic.Title)
                    Assert.Same(dictionary[SearchSemantic.Title], pair.Value);
            }
        }

        [Fact]
        public void InitializeEmptiesEveryList()
        {
            var dictionary = new SearchSemanticsDictionary();
            dictionary[SearchSemantic.Keyword].Add("dc:subject");
            dictionary[SearchSemantic.Date].Add("dct:modified");
            // Called after names were added; the lists must still exist afterwards, since
            // Assert.Empty fails on null.
            dictionary.Initialize();
            Assert.Empty(dictionary[SearchSemantic.Keyword]);
            Assert.Empty(dictionary[SearchSemantic.Date]);
        }

        [Fact]
        public void RemovePairNeedsKeyAndValue()
        {
            var dictionary = new SearchSemanticsDictionary();
            // A fresh dictionary already holds a list for Title, so this takes that very instance.
            var title = dictionary[SearchSemantic.Title];

            // List<string> compares by reference, so a new empty list does not match the stored
            // one even though both are empty, and the key stays.
            Assert.False(dictionary.Remove(new KeyValuePair<SearchSemantic, List<string>>(SearchSemantic.Title, new List<string>())));
            Assert.True(dictionary.ContainsKey(SearchSemantic.Title));
            // With the stored instance the pair matches and the key is removed.
            Assert.True(dictionary.Remove(new KeyValuePair<SearchSemantic, List<string>>(SearchSemantic.Title, title)));
            Assert.False(dictionary.ContainsKey(SearchSemantic.Title));
        }
    }
}
