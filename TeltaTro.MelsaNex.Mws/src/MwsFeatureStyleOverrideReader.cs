/*
 * Reads a FeatureStyleOverrideTheme element into an optional visibility setting and a list of
 * styles, and writes them as either a zoom-ranged Override Add clause or a Global clause.
 */
namespace TeltaTro.MelsaNex.Mws
{
  using System.Collections.Generic;
  using System.Text;
  using System.Xml;

  internal class MwsFeatureStyleOverrideReader : MwsAbstractLayerReader
  {
    private readonly List<MwsStyleReader> m_sList = new List<MwsStyleReader>();

    internal MwsFeatureStyleOverrideReader(XmlReader xmlReader)
    {
      readXml(xmlReader);
    }

    private void readXml(XmlReader xmlReader)
    {
      readAttributes(xmlReader);
      xmlReader.ReadStartElement("FeatureStyleOverrideTheme", MwsConstants.MWSSCHEMA);
      if (xmlReader.IsStartElement() && "Visibility".Equals(xmlReader.Name))
      {
        Visibility = new MwsVisibilityReader(xmlReader);
      }

      readStyles(m_sList, xmlReader);
      xmlReader.ReadEndElement();
    }

    internal override bool generateMapbasic(StringBuilder mapStyle)
    {
      // Only a visibility with a zoom range set produces a named override; IsZoomOverride tests
      // the same condition.
      if (Visibility != null && Visibility.IsSetRange)
      {
        // Name is placed inside double quotes as read from the name attribute, with null giving
        // empty quotes.
        mapStyle.Append("Override Add \"" + Name + "\" ");
        Visibility.generateZoomCommand(mapStyle);
        mapStyle.Append(" ");
        mapStyle.Append(Visibility.IsEnabled ? "Enable On " : "Enable Off ");
      }
      else
      {
        mapStyle.Append("Global ");
      }

      if (m_sList.Count > 0)
      {
        // Each style is followed by a space.
        foreach (MwsStyleReader sItem in m_sList)
        {
          sItem.generateMapbasic(mapStyle);
          mapStyle.Append(" ");
        }
      }
      
      return true;
    }

    internal bool IsZoomOverride
    {
      get { return (null != Visibility) && Visibility.IsSetRange; }
    }
  };
}
