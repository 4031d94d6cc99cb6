/*
 * Reads the DisplayConditions block of a map definition and renders it as the rest of a Set Map
 * command. Parsing picks out the image size, zoom and centre, display coordinate system, resize
 * method and raster options, and removes the unit and projection prefixes as it goes. Generation
 * writes only the clauses whose values were found, always includes a Preserve clause, and hands
 * the raster part to the raster attribute reader. The map reader uses Width and Height separately
 * to size the Map From window.
 */
using System;
using System.Text;
using System.Xml;

namespace TeltaTro.MelsaNex.Mws
{
    // class MwsMapAttribute
    internal class MwsMapAttributeReader
    {
        #region internal properties

        internal double Zoom
        {
            get { return m_zoom; }
            set { this.m_zoom = value; }
        }

        internal string ZoomUnit
        {
            get { return m_zoomUnit; }
            set { this.m_zoomUnit = value; }
        }

        internal string Center
        {
            get { return m_centre; }
            set { this.m_centre = value; }
        }

        internal string ResizeMethod
        {
            get
            {
                // Any stored value other than preserveScale reports Preserve Zoom, including null
                // when no ResizeMethod element was read. The setter maps the display text back to
                // the XML token.
                return !"preserveScale".Equals(m_resizeMethod)
                    ? "Preserve Zoom" : "Preserve Scale";
            }
            set { this.m_resizeMethod = value.Equals("Preserve Scale") ? "preserveScale" : "preserveZoom"; }
        }

        internal string CoordSys
        {
            get { return m_coordinateSystem; }
            set { this.m_coordinateSystem = value; }
        }

        internal string ImageReprojection
        {
            // Returns null when no RasterConditions element was read.
            get { return m_rasterAttribute != null ? m_rasterAttribute.ImageReprojection : null; }
            set { this.m_rasterAttribute.ImageReprojection = value; }
        }

        internal string ImageResampling
        {
            get { return m_rasterAttribute != null ? m_rasterAttribute.ImageResampling : null; }
            set { this.m_rasterAttribute.ImageResampling = value; }
        }

        internal Int32 Height { get; private set; }
        internal string Unit { get; private set; }
        internal Int32 Width { get; private set; }

        #endregion

        #region local memeber

        private string m_zoomUnit;
        private double m_zoom;
        private string m_centre;
        private string m_resizeMethod;
        private string m_coordinateSystem;
        private MwsRasterAttributesReader m_rasterAttribute;

        #endregion

        #region construct + helper functions

        internal MwsMapAttributeReader(XmlReader xmlReader)
        {
            readXml(xmlReader);
        }

