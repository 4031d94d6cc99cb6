/*
 * Base classes shared by the layer and theme readers: attribute reading, style-list reading and,
 * for themes, a list of legend-row flags turned into legend display text.
 */
namespace TeltaTro.MelsaNex.Mws
{
  using System.Collections.Generic;
  using System.Text;
  using System.Xml;

  internal abstract class MwsAbstractLayerReader
  {
    /// <summary>
    /// Must run while the reader is on the element's start tag; missing attributes become null.
    /// </summary>
    protected virtual void readAttributes(XmlReader xmlReader)
    {
      ID = xmlReader.GetAttribute("id");
      Name = xmlReader.GetAttribute("name");
      Alias = xmlReader.GetAttribute("alias");
    }

    protected internal static void readStyles(List<MwsStyleReader> sList, XmlReader xmlReader)
    {
      // IsStartElement first skips whitespace; matching uses the qualified Name without checking
      // the namespace.
      while (xmlReader.IsStartElement() &&
             ("PointStyle".Equals(xmlReader.Name) || "LineStyle".Equals(xmlReader.Name) ||
              "AreaStyle".Equals(xmlReader.Name) || "FontStyle".Equals(xmlReader.Name) ||
              "CompositeStyle".Equals(xmlReader.Name) || "RasterStyle".Equals(xmlReader.Name) ||
              "GridStyle".Equals(xmlReader.Name) || "TeltatroTextObjectStyle".Equals(xmlReader.Name)))
      {
        // The loop advances only through the MwsStyleReader constructor, which must consume its
        // element.
        sList.Add(new MwsStyleReader(xmlReader));
      }
    }

    protected internal string ID { get; protected set; }

    internal string Name { get; private set; }

    internal string Alias { get; private set; }

    internal int LayerId { get; set; }

    protected internal MwsVisibilityReader Visibility { get; protected set; }

    internal abstract bool generateMapbasic(StringBuilder style);
}

  internal abstract class MwsAbstractThemeLayerReader : MwsAbstractLayerReader
  {
    /// <summary>
    /// Filled by subclasses in legend order; theme readers insert the all-others flag at the front.
    /// </summary>
    protected List<bool> m_LegendRowOverrideList = new List<bool>();

    public void AddLegendRowOverrideInfo(bool visible)
    {
      m_LegendRowOverrideList.Add(visible);
    }

    internal bool generateMapbasicForLegendRowInfo(StringBuilder command)
    {
      // An empty list yields " auto "; otherwise flags [false, true] yield " auto display off,
      // auto display on".
      if (m_LegendRowOverrideList.Count < 1)
      {
        command.Append(" auto ");
      }

      for (int i = 0; i < m_LegendRowOverrideList.Count; i++)
      {
        command.Append(" auto display ");
        command.Append(m_LegendRowOverrideList[i] ? "on" : "off");

        if (i < m_LegendRowOverrideList.Count - 1)
        {
          command.Append(", ");
        }
      }

      return true;
    }

    internal int ShadeId { get; set; }
  }
}
