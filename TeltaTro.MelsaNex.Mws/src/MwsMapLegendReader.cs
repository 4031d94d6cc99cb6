/*
 * Parses one MapLegend XML element into text settings and optional font styles, then writes a
 * legend statement for the theme layer that the legend refers to. The constructor does all the
 * parsing at once. It walks the element tree with nested IsStartElement loops that take known
 * children, Skip unknown ones and consume each end tag. generateMapbasic later looks up the
 * referenced layer by the stored ref value in the shared theme-layer list. When found, it appends
 * a Set Legend statement ending in a Create Cartographic Legend Frame clause, and hands the font
 * and row details to the font styles and the layer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace TeltaTro.MelsaNex.Mws
{
	internal class MwsMapLegendReader : MwsAbstractLayerReader
    {
        /// <summary>
        /// Value of the legend entry's ref attribute, compared in generateMapbasic against theme
        /// layer IDs to find the layer the legend belongs to; it stays empty when the attribute is
        /// absent.
        /// </summary>
        private string m_RefID = "";
        private string m_TitleText = "";
        private string m_SubTitleText = "";
        private string m_AutoLayout = "";
        /// <summary>
        /// Visible and ShowCount feed AppendBoolParam, where an empty value means the parameter is
        /// left out of the output altogether.
        /// </summary>
        private string m_Visible = "";
        private string m_Compact = "";
        private string m_ShowFrame = "";
        private string m_RowOrder = "";
        private string m_CurrencyFormat = "";
        private string m_ShowCount = "";
        private string m_ShowZeroCountRow = "";
        /// <summary>
        /// Becomes null rather than empty when the Offset element has no uom attribute, because
        /// GetAttribute returns null for a missing attribute; the same holds for m_Layout_UOM.
        /// </summary>
        private string m_Location_UOM = "";
        private string m_Layout_UOM = "";
        private string m_XOffSet = "";
        private string m_YOffSet = "";
        private string m_VertSpacing = "";
        private string m_HorSpacing = "";
        /// <summary>
        /// Each font style stays null unless a FontStyle child appears under its parent element,
        /// and a null style adds nothing to the output.
        /// </summary>
        private MwsFontStyle m_TitleFontStyle = null;
        private MwsFontStyle m_SubTitleFontStyle = null;
        private MwsFontStyle m_RowFontStyle = null;
        /// <summary>
        /// Holds the caller's list by reference, so the lookup in generateMapbasic sees whatever
        /// layers the list contains at call time, not at construction.
        /// </summary>
        private readonly List<MwsAbstractThemeLayerReader> m_ThemeLayers;

        /// <summary>
        /// Parses immediately: the reader must be positioned on the MapLegend start tag, and it is
        /// left just past the matching end tag.
        /// </summary>
        internal MwsMapLegendReader(XmlReader xmlReader, List<MwsAbstractThemeLayerReader> themeLayers)
		{
            m_ThemeLayers = themeLayers;
            readXml(xmlReader);
		}

        private void readXml(XmlReader xmlReader)
        {
            // Inherited attribute reading has to happen while the reader is still on the MapLegend
            // start tag; once ReadStartElement runs, those attributes can no longer be reached.
            readAttributes(xmlReader);
            if (xmlReader.MoveToAttribute("autoLayout"))
            {
                m_AutoLayout = xmlReader.GetAttribute("autoLayout");
            }
            // Throws XmlException if the current element is not MapLegend in this namespace.
            xmlReader.ReadStartElement("MapLegend", "http://www.teltatro.com/mxp");
            xmlReader.MoveToElement();

            // IsStartElement skips whitespace and returns false at MapLegend's end tag, which ends
            // the loop; the same pattern bounds every nested loop below.
            while (xmlReader.IsStartElement())
            {
                // A self-closing LegendList is sent to the Skip branch, because the
                // ReadStartElement/ReadEndElement pair below would otherwise consume the following
                // sibling's tags.
                if ("LegendList".Equals(xmlReader.Name) && !xmlReader.IsEmptyElement)
                {
                    xmlReader.ReadStartElement("LegendList", "http://www.teltatro.com/mxp");
                    // Only the first child of LegendList is read; any later legend entries are
                    // passed over by the Skip loop below.
                    if (xmlReader.IsStartElement())
                    {
                        // A first child with any other name keeps all entry settings at their
                        // defaults and is discarded by the Skip loop after this block.
                        if ("ObjectThemeLegend".Equals(xmlReader.Name) || "ModifierThemeLegend".Equals(xmlReader.Name))
                        {
                            if (xmlReader.MoveToAttribute("showCount"))
                            {
                                m_ShowCount = xmlReader.GetAttribute("showCount");
                            }
                            if (xmlReader.MoveToAttribute("showZeroCountRow"))
                            {
                                m_ShowZeroCountRow = xmlReader.GetAttribute("showZeroCountRow");
                            }
                            if (xmlReader.MoveToAttribute("visible"))
                            {
                                m_Visible = xmlReader.GetAttribute("visible");
                            }
                            if (xmlReader.MoveToAttribute("compact"))
                            {
                                m_Compact = xmlReader.GetAttribute("compact");
                            }
                            if (xmlReader.MoveToAttribute("showFrame"))
                            {
                                m_ShowFrame = xmlReader.GetAttribute("showFrame");
                            }
                            if (xmlReader.MoveToAttribute("ref"))
                            {
                                m_RefID = xmlReader.GetAttribute("ref");
                            }
                            if (xmlReader.MoveToAttribute("rowOrder"))
                            {
                                m_RowOrder = xmlReader.GetAttribute("rowOrder");
                            }
                            if (xmlReader.MoveToAttribute("currencyFormat"))
                            {
                                m_CurrencyFormat = xmlReader.GetAttribute("currencyFormat");
                            }
                            // MoveToAttribute leaves the reader on an attribute node, so it must
                            // return to the element before ReadStartElement can consume the start
                            // tag. A self-closing legend is consumed whole and has no end tag.
                            xmlReader.MoveToElement();
                            bool isEmpty = xmlReader.IsEmptyElement;
                            xmlReader.ReadStartElement();
                            // The isEmpty guard stops a self-closing legend from treating its
                            // following siblings as its own children.
                            while (!isEmpty && xmlReader.IsStartElement())
                            {
                                if ("LegendTitle".Equals(xmlReader.Name))
                                {
                                    xmlReader.ReadStartElement("LegendTitle", "http://www.teltatro.com/mxp");
                                    // If Text appears more than once, the last value wins; a
                                    // missing Text leaves the title empty.
                                    while (xmlReader.IsStartElement())
                                    {
                                        if ("Text".Equals(xmlReader.Name))
                                        {
                                            m_TitleText = xmlReader.ReadElementString();
                                        }
                                        else if ("FontStyle".Equals(xmlReader.Name))
                                        {
                                            // The loop resumes from wherever this constructor
                                            // leaves the reader, so it has to advance past the
                                            // FontStyle element for parsing to progress.
                                            m_TitleFontStyle = new MwsFontStyle(xmlReader);
                                        }
                                        else
                                        {
                                            xmlReader.Skip();
                                        }
                                    }
                                    xmlReader.ReadEndElement();
                                }
                                else if ("LegendSubTitle".Equals(xmlReader.Name))
                                {
                                    xmlReader.ReadStartElement("LegendSubTitle", "http://www.teltatro.com/mxp");
                                    while (xmlReader.IsStartElement())
                                    {
                                        if ("Text".Equals(xmlReader.Name))
                                        {
                                            m_SubTitleText = xmlReader.ReadElementString();
                                        }
                                        else if ("FontStyle".Equals(xmlReader.Name))
                                        {
                                            m_SubTitleFontStyle = new MwsFontStyle(xmlReader);
                                        }
                                        else
                                        {
                                            xmlReader.Skip();
                                        }
                                    }
                                    xmlReader.ReadEndElement();
                                }
                                else if ("LegendRowStyle".Equals(xmlReader.Name))
                                {
                                    xmlReader.ReadStartElement("LegendRowStyle", "http://www.teltatro.com/mxp");
                                    while (xmlReader.IsStartElement())
                                    {
                                        if ("FontStyle".Equals(xmlReader.Name))
                                        {
                                            m_RowFontStyle = new MwsFontStyle(xmlReader);
                                        }
                                        else
                                        {
                                            xmlReader.Skip();
                                        }
                                    }
                                    xmlReader.ReadEndElement();
                                }
                                else if ("LegendFrameLocation".Equals(xmlReader.Name))
                                {
                                    xmlReader.ReadStartElement("LegendFrameLocation", "http://www.teltatro.com/mxp");
                                    while (xmlReader.IsStartElement())
                                    {
                                        if ("Offset".Equals(xmlReader.Name))
                                        {
                                            // The uom attribute has to be read before
                                            // ReadStartElement consumes the Offset start tag.
                                            m_Location_UOM = xmlReader.GetAttribute("uom");
                                            xmlReader.ReadStartElement("Offset", "http://www.teltatro.com/mxp");
                                            while (xmlReader.IsStartElement())
                                            {
                                                if ("XOffset".Equals(xmlReader.Name))
                                                {
                                                    // Offsets and spacings are kept as raw element text,
                                                    // with no numeric parsing or validation.
                                                    m_XOffSet = xmlReader.ReadElementString();
                                                }
                                                else if ("YOffset".Equals(xmlReader.Name))
                                                {
                                                    m_YOffSet = xmlReader.ReadElementString();
                                                }
                                                else
                                                {
                                                    xmlReader.Skip();
                                                }
                                            }
                                            xmlReader.ReadEndElement();
                                        }
                                        else
                                        {
                                            xmlReader.Skip();
                                        }
                                    }
                                    xmlReader.ReadEndElement();
                                }
                                else
                                {
                                    xmlReader.Skip();
                                }
                            }
                            if (!isEmpty)
                            {
                                xmlReader.ReadEndElement();
                            }
                        }
                    }
                    // Drains every remaining LegendList child so that ReadEndElement below finds
                    // the LegendList end tag.
                    while (xmlReader.IsStartElement())
                    {
                        xmlReader.Skip();
                    }
                    xmlReader.ReadEndElement();
                }
                else if ("LegendLayout".Equals(xmlReader.Name))
                {
                    xmlReader.ReadStartElement("LegendLayout", "http://www.teltatro.com/mxp");
                    while (xmlReader.IsStartElement())
                    {
                        if ("LegendFrameSpacing".Equals(xmlReader.Name))
                        {
                            // As with Offset, uom is captured while the reader is still on the
                            // LegendFrameSpacing start tag.
                            m_Layout_UOM = xmlReader.GetAttribute("uom");
                            xmlReader.ReadStartElement("LegendFrameSpacing", "http://www.teltatro.com/mxp");
                            while (xmlReader.IsStartElement())
                            {
                                if ("VerticalSpacing".Equals(xmlReader.Name))
                                {
                                    m_VertSpacing = xmlReader.ReadElementString();
                                }
                                else if ("HorizontalSpacing".Equals(xmlReader.Name))
                                {
                                    m_HorSpacing = xmlReader.ReadElementString();
                                }
                                else
                                {
                                    xmlReader.Skip();
                                }
                            }
                            xmlReader.ReadEndElement();
                        }
                        else
                        {
                            xmlReader.Skip();
                        }
                    }
                    xmlReader.ReadEndElement();
                }
                else
                {
                    xmlReader.Skip();
                }
            }
            // Consumes the MapLegend end tag, leaving the reader on the element's next sibling for
            // the caller.
            xmlReader.ReadEndElement();
        }

        /// <summary>
        /// Appends one legend statement for the layer named by m_RefID and returns true; returns
        /// false, leaving addLegend unchanged, when no layer in the list matches.
        /// </summary>
        internal override bool generateMapbasic(System.Text.StringBuilder addLegend)
        {
            MwsAbstractThemeLayerReader mapLayer = null;

            foreach (MwsAbstractThemeLayerReader themeLayer in m_ThemeLayers)
            {
                // Object theme layers are matched through their inner ObjectTheme ID, all others
                // through their own ID; the first match in list order wins, so duplicate IDs
                // resolve to the earliest layer.
                if (themeLayer is MwsObjectThemeLayerReader)
                {
                    if (!m_RefID.Equals(((MwsObjectThemeLayerReader)themeLayer).ObjectTheme.ID))
                    {
                        continue;
                    }

                    mapLayer = themeLayer;
                    break;
                }
                else
                {
                    if (!m_RefID.Equals(themeLayer.ID))
                    {
                        continue;
                    }

                    mapLayer = themeLayer;
                    break;
                }
            }
            if (mapLayer == null)
            {
                return false;
            }
            // Example: LayerId 3, visible "true", showCount empty and title Pop give Set Legend
            // Layer 3 Display On  Title "Pop"  SubTitle "" and so on; Count is omitted because its
            // value is empty.
            addLegend.AppendFormat("Set Legend Layer {0} ", mapLayer.LayerId);
            AppendBoolParam(addLegend, "Display", m_Visible);
            AppendBoolParam(addLegend, "Count", m_ShowCount);
            // Title and SubTitle clauses are always written, with empty quotes when no text was
            // parsed; inner quotes are doubled by EscapeQuotes.
            addLegend.Append(" Title \"" + EscapeQuotes(m_TitleText) + "\" ");
            if (m_TitleFontStyle != null)
            {
                m_TitleFontStyle.generateMapbasic(addLegend);
            }
            addLegend.Append(" SubTitle \"" + EscapeQuotes(m_SubTitleText) + "\" ");
            if (m_SubTitleFontStyle != null)
            {
                m_SubTitleFontStyle.generateMapbasic(addLegend);
            }
            // Case and surrounding spaces are ignored, so " Ascending " gives on, while
            // "descending", an empty value or any other text gives off.
            if (m_RowOrder.Trim().ToLower().Equals("ascending"))
            {
                addLegend.Append(" Ascending on ");
            }
            else
            {
                addLegend.Append(" Ascending off ");
            }
            addLegend.Append(" Ranges ");
            if (m_RowFontStyle != null)
            {
                m_RowFontStyle.generateMapbasic(addLegend);
            }
            addLegend.Append(" ");
            // The layer appends its own row information between the row font style and the frame
            // clause.
            mapLayer.generateMapbasicForLegendRowInfo(addLegend);
            // The frame clause goes on the same line as the Set Legend text, and AppendLine then
            // ends the statement with a newline, so each legend takes one line.
            addLegend.AppendLine(" Create Cartographic Legend Frame From Layer " + mapLayer.LayerId);
            return true;
        }

        /// <summary>
        /// Doubles each double quote so the text can sit inside a quoted literal: He said "hi"
        /// becomes He said ""hi"". A null input comes back null, and the string concatenation at
        /// the call sites renders it as empty.
        /// </summary>
        private static string EscapeQuotes(string text)
        {
            return text == null ? text : text.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Appends a parameter name followed by On or Off, or nothing when value is empty. The
        /// comparison is case-insensitive, so "TRUE" gives On, while "1", "yes" or any other
        /// non-empty text gives Off.
        /// </summary>
        private static void AppendBoolParam(StringBuilder sb, string param, string value)
        {
            if (value.Length > 0)
            {
                sb.Append(param + " ");
                if (value.ToLower().Equals("true"))
                {
                    sb.Append("On ");
                }
                else
                {
                    sb.Append("Off ");
                }
            }
        }
	}
}