        /// <summary>
        /// Does nothing unless the reader is on DisplayConditions. Otherwise it loops over the
        /// children in any order, handles the known ones, skips the rest, and leaves the reader
        /// after the closing tag.
        /// </summary>
        internal bool readXml(XmlReader xmlReader)
        {
            if (xmlReader.IsStartElement("DisplayConditions", MwsConstants.MapBasicWebNamespace))
            {
                xmlReader.ReadStartElement();

                while (xmlReader.IsStartElement())
                {
                    if (xmlReader.IsStartElement("MapSize", MwsConstants.MapBasicWebNamespace))
                    {
                        // uom must be read before ReadStartElement moves the reader off MapSize
                        // and onto its children. ImageWidth must come before ImageHeight, and
                        // Convert.ToInt32 throws on text that is not an integer.
                        Unit = xmlReader.GetAttribute("uom");
                        xmlReader.ReadStartElement();
                        if ("ImageWidth".Equals(xmlReader.Name))
                        {
                            Width = Convert.ToInt32(xmlReader.ReadElementContentAsString("ImageWidth",
                                                                                          MwsConstants.MapBasicWebNamespace));
                        }

                        if ("ImageHeight".Equals(xmlReader.Name))
                        {
                            Height = Convert.ToInt32(xmlReader.ReadElementContentAsString("ImageHeight",
                                                                                           MwsConstants.MapBasicWebNamespace));
                        }

                        xmlReader.ReadEndElement();
                    }
                    else if (xmlReader.IsStartElement("ZoomAndCenter", MwsConstants.MapBasicWebNamespace))
                    {
                        xmlReader.ReadStartElement();
                        // trim teltatro:length
                        m_zoomUnit = xmlReader.GetAttribute("uom");
                        if (m_zoomUnit != null)
                        {
                            m_zoomUnit = m_zoomUnit.Replace("teltatro:length", "");
                            m_zoomUnit = m_zoomUnit.Trim();
                        }

                        if (xmlReader.IsStartElement("MapZoom", MwsConstants.MapBasicWebNamespace))
                        {
                            // Must NOT move the reader unless the element is present.
                            xmlReader.ReadStartElement("MapZoom", MwsConstants.MapBasicWebNamespace);

                            xmlReader.MoveToElement();
                            // ReadContentAsDouble parses the MapZoom text by XML number rules and
                            // stops at the end tag, which the next line consumes.
                            m_zoom = xmlReader.ReadContentAsDouble();

                            xmlReader.ReadEndElement();
                            
                            // The centre point is looked for only right after MapZoom. Its gml
                            // coordinates text is stored as it is and later placed inside Center (
                            // ).
                            if (xmlReader.IsStartElement("Point", MwsConstants.GmlNamespace))
                            {
                                xmlReader.ReadStartElement("Point", MwsConstants.GmlNamespace);

                                if (xmlReader.IsStartElement("coordinates", MwsConstants.GmlNamespace))
                                {
                                    m_centre =
                                        xmlReader.ReadElementString("coordinates", MwsConstants.GmlNamespace);
                                }
                                xmlReader.ReadEndElement();
                            }
                        }
                        xmlReader.ReadEndElement();
                    }
                    else if (xmlReader.IsStartElement("DisplayCoordSys", MwsConstants.MapBasicWebNamespace))
                    {
                        xmlReader.ReadStartElement();
                        if ("SRSName".Equals(xmlReader.Name))
                        {
                            m_coordinateSystem = xmlReader.ReadElementString("SRSName", MwsConstants.MapBasicWebNamespace);

                            // An empty SRSName stays empty, so no CoordSys clause is generated.
                            // Otherwise the prefix is removed and Earth Projection is put in front
                            // of the remaining parameters.
                            if (m_coordinateSystem.Length > 0)
                            {
                                m_coordinateSystem = m_coordinateSystem.Replace("teltatro:coordsys", "");

                                m_coordinateSystem = "Earth Projection " + m_coordinateSystem;
                            }
                        }
                        xmlReader.ReadEndElement();
                    }
                    else if (xmlReader.IsStartElement("ResizeMethod", MwsConstants.MapBasicWebNamespace))
                    {
                        m_resizeMethod = xmlReader.ReadElementString("ResizeMethod", MwsConstants.MapBasicWebNamespace);
                    }

                    else if (xmlReader.IsStartElement("RasterConditions", MwsConstants.MapBasicWebNamespace))
                    {
                        // The raster reader reads only attributes and does not move the reader, so
                        // this ReadElementString is what consumes the RasterConditions element.
                        m_rasterAttribute = new MwsRasterAttributesReader(xmlReader);
                        xmlReader.ReadElementString();
                    }
                    else
                    {
                        // just skip over missing element
                        xmlReader.Skip();
                    }
                }
                xmlReader.ReadEndElement();
            }

            return true;
        }
        #endregion

        #region generate MapBasic 

        internal void generateMapBasic(StringBuilder cmd)
        {
            // Zoom and centre are written together or not at all: a zero zoom, a missing unit or a
            // missing centre drops the whole clause. With zoom 500, unit mi and centre -100,40,
            // the clause ends with Units "mi" Center (-100,40).
            if (m_zoom > 0.0
                && ! string.IsNullOrEmpty(m_zoomUnit)
                && ! string.IsNullOrEmpty(m_centre))
            {
                cmd.AppendFormat(" Zoom {0} Units \"{1}\" Center ({2})",
                                 MapBasicFormatter.DoubleToMBString(m_zoom),
                                 m_zoomUnit,
                                 m_centre);
            }

            // Exactly one Preserve clause is always written, and it defaults to Preserve Zoom.
            if (m_resizeMethod != null && m_resizeMethod.Equals("preserveScale"))
            {
                cmd.Append(" Preserve Scale");
            }
            else
            {
                cmd.Append(" Preserve Zoom");
            }

            if (!string.IsNullOrEmpty(m_coordinateSystem))
            {
                cmd.AppendFormat(" CoordSys {0}", m_coordinateSystem);
            }

            if (m_rasterAttribute != null)
            {
                m_rasterAttribute.generateMapBasic(cmd);
            }

            // Ends the line so that the caller's Set Map command is complete.
            cmd.AppendLine();
        }

        #endregion
    }
}
