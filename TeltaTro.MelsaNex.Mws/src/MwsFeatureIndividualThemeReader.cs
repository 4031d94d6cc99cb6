/*
 * Reads a FeatureStyleIndividualValueTheme element, where each distinct value of a column gets its
 * own style, and turns it into a values shade command. Parsing happens in the constructor: the
 * expression gives the column name, an optional base style supplies the apply-style-part text, and
 * each IndividualValueBin is read by the nested reader, which adds its own legend flag to the
 * outer theme's list. After the bins, the all-others legend flag is inserted at the front of that
 * list, so legend flags run all-others first, then bins in document order.
 */
namespace TeltaTro.MelsaNex.Mws
{
  using System.Collections.Generic;
  using System.Text;
  using System.Xml;

  internal class MwsFeatureIndividualThemeReader : MwsAbstractThemeLayerReader
  {
    private string m_attrName;
    private string m_applyStylePart;
    
    private readonly List<MwsStyleReader> m_baseStyles = new List<MwsStyleReader>();
    private readonly List<MwsIndividualValueBinReader> m_binList = new List<MwsIndividualValueBinReader>();
    private readonly List<MwsStyleReader> m_otherStyleList = new List<MwsStyleReader>();

    /// <summary>
    /// Holds one value and its styles; takes the owning theme only to report its legend-row flag.
    /// </summary>
    private class MwsIndividualValueBinReader
    {
      private string m_value;
      private readonly MwsAbstractThemeLayerReader m_ThemeReader;
      /// <summary>
      /// True only for StringValue bins, so the value is written inside double quotes.
      /// </summary>
      private bool m_isQuoted;
      private readonly List<MwsStyleReader> m_binStyles = new List<MwsStyleReader>();

      internal MwsIndividualValueBinReader(XmlReader xmlReader, MwsAbstractThemeLayerReader themeReader)
      {
        m_ThemeReader = themeReader;
        readXml(xmlReader);
      }

      private void readXml(XmlReader xmlReader)
      {
        bool visible = true;

        xmlReader.ReadStartElement("IndividualValueBin", MwsConstants.MWSSCHEMA);

        if (xmlReader.IsStartElement() && ("DateValue".Equals(xmlReader.Name) || "TimeValue".Equals(xmlReader.Name) || "DateTimeValue".Equals(xmlReader.Name)))
        {
          m_value = xmlReader.ReadElementString();
          if (m_value != null)
          {
            // Date and time text loses dashes, colons, dots and spaces, so YYYY-MM-DD becomes
            // YYYYMMDD.
            m_value = m_value.Replace("-", "").Replace(":", "").Replace(".", "").Replace(" ", "");
          }
        }
        else if (xmlReader.IsStartElement() && "StringValue".Equals(xmlReader.Name))
        {
          m_value = xmlReader.ReadElementString();
          m_isQuoted = true;
        }
        else if (xmlReader.IsStartElement() && ("NumericValue".Equals(xmlReader.Name) || "BooleanValue".Equals(xmlReader.Name)))
        {
          m_value = xmlReader.ReadElementString();
        }


        // Styles follow the value directly; a bin with no recognised value element leaves m_value
        // null and reads styles from the current position.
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

        // The flag is reported before the end tag is consumed; the order of calls to
        // AddLegendRowOverrideInfo fixes the bin's legend position.
        m_ThemeReader.AddLegendRowOverrideInfo(visible);
        xmlReader.ReadEndElement();
      }

      internal void generateMapbasic(StringBuilder binStyle)
      {
        // A string bin A with one style becomes "\"A\" " followed by the style text, while a
        // number 5 becomes "5 ".
        binStyle.AppendFormat(m_isQuoted ? "\"{0}\" " : "{0} ", m_value);
        foreach (MwsStyleReader item in m_binStyles)
        {
          item.generateMapbasic(binStyle);
        }
      }
    }

