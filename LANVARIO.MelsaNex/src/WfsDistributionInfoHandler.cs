/*
 * Turns a WFS GetFeature URL into a local table by writing an XML table definition and registering
 * it through InteropHelper.RegisterWFSTable. The parsed URL is cached in _webUrl by
 * GetWebServiceUrl, so CanHandle and Handle on one instance share the first parse until Cleanup
 * clears it. Handle picks a .tab path under preference path 12 and writes the .xml definition
 * beside it. If that .tab already exists, the user either overwrites it or picks another path, and
 * cancelling yields null instead of a list. WriteWfsFile owns the stream, while WriteWfsDefinition
 * lays out the elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using SchemaProviderDefinitions;

namespace LANVARIO.MelsaNex
{
    /// <summary>
    /// Handles the GetFeature request
    /// </summary>
    public class WfsDistributionInfoHandler : IDistributionInfoHandler
    {
        /// <summary>
        /// Set by the first GetWebServiceUrl call and reset to null by Cleanup; while it is set,
        /// later calls return it whatever URL they pass.
        /// </summary>
        private WebServiceUrl _webUrl;

        /// <see cref="IDistributionInfoHandler.CanHandle"/>
        public bool CanHandle(IDistributionInfo info)
        {
            // A URL that WebServiceUrl.Create turns into null is refused; otherwise the request
            // parameter must carry the value GetFeature.
            WebServiceUrl test = GetWebServiceUrl(info.Url);
            return test != null && test.HasParamWithValueIgnoreCase("request", "GetFeature");
        }

        /// <see cref="IDistributionInfoHandler.Handle"/>
        public List<FileLaunchInfo> Handle(IDistributionInfo info)
        {
            // Parsed again here only if CanHandle has not already filled the cache.
            WebServiceUrl webUrl = GetWebServiceUrl(info.Url);
            WfsParams wfsParams = new WfsParams(webUrl);
            string preferencePath = InteropHelper.GetPreferencePath(12);
            // Each of \ / : * ? " < > | becomes an underscore, so "Roads: A/B" turns into "Roads_
            // A_B".
            string fileName = Regex.Replace(info.Name, "[\\\\\\/:\\*\\?\"<>|]", "_");

            // keep the full path within 260 characters
            int maxLen = 260 - preferencePath.Length - 4 /* .tab */ - 1 /* / */;
            // With a 100-character preference path, maxLen is 260 - 100 - 4 - 1 = 155, so a
            // 200-character name is cut to its first 155 characters.
            if (maxLen < fileName.Length)
            {
                fileName = fileName.Substring(0, maxLen);
            }
            // GetPreferencePath always ends the path with a backslash, so plain concatenation
            // yields a valid file path.
            string filePath = string.Format("{0}{1}{2}", preferencePath, fileName, ".tab");
            string wfsFilePath;
            // Read once and passed to whichever registration branch runs.
            string charset=InteropHelper.GetCharSet();

            if (File.Exists(filePath))
            {
                // Yes means overwrite: the existing .tab path is kept, and its .xml definition is
                // rewritten and registered again.
                if (MessageBox.Show(string.Format(ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.MessageBox.IsFileExists"), filePath),
                                    ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.MessageBox.FileAlreadyExists"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                {
                    // The XML definition sits next to the table with the same name.
                    wfsFilePath = Path.ChangeExtension(filePath, ".xml");
                    this.WriteWfsFile(wfsFilePath, info, webUrl, wfsParams);
                    InteropHelper.RegisterWFSTable(wfsFilePath, wfsParams.MapBasicCoordSys, charset, filePath);
                }
                else
                {
                    // No lets the user choose another .tab path, starting in the same preference
                    // folder.
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    //// Set filter for file extension and default file extension
                    saveFileDialog.DefaultExt = ".Tab";
                    ////Setting the path from preferences
                    saveFileDialog.InitialDirectory = preferencePath;
                    #region "Filter" Variable Narration
                    // "Filter" property contains the information for filters shown by the DLG in a single string with this format: "Label1|Criteria1|Label2|Criteria2|…|…|Label"n"|Criteria"n". 
                    // String for each individual filter value is a combination of label and criteria that filter each. 
                    // "|" symbol in between Label and Criteria and between Criteria and the next Label.
                    // For example - "Ogc Wfs Metadata (*.tab)|*.tab|All files (*.*)|*.*".
                    saveFileDialog.Filter = ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.Dialog.Filter.TabFile");
                    #endregion
                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        filePath = saveFileDialog.FileName;
                        // The definition file follows the chosen name, so "C:\maps\roads.tab" gets
                        // "C:\maps\roads.xml".
                        wfsFilePath = Path.ChangeExtension(filePath, ".xml");
                        this.WriteWfsFile(wfsFilePath, info, webUrl, wfsParams);
                        InteropHelper.RegisterWFSTable(wfsFilePath, wfsParams.MapBasicCoordSys, charset, filePath);
                    }
                    else
                    {
                        // Cancelling returns null rather than an empty list, so callers must check
                        // for null; nothing is written or registered.
                        return null;
                    }
                }
            }
            else
            {
                // No existing table, so the derived path is used without asking the user.
                wfsFilePath = Path.ChangeExtension(filePath, ".xml");
                WriteWfsFile(wfsFilePath, info, webUrl, wfsParams);
                InteropHelper.RegisterWFSTable(wfsFilePath, wfsParams.MapBasicCoordSys, charset, filePath);
            }

            List<FileLaunchInfo> filesToLaunch = new List<FileLaunchInfo>();
            // Every branch that reaches here yields exactly one entry, the registered .tab path,
            // with TableAlias set to the unsanitised info.Name.
            FileLaunchInfo file = new FileLaunchInfo(new FileInfo(filePath));
            file.AddParam("TableAlias", info.Name);
            filesToLaunch.Add(file);

            return filesToLaunch;
        }

        /// <see cref="IDistributionInfoHandler.Cleanup"/>
        public void Cleanup()
        {
            // Clearing the cache makes the next CanHandle or Handle parse its own URL.
            _webUrl = null;
        }

        private WebServiceUrl GetWebServiceUrl(string url)
        {
            if (_webUrl == null)
            {
                _webUrl = WebServiceUrl.Create(url);
            }
            return _webUrl;
        }

        private void WriteWfsFile(string xmlFilePath, IDistributionInfo info, WebServiceUrl webUrl, WfsParams wfsParams)
        {
            // An existing file is truncated; the file is closed even if writing throws.
            using (FileStream fs = new FileStream(xmlFilePath, FileMode.Create))
            using (XmlTextWriter writer = new XmlTextWriter(fs, Encoding.UTF8))
            {
                WriteWfsDefinition(writer, info, webUrl, wfsParams);
            }
        }

        private void WriteWfsDefinition(XmlTextWriter writer, IDistributionInfo info, WebServiceUrl webUrl, WfsParams wfsParams)
        {
            // Indentation only affects layout; the reader sees the same elements either way.
            writer.Formatting = Formatting.Indented;

            writer.WriteStartDocument();
            // The root declares the miwfs, gml, ogc and xsi prefixes as plain attributes;
            // ServerInfo and ColumnInfo then set their own default namespace.
            writer.WriteStartElement("MI_WFS_TableDefinition");
            writer.WriteStartAttribute("xmlns:miwfs");
            writer.WriteString("http://www.teltatro.com/wfs");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("xmlns:gml");
            writer.WriteString("http://www.opengis.net/gml");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("xmlns:ogc");
            writer.WriteString("http://www.opengis.net/ogc");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("xsi:schemaLocation");
            writer.WriteString("http://www.opengis.net/wfs ../wfs/1.0.0/WFS-basic.xsd");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("xmlns:xsi");
            writer.WriteString("http://www.w3.org/2001/XMLSchema-instance");
            writer.WriteEndAttribute();
            // ServerInfo lists four operations, all pointing at the same BaseUrl; every one but
            // GetCapabilities is marked HttpRequest Post.
            writer.WriteStartElement("ServerInfo");
            writer.WriteStartAttribute("xmlns");
            writer.WriteString("http://www.teltatro.com/tabdef");
            writer.WriteEndAttribute();
            writer.WriteStartElement("GetCapabilities");
            writer.WriteStartAttribute("URL");
            writer.WriteString(webUrl.BaseUrl);
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("DescribeFeatureType");
            writer.WriteStartAttribute("URL");
            writer.WriteString(webUrl.BaseUrl);
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("HttpRequest");
            writer.WriteString("Post");
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            writer.WriteStartElement("GetFeature");
            writer.WriteStartAttribute("URL");
            writer.WriteString(webUrl.BaseUrl);
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("HttpRequest");
            writer.WriteString("Post");
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            // Feature names the requested type and gives its coordinate system in two forms: the
            // prefixed projection clause and the service's srs name.
            writer.WriteStartElement("Feature");
            writer.WriteStartAttribute("Name");
            writer.WriteString(wfsParams.Typename);
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("CoordSys");
            // The coordinate system is written as a "teltatro:" prefixed clause alongside the
            // service's own srs name.
            writer.WriteString("teltatro:" + wfsParams.PrjCoordSys);
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("srsName");
            writer.WriteString(wfsParams.Srs);
            writer.WriteEndAttribute();
            writer.WriteEndElement();


            writer.WriteStartElement("Transaction");
            writer.WriteStartAttribute("URL");
            writer.WriteString(webUrl.BaseUrl);
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("HttpRequest");
            writer.WriteString("Post");
            writer.WriteEndAttribute();
            writer.WriteEndElement();

            // Closes ServerInfo; the ColumnInfo sibling follows.
            writer.WriteEndElement();

            // ColumnInfo describes exactly two columns: a Char column named after info.Name with
            // width 0, then the Obj geometry column.
            writer.WriteStartElement("ColumnInfo");
            writer.WriteStartAttribute("xmlns");
            writer.WriteString("http://www.teltatro.com/tabdef");
            writer.WriteEndAttribute();
            writer.WriteStartElement("Column");
            // An empty xmlns takes each Column out of the tabdef default namespace, while nsurl
            // and ns name the miwfs namespace for the column itself.
            writer.WriteStartAttribute("xmlns");
            writer.WriteString("");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("nsurl");
            writer.WriteString("http://www.teltatro.com/wfs");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("ns");
            writer.WriteString("miwfs");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("name");
            writer.WriteString(info.Name);
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("objrealname");
            writer.WriteString("xs:string");// Column data type : String (refer from Describe Feature Type response from web service)
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("type");
            writer.WriteString("Char"); // TeltaTro Column data type: Default - Char (Char, Float)
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("width");
            writer.WriteString("0");
            writer.WriteEndAttribute();
            writer.WriteEndElement();
            writer.WriteStartElement("Column");
            writer.WriteStartAttribute("xmlns");
            writer.WriteString("");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("nsurl");
            writer.WriteString("http://www.teltatro.com/wfs");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("ns");
            writer.WriteString("miwfs");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("name");
            writer.WriteString("Obj");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("objrealname");
            writer.WriteString("gml:_Geometry");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("type");
            writer.WriteString("Geometry");
            writer.WriteEndAttribute();
            writer.WriteEndElement();
            // Closes ColumnInfo, and the next line closes the root element.
            writer.WriteEndElement();
            writer.WriteEndElement();

            // Flushes buffered output before WriteWfsFile's using blocks dispose the writer and
            // stream.
            writer.Flush();
        }
    }
}
