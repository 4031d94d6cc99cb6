/*
 * Turns the data-source elements of a workspace XML into MapBasic table commands. Each reader is
 * built on an XmlReader positioned at its data-source element and parses that whole element in its
 * constructor. Later, generateMapbasic appends the reader's command to a shared StringBuilder. The
 * tab-file reader produces an Open Table line. The SQL reader consumes its element and then throws
 * MWSXmlException, so only tab-file sources get past parsing.
 */
using System;
using System.Text;
using System.Xml;

namespace TeltaTro.MelsaNex.Mws
{
    // Abstract
    internal abstract class MwsDataSourceReader
    {
        /// <summary>
        /// Each constructor sets m_ReadOnly to false before parsing, and it changes only when a
        /// readOnly attribute is present.
        /// </summary>
        protected string m_id;
        protected string m_dsName;
        protected string m_dsFileName;
        protected string m_dsType;
        protected bool m_ReadOnly;

        // read basic element from the base datasource
        internal string DataSourceId 
        {
            get { return m_id; }
            set { this.m_id = value; }
        }

        internal string DataSourceName
        {
            get { return m_dsName; }
            set { this.m_dsName = value; }
        }

        internal string DataSourceFileName
        {
            get { return m_dsFileName; }
            set { this.m_dsFileName = value; }
        }

        internal abstract bool generateMapbasic(StringBuilder sb);
    }

    //<TabFileDataSource id="ds1">
    //  <DataSourceName>
    //    state_usa
    //  </DataSourceName>
    //  <FileName>
    //    C:/Temp/State_usa.Tab
    //  </FileName>
    //</TabFileDataSource>

    internal class MwsTabFileDataSourceReader : MwsDataSourceReader
    {

        internal MwsTabFileDataSourceReader(XmlReader xmlReader)
        {
            m_ReadOnly = false;
            readXml(xmlReader);
        }

        /// <summary>
        /// Expects the reader on the data-source start element and leaves it just after the
        /// matching end tag. DataSourceName is optional and FileName is required, and a missing
        /// FileName raises MWSXmlException naming the data source. Nothing may follow FileName,
        /// because ReadEndElement needs the end tag next.
        /// </summary>
        internal bool readXml(XmlReader xmlReader)
        {
            // read attribute
            m_dsType = xmlReader.Name;

            m_id = xmlReader.GetAttribute("id");

            if (xmlReader.MoveToAttribute("readOnly"))
            {
                // Convert.ToBoolean accepts "true" or "false" in any letter case and throws
                // FormatException for any other text, such as "1".
                m_ReadOnly = Convert.ToBoolean(xmlReader.ReadContentAsString());
            }


            // Moves back from the attribute node to the element itself, because ReadStartElement
            // cannot start from an attribute.
            xmlReader.MoveToElement();

            xmlReader.ReadStartElement();

            if (xmlReader.IsStartElement("DataSourceName", MwsConstants.MapBasicWebNamespace))
            {
                m_dsName = xmlReader.ReadElementString("DataSourceName", MwsConstants.MapBasicWebNamespace);
            }

            xmlReader.MoveToElement();

            if (
                xmlReader.IsStartElement("FileName", MwsConstants.MapBasicWebNamespace))
            {
                m_dsFileName = xmlReader.ReadElementString("FileName", MwsConstants.MapBasicWebNamespace);
            }
            else
            {
                throw new MWSXmlException(string.Format(Properties.Resources.MWS_MISSING_ELEMENT, "FileName", m_dsName));
            }
            
            xmlReader.ReadEndElement();

            return true;
        }

        /// <summary>
        /// Writes one command line. With name state_usa, file states.tab and readOnly true, it
        /// writes: Open Table "states.tab" as state_usa Interactive ReadOnly. Without a name the as
        /// clause is left out.
        /// </summary>
        internal override bool generateMapbasic(StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(m_dsName))
            {
                sb.AppendFormat("Open Table \"{0}\" as {1} Interactive",
                                m_dsFileName,
                                m_dsName);
            }
            else
            {
                sb.AppendFormat("Open Table \"{0}\" Interactive",
                                m_dsFileName);
            }

            if (m_ReadOnly)
            {
                sb.Append(" ReadOnly");
            }
            sb.AppendLine();

            return true;
        }
    }

    //<TeltatroSqlDataSource id="ds2">
    //  <DataSourceName>
    //    south_us
    //  </DataSourceName>
    //  <Query>
    //    select * from "state_usa" where &quot;pop_2000&quot; &gt;  3000000
    //  </Query>
    //</TeltatroSqlDataSource>

    //<MapBasic id="ds2">
    //    <DataSourceName>
    //        north_us
    //    </DataSourceName>
    //    <Query>
    //         "SELECT * FROM state_usa WHERE pop_2000 >  3000000" into north_us noselect
    //    </Query>
    //</MapBasic>

    internal class MwsTeltatroSqlDataSourceReader : MwsDataSourceReader
    {
      private string m_MISQLQuery;

      internal string Query
      {
          get { return ConvertMISQLToMapBasicSQL(m_MISQLQuery); }
      }

      internal MwsTeltatroSqlDataSourceReader(XmlReader xmlReader)
      {
      m_ReadOnly = false;
      readXml(xmlReader);
      }

      /// <summary>
      /// Reads the name, and the Query text only when a name is present, then consumes the closing
      /// tag. After that it always throws MWSXmlException, so the constructor never completes and
      /// this source type is rejected at load time.
      /// </summary>
      internal bool readXml(XmlReader xmlReader)
      {

      // read attribute
      m_dsType = xmlReader.Name;

      m_id = xmlReader.GetAttribute("id");

      if (xmlReader.MoveToAttribute("readOnly"))
      {
          m_ReadOnly = Convert.ToBoolean(xmlReader.ReadContentAsString());
      }

      xmlReader.MoveToElement();

      xmlReader.ReadStartElement();

      if (xmlReader.IsStartElement("DataSourceName", MwsConstants.MapBasicWebNamespace))
      {
        m_dsName = xmlReader.ReadElementString("DataSourceName", MwsConstants.MapBasicWebNamespace);

        xmlReader.MoveToElement();

        if (xmlReader.IsStartElement("Query", MwsConstants.MapBasicWebNamespace))
        {
          m_MISQLQuery = xmlReader.ReadElementString("Query", MwsConstants.MapBasicWebNamespace);
        }
      }

      xmlReader.ReadEndElement();

      // Not supported
      throw new MWSXmlException(Properties.Resources.MWS_MISQLQUERY_NOTSUPPORTED);
      }

      private static string ConvertMISQLToMapBasicSQL(string misql)
      {
      return "";
      }

      internal override bool generateMapbasic(StringBuilder sb)
      {
        sb.AppendFormat("{0} into {1} noselect",
                        ConvertMISQLToMapBasicSQL(m_MISQLQuery), 
                        m_dsName);
        sb.AppendLine();
        return true;
      }
    }

}
