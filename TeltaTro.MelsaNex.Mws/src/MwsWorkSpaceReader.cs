using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using TeltaTro.MelsaNex.Mws.Properties;

namespace TeltaTro.MelsaNex.Mws
{
    /// <summary>
    /// This class is used for manipulating .mws file contents.
    /// </summary>
    public class MwsWorkSpaceReader
    {
        /// <summary>
        /// Data sources are keyed by DataSourceId. Dictionary.Add throws ArgumentException on a
        /// duplicate id, and the general catch reports that as a read failure.
        /// </summary>
        private readonly IDictionary<string, MwsDataSourceReader> m_dsList = new Dictionary<string, MwsDataSourceReader>();
        private readonly List<MwsMapReader> m_mapList = new List<MwsMapReader>();
        private readonly List<string> m_cmdList = new List<string>();
        private readonly string m_mwsFilename;

        /// <summary>
        /// MwsWorkSpaceReader constructor with IMwsController.
        /// </summary>
        /// <param name="mwsFile">mws file name</param>
        /// <param name="controller">MelsaNex Controller</param>
        public MwsWorkSpaceReader(string mwsFile, IMwsController controller)
        {
            m_mwsFilename = mwsFile;
            MwsController = controller;
        }

        /// <summary>
        /// MwsWorkSpaceReader constructor without IMwsController (has to explicitly set IMwsController
        /// for obtaining TableInformation of selected MwsDataSourceReader (e.g. raster table)). 
        /// </summary>
        /// <param name="mwsFile">mws file name</param>
        public MwsWorkSpaceReader(string mwsFile)
        {
            m_mwsFilename = mwsFile;
        }

        /// <summary>
        /// Gets the last error message.
        /// </summary>
        public string ErrorMessage { get; private set;  }

        /// <summary>
        /// Gets the IMwsController.
        /// </summary>
        public IMwsController MwsController { get; private set;  }

