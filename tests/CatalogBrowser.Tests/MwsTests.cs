/*
 * Drive the workspace reader end to end: each test writes or loads a workspace XML document, reads
 * it under a time limit, converts it to script text and compares that text with expected lines.
 * Small string builders (Workspace, Map, Layer and the RangeTheme template) nest into one another,
 * so a test states only the fragment it exercises while data source ds1 and the enclosing sets
 * stay fixed. Reading must succeed before conversion is called. Several tests switch the thread to
 * a decimal-comma culture to check that numbers are still written with a point, and one reaches an
 * internal attribute reader through reflection.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using TeltaTro.MelsaNex.Mws;
using Xunit;

namespace CatalogBrowser.Tests
{
    public class MwsTests
    {
        /// <summary>
        /// Default namespace put on every generated workspace root so the reader sees the fragments
        /// in its own namespace; the reflection test reuses it for a bare DisplayConditions
        /// element.
        /// </summary>
        private const string Ns = "http://www.teltatro.com/mxp";

        private static string DataFile(string name)
        {
            // Sample files are looked up beside the test assembly under Data/Mws, so they must be
            // copied to the output directory.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Mws", name);
        }

        /// <summary>Writes a workspace with the data source States (id ds1) and the given maps.</summary>
        private static string Workspace(string dataSources, params string[] maps)
        {
            // A fresh temporary file per call keeps tests from sharing workspaces; only its path
            // is returned.
            string path = Path.GetTempFileName();
            // Extra data source definitions land after ds1 inside the same set, and the maps are
            // joined in argument order inside the map definition set.
            File.WriteAllText(path, "<WorkSpace xmlns=\"" + Ns + "\"><DataSourceDefinitionSet>" +
                "<TABFileDataSourceDefinition id=\"ds1\"><DataSourceName>States</DataSourceName>" +
                "<FileName>States.tab</FileName></TABFileDataSourceDefinition>" + dataSources +
                "</DataSourceDefinitionSet><MapDefinitionSet>" + string.Concat(maps) + "</MapDefinitionSet></WorkSpace>");
            return path;
        }

        private static string Map(string layers, string legends = "")
        {
            // Every map is named M; any legend set goes after the layer list but still inside the
            // map definition.
            return "<MapDefinition name=\"M\"><LayerList>" + layers + "</LayerList>" + legends + "</MapDefinition>";
        }

        private static string Layer(string themes, string visibility = "")
        {
            // The optional Visibility XML is placed before the data source reference, every layer
            // points at ds1 (the States table), and the themes go into the modifier theme list.
            return "<FeatureLayer name=\"L\">" + visibility + "<DataSourceRef ref=\"ds1\"/><FeatureStyleModifierThemeList>" +
                themes + "</FeatureStyleModifierThemeList></FeatureLayer>";
        }

        /// <summary>
        /// Format template: {0} takes an optional Visibility element or an empty string, and the
        /// theme holds one bin from 0 to 10 on attribute Pop; it has no other braces, so
        /// string.Format fills only the placeholder.
        /// </summary>
        private const string RangeTheme = "<FeatureStyleRangeTheme id=\"t1\">{0}<RangeValueExpression><NumericValueExpression>" +
            "<AttributeName>Pop</AttributeName></NumericValueExpression></RangeValueExpression><RangeThemeBinSet>" +
            "<RangeThemeBin><NumericRange>0 10</NumericRange></RangeThemeBin></RangeThemeBinSet></FeatureStyleRangeTheme>";

        /// <summary>Reads the workspace; a read that never ends fails the test.</summary>
        private static MwsWorkSpaceReader Read(string path)
        {
            MwsWorkSpaceReader reader = new MwsWorkSpaceReader(path);
            // Running the read on a worker task lets the test stop waiting after 20000 ms instead
            // of hanging; a read still running keeps going in the background after the assertion
            // fails.
            Task<bool> read = Task.Run(() => reader.readMwsFileName());
            Assert.True(read.Wait(20000), "reading the workspace does not end");
            // A false result fails the test with the reader's own ErrorMessage as the message.
            Assert.True(read.Result, reader.ErrorMessage);
            return reader;
        }

        private static string Generate(MwsWorkSpaceReader reader)
        {
            // The converter's pieces are joined and CRLF line ends turned into LF, so expected
            // strings can be written with \n alone.
            return string.Concat(reader.generateMapbasic()).Replace("\r\n", "\n");
        }

        /// <summary>Converts the workspace with a decimal comma as the thread's number format.</summary>
        private static string GenerateInGerman(MwsWorkSpaceReader reader)
        {
            // The previous culture is saved before switching; de-DE formats 12.5 as 12,5, so any
            // number written through the current culture would show up in the output.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                return Generate(reader);
            }
            finally
            {
                // Restoring in finally keeps the German culture from leaking into later tests on
                // the same thread, even when conversion throws.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void WorkspaceWithTwoLayersThemeAndLegendBecomesMapBasic()
        {
            // Exact match, trailing spaces and the line holding a single space included, so any
            // change to spacing in the converter shows here.
            Assert.Equal(
                "Open Table \"C:/Data/States.tab\" as States Interactive ReadOnly\n" +
                "Open Table \"C:/Data/Cities.tab\" as Cities Interactive\n" +
                "Map From States,Cities\n" +
                "Set Map\n" +
                " Zoom 1500 Units \"mi\" Center (-96.5,38.25) Preserve Zoom CoordSys Earth Projection 1, 0\n" +
                "Set Window FrontWindow() Title \"USA\"\n" +
                "shade 1 with Pop ranges apply all use color Brush (2,16777215,16777215)\n" +
                "0: 1000 Pen (20,2,0) Brush (2,16711680,16711680) ,\n" +
                "1000: 5000 Pen (20,2,0) Brush (2,255,255) \n" +
                "# use 1 round 10 #\n" +
                "Set Legend Layer 1 Count On  Title \"Population\"  SubTitle \"\"  Ascending off  Ranges " +
                "  auto display off,  auto display on,  auto display on Create Cartographic Legend Frame From Layer 1\n" +
                " \n" +
                "Set Map\n" +
                "Layer 2 Display Graphic \n" +
                "Layer 3 Display Graphic \n" +
                "Zoom (0, 500) Units \"mi\" ",
                Generate(Read(DataFile("usa.mws"))));
        }

        [Fact]
        public void WorkspaceFileIsReadWhileOpenElsewhereAndSqlSourcesAreRefused()
        {
            string path = DataFile("usa.mws");
            // The file is held open with FileShare.Read, so the reader's own open succeeds only if
            // it asks for read access alone and shares reading.
            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Read(path);
            }

            // A SQL data source next to the TAB source ds1; reading must refuse the whole
            // workspace.
            MwsWorkSpaceReader sql = new MwsWorkSpaceReader(Workspace("<TeltatroSQLDataSourceDefinition id=\"ds2\">" +
                "<DataSourceName>Big</DataSourceName><Query>select * from States</Query></TeltatroSQLDataSourceDefinition>"));
            // Called directly rather than through Read, because a false result is expected here;
            // the reason is left in ErrorMessage.
            Assert.False(sql.readMwsFileName());
            Assert.Contains("not supported", sql.ErrorMessage);
        }

        [Fact]
        public void LegendsWithAnyChildrenAreReadAndEachEndsItsLine()
        {
            // The first map gets two theme legends, one with Note children and nested elements in
            // its row style and frame location and one empty, plus a layout; a second MapLegend
            // with showCount=false follows.
            string legends = "<MapLegendSet><MapLegend><LegendList>" +
                "<ModifierThemeLegend ref=\"t1\"><LegendRowStyle><Note/><FontStyle size=\"11.6\" size-unit=\"teltatro:length pt\" family=\"Arial\" effect-type=\"none\"/></LegendRowStyle>" +
                "<LegendFrameLocation><Note/><Offset uom=\"teltatro:length in\"><XOffset>1</XOffset></Offset></LegendFrameLocation></ModifierThemeLegend>" +
                "<ModifierThemeLegend ref=\"t1\"/></LegendList>" +
                "<LegendLayout><Note/><LegendFrameSpacing uom=\"teltatro:length in\"><VerticalSpacing>1</VerticalSpacing></LegendFrameSpacing></LegendLayout></MapLegend>" +
                "<MapLegend><LegendList><ModifierThemeLegend ref=\"t1\" showCount=\"false\"/></LegendList></MapLegend></MapLegendSet>";
            // Two maps: the first carries the range theme and the legends, the second a plain
            // layer without themes, so reading must carry on past the legend set to the next map.
            string mb = Generate(Read(Workspace("", Map(Layer(string.Format(RangeTheme, "")), legends), Map(Layer("")))));

            // The legend font size of 11.6 pt comes out rounded to 12.
            Assert.Contains(" Ranges Font (\"Arial\",0,12,0)  ", mb);
            // The showCount=false legend starts right after the previous legend's From Layer 1 and
            // its newline, so each legend closes its own line.
            Assert.Contains("From Layer 1\nSet Legend Layer 1 Count Off ", mb);
            // Splitting on "Map From" gives one more piece than there are matches, so subtracting
            // one counts the converted maps: both must appear.
            Assert.Equal(2, mb.Split(new[] { "Map From" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void SelfClosingVisibleRangeEndsOnlyItself()
        {
            // The VisibleRange element is empty and has no end tag; the layer must still be
            // written as Display Off from visible=false.
            string hidden = "<Visibility visible=\"false\"><VisibleRange enabled=\"true\"/></Visibility>";
            Assert.Contains("Layer 1 Display Off", Generate(Read(Workspace("", Map(Layer("", hidden))))));
        }

        [Fact]
        public void DisplayConditionsWithoutResizeMethodOrRasterConditionsGiveDefaults()
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            // The attribute reader type is internal, so it is found by name in the reader's
            // assembly and built through its non-public constructor that takes an XmlReader.
            Type type = typeof(MwsWorkSpaceReader).Assembly.GetType("TeltaTro.MelsaNex.Mws.MwsMapAttributeReader");
            XmlReader xml = XmlReader.Create(new StringReader("<DisplayConditions xmlns=\"" + Ns + "\"></DisplayConditions>"));
            object conditions = Activator.CreateInstance(type, flags, null, new object[] { xml }, null);

            // An empty DisplayConditions element yields Preserve Zoom as the resize method and
            // null for both image settings.
            Assert.Equal("Preserve Zoom", type.GetProperty("ResizeMethod", flags).GetValue(conditions));
            Assert.Null(type.GetProperty("ImageReprojection", flags).GetValue(conditions));
            Assert.Null(type.GetProperty("ImageResampling", flags).GetValue(conditions));
        }

        [Fact]
        public void StylesOfEveryFormAreWrittenWithInvariantNumbers()
        {
            // One style element of each kind, in the order their outputs appear in the expected
            // string below.
            string styles = "<FeatureStyleOverrideTheme>" +
                "<PointStyle><FontSymbol text=\"A\" size=\"12.5\" family=\"Arial\"/></PointStyle>" +
                "<PointStyle><Bitmap uri=\"pin.bmp\" height=\"16\"><ColorAdjustmentSet><ColorAdjustment color-2=\"rgb(255,0,0)\"/>" +
                "</ColorAdjustmentSet></Bitmap></PointStyle>" +
                "<FontStyle size=\"9\" size-unit=\"teltatro:length pt\" family=\"Arial\" effect-type=\"none\"/>" +
                "<LineStyle width=\"2\" stroke=\"rgb(0,0,255)\"/>" +
                "<AreaStyle><Interior fill=\"rgb(0,255,0)\"></Interior></AreaStyle>" +
                "<AreaStyle><Interior><Defs><Pattern><Bitmap uri=\"teltatro:brush5\"/></Pattern></Defs></Interior></AreaStyle>" +
                "<GridStyle/>" +
                "<TeltatroTextObjectStyle><Note/><FontStyle family=\"Arial\" effect-type=\"none\"/></TeltatroTextObjectStyle>" +
                "</FeatureStyleOverrideTheme>";
            // An enabled zoom range with fractional bounds; written under the German culture, it
            // must keep decimal points.
            string zoom = "<Visibility><VisibleRange enabled=\"true\"><ZoomRange uom=\"teltatro:length mi\">0.5 1000.5</ZoomRange></VisibleRange></Visibility>";
            // A disabled range inside the range theme, which must produce no Zoom clause.
            string offRange = "<Visibility><VisibleRange enabled=\"false\"><ZoomRange uom=\"teltatro:length mi\">5 50</ZoomRange></VisibleRange></Visibility>";
            string mb = GenerateInGerman(Read(Workspace("", Map(Layer(styles + string.Format(RangeTheme, offRange), zoom)))));

            // Worked values: font symbol text A becomes its character code 65; colors come out as
            // red*65536 + green*256 + blue, so rgb(255,0,0) gives 16711680, rgb(0,0,255) gives 255
            // and rgb(0,255,0) gives 65280; pattern brush5 becomes Brush (5,0,0); GridStyle gives
            // the fixed contrast line; and the text object font without a size gets 10.
            Assert.Contains("Global Symbol (65,0,12.5,\"Arial\",0,0)  Symbol (\"pin.bmp\",16711680,16,2)  Font (\"Arial\",0,9,0)  " +
                "Line (2,2,255)  Brush (2,65280,65280)  Brush (5,0,0)  contrast 50 brightness 50 alpha 0 grayscale off   " +
                "Font (\"Arial\",0,10,0)", mb);
            Assert.Contains("Zoom (0.5, 1000.5) Units \"mi\"", mb);
            Assert.DoesNotContain("Zoom (5, 50)", mb);
        }

        [Fact]
        public void ObjectThemeWithAnyChildrenIsWrittenOnceWithoutEmptyStyle()
        {
            // Bar theme on attributes A and B, with Note children in its alignment and frame; the
            // frame fill rgb(0,255,0) is expected as Brush (2,65280,65280) and the 0.5 in height
            // as Max Size 0.5 Units "in".
            string bars = "<ObjectThemeLayer><DataSourceRef ref=\"ds1\"/><FeatureBarTheme id=\"b1\">" +
                "<Alignment><Note/><HorizontalAlignment>left</HorizontalAlignment></Alignment>" +
                "<BarBaseSize><Height uom=\"teltatro:length in\">0.5</Height></BarBaseSize>" +
                "<BarFrame visible=\"true\"><Note/><AreaStyle><Interior fill=\"rgb(0,255,0)\"/></AreaStyle></BarFrame>" +
                "<BarDefinitionList><BarDefinition><NumericValueExpression><AttributeName>A</AttributeName></NumericValueExpression></BarDefinition>" +
                "<BarDefinition><NumericValueExpression><AttributeName>B</AttributeName></NumericValueExpression></BarDefinition>" +
                "</BarDefinitionList></FeatureBarTheme></ObjectThemeLayer>";
            // Graduated symbol theme: data value 1000 at symbol size 12.5 is expected as the pair
            // 1000:12.5 after 0:0, and a legend row override with a Note child closes it.
            string grad = "<ObjectThemeLayer><DataSourceRef ref=\"ds1\"/><FeatureGraduatedSymbolTheme id=\"g1\">" +
                "<SymbolBaseSize><DataValueAtSize>1000</DataValueAtSize><PositiveSymbol><PointStyle>" +
                "<FontSymbol text=\"A\" size=\"12.5\" family=\"Arial\"/></PointStyle></PositiveSymbol></SymbolBaseSize>" +
                "<NumericValueExpression><AttributeName>Pop</AttributeName></NumericValueExpression>" +
                "<SymbolLegendRowOverrideSet><SymbolLegendRowOverride row=\"2\" visible=\"false\"><Note/></SymbolLegendRowOverride>" +
                "</SymbolLegendRowOverrideSet></FeatureGraduatedSymbolTheme></ObjectThemeLayer>";
            // Both object theme layers follow an ordinary layer without themes, all on ds1.
            MwsWorkSpaceReader reader = Read(Workspace("", Map(Layer("") + bars + grad)));
            string mb = GenerateInGerman(reader);

            // Shade 1 is the graduated theme and Shade 2 the bar theme, and the two lines must
            // follow each other directly.
            Assert.Contains(" Shade 1 with Pop  Graduated 0:0 1000:12.5 Symbol (65,0,12.5,\"Arial\",0,0)\n" +
                " Shade 2 with  A, B Bar  Max Size 0.5 Units \"in\" Frame Brush (2,65280,65280)  Position Right center \n", mb);
            // Converting the same reader again under the original culture must give identical
            // text, so conversion can be repeated and does not depend on the culture.
            Assert.Equal(mb, Generate(reader));
        }
    }
}
