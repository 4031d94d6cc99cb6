/*
 * These tests check MimdSchema: writing it to XML and reading it back, validation of required
 * fields, cancelling an edit, change and dirty tracking of keyword lists, and dates that do not
 * depend on the thread's culture. FilledAsFromTabFile builds the filled record most tests start
 * from, and Read parses XML with the mimd prefix bound to the namespace. The last test finds the
 * editor's XAML source by walking up from the test folder and checks that each binding path names
 * properties of the model.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using MimdSchemaProvider;
using Xunit;

public class MimdTests
{
    /// <summary>
    /// Bound to the "mimd" prefix in Read so ReadXML's queries can find the elements.
    /// </summary>
    const string MimdNs = "http://www.lanvario.com/teltatro/metadata/1.0";

    // The members MetadataManager.SetValuesFromTabFile sets, in its order and forms.
    static MimdSchema FilledAsFromTabFile()
    {
        var mimd = new MimdSchema();
        mimd.Identifier = Guid.NewGuid().ToString();
        mimd.CoordinateSystem.Code = "27700";
        mimd.CoordinateSystem.CodeSpace = "epsg";
        mimd.Mappable = true;
        // The time of day is dropped on writing; only the date appears in the XML and is read back
        // as midnight.
        mimd.CreatedDateStamp = new DateTime(2024, 3, 5, 14, 30, 0);
        mimd.ModifiedDateStamp = new DateTime(2024, 11, 20, 9, 0, 0);
        mimd.BoundingBox = new MimdSchemaProvider.BoundingBox(-7.5m, 49.9m, 1.75m, 60.8m);
        mimd.TableType = "ResultSet";
        mimd.Title = "roads";
        // A UNC path, which must come back from the XML unchanged.
        mimd.FilePath = @"\\PC\shared\roads.tab";
        return mimd;
    }

    static MimdSchema Read(string xml)
    {
        var doc = new XmlDocument();
        doc.LoadXml(xml);
        var nsmgr = new XmlNamespaceManager(doc.NameTable);
        nsmgr.AddNamespace("mimd", MimdNs);
        var mimd = new MimdSchema();
        mimd.ReadXML(doc, nsmgr);
        return mimd;
    }

    [Fact]
    public void RecordFromTableIsWrittenAndReadBack()
    {
        var mimd = FilledAsFromTabFile();
        string xml = mimd.WriteXML();
        Assert.Contains("<mimd:tableType>ResultSet</mimd:tableType>", xml);
        Assert.Contains("<mimd:createdDateStamp>2024-03-05</mimd:createdDateStamp>", xml);

        var back = Read(xml);
        Assert.Equal(mimd.Identifier, back.Identifier);
        Assert.Equal("roads", back.Title);
        Assert.Equal(@"\\PC\shared\roads.tab", back.FilePath);
        Assert.Equal(new DateTime(2024, 3, 5), back.CreatedDateStamp);
        Assert.Equal(new DateTime(2024, 11, 20), back.ModifiedDateStamp);
        Assert.Equal("27700", back.CoordinateSystem.Code);
        Assert.Equal("epsg", back.CoordinateSystem.CodeSpace);
        Assert.Equal(-7.5m, back.BoundingBox.WestBoundLongitude);
        Assert.Equal(60.8m, back.BoundingBox.NorthBoundLatitude);
        Assert.True(back.Mappable);
        // Writing the read-back record gives exactly the same XML, so nothing is lost or reordered
        // on a round trip.
        Assert.Equal(xml, back.WriteXML());
    }

    [Fact]
    public void RecordMissingARequiredFieldIsInvalid()
    {
        var mimd = FilledAsFromTabFile();
        Assert.True(mimd.GetIsValid());

        mimd.Title = "";
        Assert.False(mimd.GetIsValid());
        // The indexer returns the error text for a member; a non-empty value for "Title" shows why
        // the record is invalid.
        Assert.NotEqual("", mimd["Title"]);
        mimd.Title = "roads";
        Assert.True(mimd.GetIsValid());

        mimd.CoordinateSystem.CodeSpace = null;
        Assert.False(mimd.GetIsValid());
    }

    [Fact]
    public void CancelEditRestoresBoxAndCoordinateSystemAndKeepsChangeEvents()
    {
        var mimd = FilledAsFromTabFile();
        // Without a BeginEdit the call is ignored.
        mimd.CancelEdit();
        Assert.Equal("roads", mimd.Title);
        mimd.BeginEdit();
        mimd.BoundingBox.WestBoundLongitude = 5m;
        mimd.CoordinateSystem.Code = "4326";
        mimd.CancelEdit();
        Assert.Equal(-7.5m, mimd.BoundingBox.WestBoundLongitude);
        Assert.Equal("27700", mimd.CoordinateSystem.Code);

        int changes = 0;
        // Set before subscribing, and each list Add then raises one RecordChanged: two adds, two
        // changes.
        mimd.CompletedLoading = true;
        mimd.RecordChanged += (s, e) => changes++;
        mimd.Keywords.Add(new StringObject("transport"));
        mimd.Categories.Add(new StringObject("roads"));
        Assert.Equal(2, changes);
    }

    [Fact]
    public void ClonedKeywordIsIndependentOfTheOriginal()
    {
        var keywords = new StringObjects();
        keywords.Add(new StringObject("transport"));
        int changes = 0;
        keywords.ListChanged += (s, e) => changes++;
        // A clone's value and errors change without touching the original item or raising the
        // list's ListChanged.
        var copy = (StringObject)keywords[0].Clone();
        copy.Value = "roads";
        copy.AddError("Value", "not allowed");
        Assert.Equal(0, changes);
        Assert.Equal("transport", keywords[0].Value);
        Assert.True(keywords[0].IsValid);
    }

    [Fact]
    public void DeletingAKeywordMarksTheRecordDirty()
    {
        var mimd = FilledAsFromTabFile();
        mimd.Keywords.Add(new StringObject("transport"));
        // Cleared after the Add so only the removal can set it back.
        mimd.IsDirty = false;
        mimd.Keywords.RemoveAt(0);
        Assert.True(mimd.IsDirty);
    }

    [Fact]
    public void DatesUseTheGregorianCalendarInAnyCulture()
    {
        CultureInfo saved = Thread.CurrentThread.CurrentCulture;
        try
        {
            // Thai culture defaults to the Buddhist calendar, whose year number differs, so
            // written and read dates must not use the culture's calendar.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("th-TH");
            string xml = FilledAsFromTabFile().WriteXML();
            Assert.Contains("<mimd:createdDateStamp>2024-03-05</mimd:createdDateStamp>", xml);
            Assert.Equal(new DateTime(2024, 11, 20), Read(xml).ModifiedDateStamp);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = saved;
        }
    }

    [Fact]
    public void EditorBindsOnlyToMembersOfTheModel()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        // Walks up parent folders from the test output until one holds a MimdSchemaProvider
        // folder, the project's source root.
        while (!Directory.Exists(Path.Combine(dir, "MimdSchemaProvider")))
            dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
        var doc = new XmlDocument();
        doc.Load(Path.Combine(dir, "MimdSchemaProvider", "src", "MimdEditFull.xaml"));

        var missing = new List<string>();
        foreach (XmlAttribute attr in doc.SelectNodes("//@*"))
        {
            // Captures the dotted path after "{Binding Path=", such as "CoordinateSystem.Code";
            // other attributes are skipped.
            Match m = Regex.Match(attr.Value, @"^\{Binding Path=([\w.]+)");
            if (!m.Success) continue;
            // Bindings inside a DataTemplate resolve against StringObject items, all others
            // against MimdSchema.
            bool inTemplate = attr.OwnerElement.SelectSingleNode("ancestor::*[local-name()='DataTemplate']") != null;
            Type type = inTemplate ? typeof(StringObject) : typeof(MimdSchema);
            foreach (string name in m.Groups[1].Value.Split('.'))
            {
                // Each segment is looked up on the type of the one before; once a segment is not
                // found, type stays null for the rest of the path.
                PropertyInfo p = type?.GetProperty(name);
                type = p?.PropertyType;
            }
            if (type == null) missing.Add(m.Groups[1].Value);
        }
        Assert.Empty(missing);
    }
}