        /// <summary>
        /// Read MWS to MwsParser class.
        /// </summary>
        /// <returns>true if succeeds for reading mws file, false otherwise</returns>
        public bool readMwsFileName()
        {
            bool bRet = true;

            MwsDataSourceReader ds;
            // open the workspace .mws file
            try
            {
                // FileMode.Open throws if the file does not exist; the general catch turns that
                // into ErrorMessage and a false result.
                using (Stream fs = new FileStream(m_mwsFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    XmlReaderSettings settings;

                    settings = new XmlReaderSettings();
                    // Ignoring whitespace and comments lets the IsStartElement and Name checks see
                    // the next real element directly.
                    settings.IgnoreComments = true;
                    settings.IgnoreProcessingInstructions = true;
                    settings.IgnoreWhitespace = true;

                    using (XmlReader reader = XmlReader.Create(fs, settings))
                    {
                        // Read moves to the first node. With IgnoreProcessingInstructions set, an
                        // XML declaration can still be that node, and ReadStartElement then skips
                        // past it to the root.
                        reader.Read();
                        reader.MoveToElement();

                        // <WorkSpace>
                        reader.ReadStartElement("WorkSpace");
                        // The child order is fixed: an optional ConnectionSet, then
                        // DataSourceDefinitionSet, MapDefinitionSet, and the optional application
                        // and user data. Any other order fails.
                        reader.MoveToElement();

                        // check <ConnectionSet> if it exists, skip (so far currently use dsName to open file in Teltatro)
                        if ("ConnectionSet".Equals(reader.Name))
                        {
                            reader.Skip();
                        }

                        // <DataSourceDefinitionSet>
                        reader.ReadStartElement("DataSourceDefinitionSet");

                        reader.MoveToElement();
                        // <TABFileDataSourceDefinition>, <GridFileDataSourceDefinition>, 
                        // <ShapeFileDataSourceDefinition>, <RasterFileDataSourceDefinition>,
                        // <AccessFileDataSourceDefinition>, <DBaseFileDataSourceDefinition>, <AsciiFileDataSourceDefinition>
                        while (reader.IsStartElement())
                        {
                            if ("TABFileDataSourceDefinition".Equals(reader.Name)
                                || "GridFileDataSourceDefinition".Equals(reader.Name)
                                || "ShapeFileDataSourceDefinition".Equals(reader.Name)
                                || "RasterFileDataSourceDefinition".Equals(reader.Name)
                                || "AccessFileDataSourceDefinition".Equals(reader.Name)
                                || "AsciiFileDataSourceDefinition".Equals(reader.Name)
                                || "DBaseFileDataSourceDefinition".Equals(reader.Name)
                                || "TeltatroSQLDataSourceDefinition".Equals(reader.Name)
                                )
                            {

                                // SQL sources get their own reader; every file-based definition
                                // type shares MwsTabFileDataSourceReader.
                                if ("TeltatroSQLDataSourceDefinition".Equals(reader.Name))
                                {
                                    ds = new MwsTeltatroSqlDataSourceReader(reader);
                                }
                                else
                                {
                                    ds = new MwsTabFileDataSourceReader(reader);
                                }

                                m_dsList.Add(ds.DataSourceId, ds);
                                reader.MoveToElement();
                            }
                            else
                            {
                                reader.Skip();
                            }
                        }

                        // </DataSourceDefinitionSet>
                        reader.ReadEndElement();

                        // <MapDefinitionSet>
                        reader.ReadStartElement("MapDefinitionSet");

                        while (reader.IsStartElement())
                        {
                            if ("MapDefinition".Equals(reader.Name))
                            {
                                // The map reader receives this workspace so it can resolve data
                                // source ids through getDsNameById.
                                MwsMapReader map = new MwsMapReader(reader, this);
                                m_mapList.Add(map);
                            }
                            else
                            {
                                reader.Skip();
                            }
                        }

                        // </MapDefinitionSet>
                        reader.ReadEndElement();

                        // <TeltatroApplicationData>
                        if (reader.IsStartElement() && "TeltatroApplicationData".Equals(reader.Name))
                        {
                            reader.Skip(); // skip this element
                        }

                        // <UserData>
                        if (reader.IsStartElement() && "UserData".Equals(reader.Name))
                        {
                            reader.Skip();  // skip this element
                        }

                        // </workspace>
                        reader.ReadEndElement();

                        reader.Close();  // Close XMLReader
                    }
                    fs.Close();   // Close file stream
                }
            }
            catch (MWSXmlException ex)
            {
                // Both messages keep the parser's own text after the file-specific prefix.
                ErrorMessage = string.Format(Resources.MWS_CANNOT_OPEN, m_mwsFilename);
                ErrorMessage = ErrorMessage + " " + ex.Message;
                bRet = false;
            }
            catch (XmlException ex)
            {
                // bad argument in XML spec
                ErrorMessage = m_mwsFilename + Resources.MWS_ERROR_IN_PARSING;
                ErrorMessage = ErrorMessage + " " + ex.Message;
                bRet = false;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                bRet = false;
            }

            return bRet;
        }



        /// <summary>
        /// Returns a dataset name by ID.
        /// </summary>
        /// <param name="id">The id</param>
        /// <returns></returns>
        public string getDsNameById(string id)
        {
            // Throws KeyNotFoundException when a map refers to an id that was not defined in
            // DataSourceDefinitionSet.
            return m_dsList[id].DataSourceName;
        }


        /// <summary>
        /// Produces Mapbasic dialog for items in m_mapList, m_dsList the MwsParser collection.
        /// </summary>
        /// <returns>Return value</returns>
        public List<string> generateMapbasic()
        {
            StringBuilder sb = new StringBuilder();
            m_cmdList.Clear();

            // All data source commands come before any map commands, so tables are opened before
            // the map windows that use them. Each data source gives one entry, and the builder is
            // cleared between them.
            foreach (MwsDataSourceReader ds in m_dsList.Values)
            {
                ds.generateMapbasic(sb);
                m_cmdList.Add(sb.ToString());
                sb.Clear();
            }

            // handle map
            foreach (MwsMapReader map in m_mapList)
            {
                // a MapDefinition corresponds to a map window
                map.generateMapbasic(m_cmdList, sb);
            }

            return m_cmdList;
        }
    }
}
