/*
 * Turns one MWS style element into MapBasic style text. The MwsStyleReader constructor reads id
 * and name from the current element, then picks a style class by element name and hands it the
 * reader, which consumes that element. generateMapbasic writes each stored style's output,
 * followed by a space, into a shared StringBuilder. MwsAbstractStyle is the base of those classes
 * and packs rgb(...) colour strings into one number.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace TeltaTro.MelsaNex.Mws
{
    internal class MwsStyleReader
    {
        #region Properties

        private string m_id;
        private string m_name;
        /// <summary>
        /// Each constructor call adds at most one style, and the list stays empty when the element
        /// name matches none of the known kinds.
        /// </summary>
        internal List<MwsAbstractStyle> m_sList = new List<MwsAbstractStyle>();

        internal string ID
        {
            get { return m_id;  }
            set { this.m_id = value; }
        }

        internal string Name
        {
            get { return m_name; }
            set { this.m_name = value; }
        }

        #endregion

        #region Construct + helper function

        internal MwsStyleReader(XmlReader xmlReader)
        {
            readXml(xmlReader);
        }

        private void readXml(XmlReader xmlReader)
        {
            // These attributes must be read before a style constructor consumes the element.
            m_id = xmlReader.GetAttribute("id");
            m_name = xmlReader.GetAttribute("name");

            // Only this first test calls IsStartElement, which also moves to content. Later names
            // are compared wherever the reader then sits, and an unknown name adds nothing.
            if (xmlReader.IsStartElement() && "CompositeStyle".Equals(xmlReader.Name))
            {
                m_sList.Add(new MwsCompositeStyle(xmlReader));
            }
            else if ("PointStyle".Equals(xmlReader.Name))
            {
                m_sList.Add(new MwsPointStyle(xmlReader));
            }
            else if ("LineStyle".Equals(xmlReader.Name))
            {
                m_sList.Add(new MwsLineStyle(xmlReader, false));
            }
            else if ("AreaStyle".Equals(xmlReader.Name))
            {
                m_sList.Add(new MwsAreaStyle(xmlReader));
            }
            else if ("FontStyle".Equals(xmlReader.Name))
            {
                m_sList.Add(new MwsFontStyle(xmlReader));
            }
            else if ("TeltatroTextObjectStyle".Equals(xmlReader.Name))
            {
                m_sList.Add(new MwsTextObjectStyle(xmlReader));
            }

            else if ("RasterStyle".Equals(xmlReader.Name))
            {
                m_sList.Add(new MwsRasterStyle(xmlReader));
            }

            else if ("GridStyle".Equals(xmlReader.Name))
            {
                m_sList.Add(new MwsGridStyle(xmlReader));
            }
        }
        #endregion

        /// <summary>
        /// Always returns true, and an empty list writes nothing.
        /// </summary>
        internal bool generateMapbasic(StringBuilder sb)
        {
            foreach (MwsAbstractStyle s in m_sList)
            {
                s.generateMapbasic(sb);
                sb.Append(" ");
            }
            return true;
        }
    }

    internal abstract class MwsAbstractStyle
  {
        // Constant Strings
        internal const String RgbStr = "rgb";

        internal abstract bool generateMapbasic(StringBuilder sb);
     /// <summary>
     /// Packs the first three numbers between the first '(' and ')' into red * 65536 + green * 256
     /// + blue, each clamped to 0..255. For example, rgb(0, 0, 255) gives 255 and rgb(300,-5,1)
     /// gives 16711681. Fewer than three numbers makes the indexing throw.
     /// </summary>
     internal uint ConvertRGBToNumber(string rgbStr)
    {
      int begin = rgbStr.IndexOf('(') + 1;
      int stop = rgbStr.IndexOf(')') - 1;

      string tmp = rgbStr.Substring(begin, stop - begin + 1);

      // need split for 3 part. 

      string[] rgb;
      rgb = tmp.Split(new Char[] {','});

      int red, green, blue;
      red = Math.Max(Math.Min(Convert.ToInt32(rgb[0]), 255), 0);
      green = Math.Max(Math.Min(Convert.ToInt32(rgb[1]), 255), 0);
      blue = Math.Max(Math.Min(Convert.ToInt32(rgb[2]), 255), 0);

      return (uint)(red * 65536 + green * 256 + blue);
    }
  }
}
