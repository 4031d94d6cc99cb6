/*
 * Stores the raster display attributes of a RasterConditions element and renders the image
 * reprojection part of the map's Set Map command.
 */
using System.Text;
using System.Xml;

namespace TeltaTro.MelsaNex.Mws
{
    // class MwsRasterAttributes
    internal class MwsRasterAttributesReader
    {

        internal string ImageReprojection
        {
            get { return m_RasterReprojection; }
            set { this.m_RasterReprojection = value; }
        }

        internal string ImageResampling
        {
            get { return m_RasterReprojectionResampling; }
            set { this.m_RasterReprojectionResampling = value; }
        }

        #region Local Member
        private string m_Dither;
        private string m_TrueColor;
        private string m_OptimizeRasterLayers;
        private string m_OptimizeVectorLayers;
        private string m_RasterReprojectionResampling;
        private string m_RasterReprojection;
        #endregion

        #region Construct & Helper Functions

        internal MwsRasterAttributesReader(XmlReader xmlReader)
        {
            readXml(xmlReader);
        }

        /// <summary>
        /// Reads only the current element's attributes and does not move the reader, so the caller
        /// has to consume the element. Missing attributes stay null.
        /// </summary>
        internal bool readXml(XmlReader xmlReader)
        {
            xmlReader.MoveToElement();
            m_Dither = xmlReader.GetAttribute("dither");
            m_TrueColor = xmlReader.GetAttribute("trueColor");
            m_OptimizeRasterLayers = xmlReader.GetAttribute("optimizeRasterLayers");
            m_OptimizeVectorLayers = xmlReader.GetAttribute("optimizeVectorLayers");
            m_RasterReprojectionResampling = xmlReader.GetAttribute("rasterReprojectionResampling");
            m_RasterReprojection = xmlReader.GetAttribute("rasterReprojection");

            return true;
        }
        #endregion
        #region generate MapBasic 

        internal void generateMapBasic(StringBuilder cmd)
        {
          // The clause is written only when a reprojection is set. The resampling value is written
          // next to it even if it was never given, in which case String.Format leaves that slot
          // empty.
          if (!string.IsNullOrEmpty(m_RasterReprojection))
          {
            cmd.AppendFormat(" Image Reprojection {0} Image Resampling {1}",
                           m_RasterReprojection,
                           m_RasterReprojectionResampling);
          }

        }

        #endregion
    }
}