    internal MwsFeatureIndividualThemeReader(XmlReader xmlReader)
    {
      readXml(xmlReader);
    }

    private void readXml(XmlReader xmlReader)
    {
      bool legendRowOverrideForAllOthersStyle = false;
      readAttributes(xmlReader);
      xmlReader.ReadStartElement("FeatureStyleIndividualValueTheme", MwsConstants.MWSSCHEMA);
      if (xmlReader.IsStartElement() && "Visibility".Equals(xmlReader.Name))
      {
        Visibility = new MwsVisibilityReader(xmlReader);
      }

      xmlReader.ReadStartElement("IndividualValueExpression", MwsConstants.MWSSCHEMA);
      // Any of the six typed expressions may carry the column name; an unknown expression element
      // is skipped whole, leaving m_attrName null.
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

      if (xmlReader.IsStartElement() && "IndividualValueBaseStyle".Equals(xmlReader.Name))
      {
        // applyStylePart is read before ReadStartElement moves off the element; if absent it stays
        // null and prints as empty text.
        m_applyStylePart = xmlReader.GetAttribute("applyStylePart");
        xmlReader.ReadStartElement("IndividualValueBaseStyle", MwsConstants.MWSSCHEMA);
        readStyles(m_baseStyles, xmlReader);
        // An empty base-style element has no separate end tag, so the end is consumed only when
        // the reader is positioned on it.
        if ("IndividualValueBaseStyle".Equals(xmlReader.Name))
        {
          xmlReader.ReadEndElement();
        }
      }

      
      xmlReader.ReadStartElement("IndividualValueBinSet", MwsConstants.MWSSCHEMA);
      while (xmlReader.IsStartElement() && "IndividualValueBin".Equals(xmlReader.Name))
      {
        m_binList.Add(new MwsIndividualValueBinReader(xmlReader, this));

        // AllOthersStyle is checked after each bin, so it is picked up where it follows a bin; its
        // styles are added to m_otherStyleList.
        if (xmlReader.IsStartElement() && "AllOthersStyle".Equals(xmlReader.Name))
        {
          xmlReader.ReadStartElement("AllOthersStyle", MwsConstants.MWSSCHEMA);
          readStyles(m_otherStyleList, xmlReader);
          xmlReader.ReadEndElement();

          if (xmlReader.IsStartElement() && "LegendRowOverride".Equals(xmlReader.Name))
          {
            string visibleValue = xmlReader.GetAttribute("visible");
            // Unlike bins, the all-others row is hidden unless visible is "true" in any letter
            // case.
            if (visibleValue != null && visibleValue.Trim().ToLower().Equals("true"))
            {
              legendRowOverrideForAllOthersStyle = true;
            }

            xmlReader.Skip();
          }
        }
      }

      xmlReader.ReadEndElement();

      // Inserting at index 0 puts the all-others flag ahead of every bin's flag, even when no
      // AllOthersStyle element exists, in which case it is false.
      m_LegendRowOverrideList.Insert(0, legendRowOverrideForAllOthersStyle);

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

      themeStyle.AppendFormat("shade {0} with {1} values apply {2} ",
        ShadeId, m_attrName, m_applyStylePart);

      themeStyle.AppendLine();

      // Bins are joined with a comma at each line end; the last one ends with a plain line break.
      for (int i = 0; i < m_binList.Count; i++)
      {
        m_binList[i].generateMapbasic(themeStyle);
        if (i < m_binList.Count - 1)
        {
          themeStyle.AppendLine(",");
        }
        else
        {
          themeStyle.AppendLine();
        }
      }

      // The default clause appears only when all-others styles were read.
      if (m_otherStyleList.Count > 0)
      {
        themeStyle.Append("default ");
        foreach (MwsStyleReader styleReader in m_otherStyleList)
        {
          styleReader.generateMapbasic(themeStyle);
        }

        themeStyle.AppendLine();
      }

      return true;
    }
    
  };
}
