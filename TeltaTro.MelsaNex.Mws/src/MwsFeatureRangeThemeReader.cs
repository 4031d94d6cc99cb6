/*
 * Reads a FeatureStyleRangeTheme element, which styles features by the value range a column falls
 * into, and turns it into a ranges shade command plus a trailing spread-method clause. The
 * constructor parses in schema order: expression, optional base style, the bin set with its
 * optional all-others style, then optional value and style constraints. Each RangeThemeBin is read
 * by the nested reader, which splits the range text into minimum and maximum and reports a legend
 * flag to the outer theme. generateMapbasic needs ShadeId set first and returns false without
 * writing anything when no column name was found.
 */
namespace TeltaTro.MelsaNex.Mws
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;

    internal class MwsFeatureRangeThemeReader : MwsAbstractThemeLayerReader
    {
        private string m_attrName;
        private string m_applyStylePart;
        
        private string m_rangeSpreadMethod;
        private string m_roundTo;
        private bool m_allowEmptyRanges;
        private string m_styleSpreadMethod;
        private string m_colorSpreadMethod;
        private string m_sizeSpreadMethod;

        /// <summary>
        /// Range element text holds its bounds separated by single spaces.
        /// </summary>
        private const char RANGE_VALUE_SEPARATOR = ' ';
        private readonly List<MwsStyleReader> m_baseStyleList = new List<MwsStyleReader>();
        private readonly List<MwsRangeThemeBinReader> m_themeBinList = new List<MwsRangeThemeBinReader>();
        private readonly List<MwsStyleReader> m_otherStyleList = new List<MwsStyleReader>();
        /// <summary>
        /// Holds one range's bounds as text plus its styles; takes the owning theme only to report
        /// its legend-row flag.
        /// </summary>
        private class MwsRangeThemeBinReader
        {
            private string minRange;
            private string maxRange;
            private readonly MwsAbstractThemeLayerReader m_ThemeReader;
            private readonly List<MwsStyleReader> m_binStyles = new List<MwsStyleReader>();

            internal MwsRangeThemeBinReader(XmlReader xmlReader, MwsAbstractThemeLayerReader themeReader)
            {
                m_ThemeReader = themeReader;
                readXml(xmlReader);
            }

            private void readXml(XmlReader xmlReader)
            {
                bool visible = true;
                xmlReader.ReadStartElement("RangeThemeBin", MwsConstants.MWSSCHEMA);

                if (xmlReader.IsStartElement() && "NumericRange".Equals(xmlReader.Name))
                {
                    string value = xmlReader.ReadElementString();
                    // Numeric text such as "0 100" splits into minRange "0" and maxRange "100"; a
                    // missing second value throws IndexOutOfRangeException.
                    string[] values = value.Trim().Split(RANGE_VALUE_SEPARATOR);
                    minRange = values[0];
                    maxRange = values[1];
                }
                else if ((xmlReader.IsStartElement() && "DateRange".Equals(xmlReader.Name)) ||
                         (xmlReader.IsStartElement() && "TimeRange".Equals(xmlReader.Name)))
                {
                    string value = xmlReader.ReadElementString();
                    string[] values = value.Trim().Split(RANGE_VALUE_SEPARATOR);
                    // Date or time bounds lose dashes, colons, dots and spaces, so "hh:mm:ss
                    // hh:mm:ss" yields two hhmmss strings.
                    minRange = values[0].Replace("-", "").Replace(":", "").Replace(".", "").Replace(" ", "");
                    maxRange = values[1].Replace("-", "").Replace(":", "").Replace(".", "").Replace(" ", "");
                }
                else if (xmlReader.IsStartElement() && "DateTimeRange".Equals(xmlReader.Name))
                {
                    string value = xmlReader.ReadElementString();
                    string[] values = value.Trim().Split(RANGE_VALUE_SEPARATOR);
                    // A date-time range has four space-separated parts, date and time for each
                    // bound, so parts 0 and 1 form the minimum and parts 2 and 3 the maximum
                    // before separators are stripped.
                    minRange = values[0] + values[1];
                    maxRange = values[2] + values[3];
                    minRange = minRange.Replace("-", "").Replace(":", "").Replace(".", "").Replace(" ", "");
                    maxRange = maxRange.Replace("-", "").Replace(":", "").Replace(".", "").Replace(" ", "");
                }
                else
                {
                    // An unrecognised range element is skipped, leaving both bounds null.
                    xmlReader.Skip();
                }

                readStyles(m_binStyles, xmlReader);

                if (xmlReader.IsStartElement() && "LegendRowOverride".Equals(xmlReader.Name))
                {
                    string visibleValue = xmlReader.GetAttribute("visible");
                    if (visibleValue != null && visibleValue.Trim().Equals("false"))
                    {
                        visible = false;
                    }

                    xmlReader.Skip();
                }

                // Each bin adds its legend flag as it is read, so the flags follow bin order.
                m_ThemeReader.AddLegendRowOverrideInfo(visible);
                xmlReader.ReadEndElement();
            }

            internal void generateMapbasic(StringBuilder binStyle)
            {
              // A bin from 0 to 100 with one style is written as "0: 100 " followed by that
              // style's text.
              binStyle.AppendFormat("{0}: {1} ", minRange, maxRange);
                foreach (MwsStyleReader item in m_binStyles)
                {
                    item.generateMapbasic(binStyle);
                }
            }
        }

        internal MwsFeatureRangeThemeReader(XmlReader xmlReader)
        {
            readXml(xmlReader);
        }

        private void readXml(XmlReader xmlReader)
        {
            bool legendRowOverrideForAllOthersStyle = false;
            // Attributes must be read before ReadStartElement leaves the start tag.
            readAttributes(xmlReader);
            xmlReader.ReadStartElement("FeatureStyleRangeTheme", MwsConstants.MWSSCHEMA);
            if (xmlReader.IsStartElement() && "Visibility".Equals(xmlReader.Name))
            {
                Visibility = new MwsVisibilityReader(xmlReader);
            }

            xmlReader.ReadStartElement("RangeValueExpression", MwsConstants.MWSSCHEMA);
            // Only an AttributeName inside one of the six typed expressions sets the column;
            // otherwise m_attrName stays null and IsExpr reports true.
            if (xmlReader.IsStartElement() &&
                  ("StringValueExpression".Equals(xmlReader.Name) || "NumericValueExpression".Equals(xmlReader.Name) || "DateValueExpression".Equals(xmlReader.Name) ||
                  "DateTimeValueExpression".Equals(xmlReader.Name) || "TimeValueExpression".Equals(xmlReader.Name) || "BooleanValueExpression".Equals(xmlReader.Name)))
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
            else
            {
                xmlReader.Skip();
            }

            xmlReader.ReadEndElement();

            if (xmlReader.IsStartElement() && "RangeThemeBaseStyle".Equals(xmlReader.Name))
            {
                // applyStylePart is null when absent and then prints as empty text in the command.
                m_applyStylePart = xmlReader.GetAttribute("applyStylePart");

                xmlReader.ReadStartElement("RangeThemeBaseStyle", MwsConstants.MWSSCHEMA);
                readStyles(m_baseStyleList, xmlReader);
                xmlReader.ReadEndElement();
            }
            
            xmlReader.ReadStartElement("RangeThemeBinSet", MwsConstants.MWSSCHEMA);
            // Bins are read until the next element is not a RangeThemeBin; the nested reader
            // consumes each bin's end tag.
            while (xmlReader.IsStartElement() && "RangeThemeBin".Equals(xmlReader.Name))
            {
                m_themeBinList.Add(new MwsRangeThemeBinReader(xmlReader, this));
            }

            // AllOthersStyle is looked for only after the last bin, inside the bin set.
            if (xmlReader.IsStartElement() && "AllOthersStyle".Equals(xmlReader.Name))
            {
                xmlReader.ReadStartElement("AllOthersStyle", MwsConstants.MWSSCHEMA);
                readStyles(m_otherStyleList, xmlReader);
                xmlReader.ReadEndElement();

                if (xmlReader.IsStartElement() && "LegendRowOverride".Equals(xmlReader.Name))
                {
                    string visibleValue = xmlReader.GetAttribute("visible");
                    // The all-others legend row is shown only for visible "true" in any letter
                    // case; otherwise it stays false.
                    if (visibleValue != null && visibleValue.Trim().ToLower().Equals("true"))
                    {
                        legendRowOverrideForAllOthersStyle = true;
                    }

                    xmlReader.Skip();
                }
            }

            // The all-others flag goes first, ahead of all bin flags, whether or not an
            // AllOthersStyle element was present.
            m_LegendRowOverrideList.Insert(0, legendRowOverrideForAllOthersStyle);

            // Closes RangeThemeBinSet; the constraint elements are siblings that follow it.
            xmlReader.ReadEndElement();

            if (xmlReader.IsStartElement() && "RangeThemeBinValueConstraints".Equals(xmlReader.Name))
            {
                string v = xmlReader.GetAttribute("allowEmptyRanges");
                if (v != null)
                {
                    // bool.Parse accepts "true" or "false" in any case, with surrounding spaces,
                    // and throws FormatException on other text.
                    m_allowEmptyRanges = bool.Parse(v);
                }

                xmlReader.ReadStartElement("RangeThemeBinValueConstraints", MwsConstants.MWSSCHEMA);
                
                // Unlike the optional elements, RangeSpreadMethod and RoundTo must both be present
                // in this order, or ReadElementString throws XmlException.
                m_rangeSpreadMethod = xmlReader.ReadElementString("RangeSpreadMethod", MwsConstants.MWSSCHEMA);
                m_roundTo = xmlReader.ReadElementString("RoundTo", MwsConstants.MWSSCHEMA);

                // Quantile expressions and custom limits are passed over without being kept.
                if (xmlReader.IsStartElement() && "QuantileExpression".Equals(xmlReader.Name))
                {
                    xmlReader.Skip();
                }

                if (xmlReader.IsStartElement() && "CustomRangeLimits".Equals(xmlReader.Name))
                {
                    xmlReader.Skip();
                }

                xmlReader.ReadEndElement();
            }

            // Optional Node
            if (xmlReader.IsStartElement() && "RangeThemeBinStyleConstraints".Equals(xmlReader.Name))
            {
                // spreadMethod is taken from the attribute before the reader moves into the
                // element's children.
                m_styleSpreadMethod = xmlReader.GetAttribute("spreadMethod");
                xmlReader.ReadStartElement("RangeThemeBinStyleConstraints", MwsConstants.MWSSCHEMA);

                // Not Required
                if (xmlReader.IsStartElement() && "ColorSpreadMethod".Equals(xmlReader.Name))
                {
                    m_colorSpreadMethod = xmlReader.ReadElementString("ColorSpreadMethod", MwsConstants.MWSSCHEMA);
                }
                
                if (xmlReader.IsStartElement() && "ColorSpreadInflection".Equals(xmlReader.Name))
                {
                    xmlReader.Skip();
                }
                
                if (xmlReader.IsStartElement() && "SizeSpreadMethod".Equals(xmlReader.Name))
                {
                    m_sizeSpreadMethod = xmlReader.ReadElementString("SizeSpreadMethod", MwsConstants.MWSSCHEMA);
                }
                
                // Closes RangeThemeBinStyleConstraints; the ReadEndElement below closes the theme
                // element itself.
                xmlReader.ReadEndElement();
            }

            xmlReader.ReadEndElement();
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

            // The header names the shade id, column and applyStylePart, followed by the color
            // clause built from the base styles.
            themeStyle.AppendFormat("shade {0} with {1} ranges apply {2} use color ", ShadeId, m_attrName, m_applyStylePart);

            foreach (MwsStyleReader styleReader in m_baseStyleList)
            {
                // A base style made of a single area style contributes only its brush; any other
                // base style writes its full text.
                if (styleReader.m_sList.Count == 1 && styleReader.m_sList[0] is MwsAreaStyle)
                {
                    ((MwsAreaStyle) styleReader.m_sList[0]).generateMapbasicBrushOnly(themeStyle);
                }
                else
                {
                    styleReader.generateMapbasic(themeStyle);
                }
            }

          themeStyle.AppendLine();

            // Bins are comma-joined one per line, the last ending with a plain line break.
            for (int i = 0; i < m_themeBinList.Count; i++)
            {
                m_themeBinList[i].generateMapbasic(themeStyle);
                if (i < m_themeBinList.Count - 1)
                {
                    themeStyle.AppendLine(",");
                }
                else
                {
                    themeStyle.AppendLine();
                }
            }

            // The default clause is written only when all-others styles were read.
            if (m_otherStyleList.Count > 0)
            {
                themeStyle.Append("default ");
                foreach (MwsStyleReader styleReader in m_otherStyleList)
                {
                    styleReader.generateMapbasic(themeStyle);
                }

                themeStyle.AppendLine();
            }
            
            // iMethod stays 0 when no spread method was read or its text matches none of the five
            // enum names.
            int iMethod = 0;
            if (m_rangeSpreadMethod != null)
            {
              // Matching compares against RangeMethodEnum member names ignoring case, so
              // "EqualCount" maps to 1.
              if (RangeMethodEnum.equalCount.ToString().Equals(m_rangeSpreadMethod, StringComparison.CurrentCultureIgnoreCase))
                {
                    iMethod = 1;
                }
                else if (RangeMethodEnum.equalSize.ToString().Equals(m_rangeSpreadMethod, StringComparison.CurrentCultureIgnoreCase))
                {
                    iMethod = 2;
                }
                else if (RangeMethodEnum.naturalBreak.ToString().Equals(m_rangeSpreadMethod, StringComparison.CurrentCultureIgnoreCase))
                {
                    iMethod = 3;
                }
                else if (RangeMethodEnum.standardDeviation.ToString().Equals(m_rangeSpreadMethod, StringComparison.CurrentCultureIgnoreCase))
                {
                    iMethod = 4;
                }
                else if (RangeMethodEnum.quantile.ToString().Equals(m_rangeSpreadMethod, StringComparison.CurrentCultureIgnoreCase))
                {
                    iMethod = 5;
                }
            }
            
            // For example a quantile method on column POP rounded to 10 gives "# use 5 quantile
            // POP round 10 #".
            themeStyle.AppendFormat("# use {0} ", iMethod);
            if (5 == iMethod)
            {
                themeStyle.AppendFormat("quantile {0} ", m_attrName);
            }
            
            // RoundTo text is written verbatim; it is null only when no constraints element was
            // read.
            if (m_roundTo != null)
            {
              themeStyle.AppendFormat("round {0} ", m_roundTo);
            }
            
          themeStyle.AppendLine("#");
            return true;
        }
    };
}
