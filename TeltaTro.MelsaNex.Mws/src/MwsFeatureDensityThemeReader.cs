/*
 * Reads a FeatureStyleDensityTheme element into a column name, a value-per-dot text and dot
 * styles, and turns them into a dot-density shade command. The constructor parses at once, so the
 * reader must sit on the theme's start tag, and it ends just past the matching end tag. ShadeId is
 * set from outside and written into the command, so it must be assigned before generateMapbasic is
 * called.
 */
namespace TeltaTro.MelsaNex.Mws
{
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;

    internal class MwsFeatureDensityThemeReader : MwsAbstractThemeLayerReader
    {
        private string m_attrName;
        private string m_valuePerDot;
        private readonly List<MwsStyleReader> m_dotStyle = new List<MwsStyleReader>();

        internal MwsFeatureDensityThemeReader(XmlReader xmlReader)
        {
            readXml(xmlReader);
        }

        private void readXml(XmlReader xmlReader)
        {
            bool visible = true;
            // Attributes are taken while the reader is still on the start tag, since
            // ReadStartElement moves past it.
            readAttributes(xmlReader);
            xmlReader.ReadStartElement("FeatureStyleDensityTheme", MwsConstants.MWSSCHEMA);
            if (xmlReader.IsStartElement() && "Visibility".Equals(xmlReader.Name))
            {
                Visibility = new MwsVisibilityReader(xmlReader);
            }

            xmlReader.ReadStartElement("DensityValueExpression", MwsConstants.MWSSCHEMA);
            // Only an AttributeName inside a NumericValueExpression gives a column name; any other
            // content leaves m_attrName null, which makes IsExpr true.
            if (xmlReader.IsStartElement() && "NumericValueExpression".Equals(xmlReader.Name))
            {
                xmlReader.ReadStartElement();
                if (xmlReader.IsStartElement() && "AttributeName".Equals(xmlReader.Name))
                {
                    m_attrName = xmlReader.ReadElementContentAsString();
                }
                else
                {
                    xmlReader.Skip();
                }

                xmlReader.ReadEndElement();
            }

            xmlReader.ReadEndElement();

            if (xmlReader.IsStartElement() && "ValuePerDot".Equals(xmlReader.Name))
            {
                m_valuePerDot = xmlReader.ReadElementContentAsString();
            }

            if (xmlReader.IsStartElement() && "DotStyle".Equals(xmlReader.Name))
            {
                xmlReader.ReadStartElement("DotStyle", MwsConstants.MWSSCHEMA);
                readStyles(m_dotStyle, xmlReader);
                xmlReader.ReadEndElement();
            }

            if (xmlReader.IsStartElement() && "LegendRowOverride".Equals(xmlReader.Name))
            {
                string visibleValue = xmlReader.GetAttribute("visible");
                // Only the exact text "false", after trimming, hides the legend row; a missing
                // attribute or any other value keeps it shown.
                if (visibleValue != null && visibleValue.Trim().Equals("false"))
                {
                    visible = false;
                }
                xmlReader.Skip();
            }

            xmlReader.ReadEndElement();
            // Exactly one legend flag is added per density theme.
            AddLegendRowOverrideInfo(visible);
        }

        internal bool IsExpr
        {
            get { return m_attrName == null; }
        }

        internal override bool generateMapbasic(StringBuilder themeStyle)
        {
            if (m_attrName == null)
            {
                return false;
            }

            uint color = 0;
            // When several dot styles hold a single point style, the last one's color wins; with
            // none, color stays 0.
            foreach (MwsStyleReader sr in m_dotStyle)
            {
                if (sr.m_sList.Count == 1 && sr.m_sList[0] is MwsPointStyle)
                {
                    color = (sr.m_sList[0] as MwsPointStyle).Color;
                }
            }

            // For example ShadeId 3, column POP, value per dot 100 and color 255 give "shade 3
            // with POP density 100 square width 3 color 255".
            themeStyle.AppendFormat("shade {0} with {1} density {2} square width 3 color {3}",
              ShadeId, m_attrName, m_valuePerDot, color);

            themeStyle.AppendLine();
            return true;
        }
    };
}
