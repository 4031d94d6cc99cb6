/*
 * Parses a Visibility element into a visible flag and an optional zoom range, and renders that
 * range as a MapBasic Zoom clause. Layer readers check IsVisible, IsSetRange and IsEnabled to
 * decide whether to write Display Off or to call generateZoomCommand.
 */
using System;
using System.Text;
using System.Xml;

namespace TeltaTro.MelsaNex.Mws
{
    // <Visibility>
    // <VisibleRange enabled="true"> 
    // <ZoomRange uom="teltatro:length mile">1800 500000</ZoomRange></VisibleRange></Visibility>

    internal class MwsVisibilityReader   // class MwsVisibility
    {
        #region internal properties

        internal bool IsVisible { get; private set; }
        internal bool IsEnabled { get; private set; }
        internal bool IsSetRange { get; private set; }
        internal string Uom { get; private set; }
        internal double MinRange { get; private set; }
        internal double MaxRange { get; private set; }

        #endregion

        #region Construct & helper functions

        internal MwsVisibilityReader(XmlReader xmlReader)
        {
            // The layer counts as visible when the visible attribute is absent.
            IsVisible = true;
            readXml(xmlReader);
        }

        private void readXml(XmlReader xmlReader)
        {
            // read attribute visible
            string strOut = xmlReader.GetAttribute("visible");
            if (strOut != null)
            {
                // Boolean.Parse accepts true or false in any letter case and throws on any other
                // text.
                IsVisible = Boolean.Parse(strOut);
            }

            xmlReader.ReadStartElement("Visibility", MwsConstants.MapBasicWebNamespace);
            if (xmlReader.IsStartElement() && "VisibleRange".Equals(xmlReader.Name))
            {
                // read attribute enabled.
                strOut = xmlReader.GetAttribute("enabled");
                if (strOut != null)
                {
                    IsEnabled = Boolean.Parse(strOut);
                }

                // A self-closing VisibleRange is consumed whole by ReadStartElement and has no end tag.
                bool isEmpty = xmlReader.IsEmptyElement;
                xmlReader.ReadStartElement("VisibleRange", MwsConstants.MapBasicWebNamespace);
                if ("ZoomRange".Equals(xmlReader.Name))
                {
                    Uom = xmlReader.GetAttribute("uom");

                    if (Uom != null && Uom.StartsWith("teltatro:length", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // The prefix check ignores case, so teltatro:length mile becomes mile.
                        Uom = Uom.Substring("teltatro:length".Length).Trim();
                    }

                    string zoomStr = xmlReader.ReadElementString("ZoomRange", MwsConstants.MapBasicWebNamespace);
                    // The text is split on single spaces into a minimum and then a maximum: 1800
                    // 500000 gives MinRange 1800 and MaxRange 500000. Fewer than two values throws
                    // IndexOutOfRangeException.
                    string[] zoomRange = zoomStr.Trim().Split(' ');

                    MinRange = XmlFormatter.XmlStringToDouble(zoomRange[0]);
                    MaxRange = XmlFormatter.XmlStringToDouble(zoomRange[1]);

                    IsSetRange = true;
                }
                else if (!isEmpty)
                {
                    xmlReader.Skip();
                }
                if (!isEmpty)
                {
                    xmlReader.ReadEndElement();
                }
            }

            // A self-closing Visibility has no end tag, and ReadStartElement has already moved
            // past it. So the end tag is read only when the reader is still on Visibility.
            if ("Visibility".Equals(xmlReader.Name))
            {
                xmlReader.ReadEndElement();
            }
        }

        #endregion

        #region internal functions - generate mapbasic script

        internal bool generateZoomCommand(StringBuilder zoomStr)
        {
            // With the example range and unit this writes Zoom (1800, 500000) Units "mile", with
            // the numbers formatted by MapBasicFormatter.
            zoomStr.AppendFormat("Zoom ({0}, {1}) Units \"{2}\"",
                                 MapBasicFormatter.DoubleToMBString(MinRange),
                                 MapBasicFormatter.DoubleToMBString(MaxRange),
                                 Uom);
            return true;
        }

        #endregion
    }
}
