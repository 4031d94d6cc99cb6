/*
 * Parses one FeatureLayer element into a layer reader and renders its MapBasic Layer commands. The
 * constructor reads the children in a fixed order: visibility, then the data-source reference,
 * then a list of style overrides and themes, skipping any children it does not handle. The parent
 * map later sets LayerId on this reader and on its theme readers and may put object themes at the
 * front of m_featureThemeList. Only after that does it call generateMapbasic, which depends on
 * those IDs.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace TeltaTro.MelsaNex.Mws
{
    internal class MwsFeatureLayerReader : MwsAbstractLayerReader
    {
        /// <summary>
        /// Set when any override applies without a zoom condition, and chooses Display Global
        /// instead of Display Graphic.
        /// </summary>
        private bool m_GlobalStyleDefined;
        private readonly List<MwsFeatureStyleOverrideReader> m_svList = new List<MwsFeatureStyleOverrideReader>();
        /// <summary>
        /// Internal and mutable because the map reader inserts object themes at the front of this
        /// list and assigns IDs through it.
        /// </summary>
        internal List<MwsAbstractThemeLayerReader> m_featureThemeList = new List<MwsAbstractThemeLayerReader>();

        internal string DataSource { get; private set; }

        internal MwsFeatureLayerReader(XmlReader xmlReader)
        {
            readXml(xmlReader);
        }

        /// <summary>
        /// Each optional child is tested only once and in this order. A child that appears out of
        /// order is not consumed, and the final ReadEndElement then throws because the reader is
        /// not on the end tag.
        /// </summary>
        private void readXml(XmlReader xmlReader)
        {
            readAttributes(xmlReader);

            xmlReader.ReadStartElement("FeatureLayer", MwsConstants.MapBasicWebNamespace);

            xmlReader.MoveToElement();

            // visibility
            if (xmlReader.IsStartElement() && "Visibility".Equals(xmlReader.Name))
            {
                Visibility = new MwsVisibilityReader(xmlReader);
            }

            if (xmlReader.IsStartElement() && "LayerDisplayConditionsSet".Equals(xmlReader.Name))
            {
                // skip because we do not know.
                xmlReader.Skip();
            }

            // Overwrite the datasource reference
            if ("DataSourceRef".Equals(xmlReader.Name))
            {
                // read the layer reference to datasource
                DataSource = xmlReader.GetAttribute("ref");
                // The ref attribute has to be read before Skip, which moves the reader past the
                // element.
                xmlReader.Skip();
            }

            if (xmlReader.IsStartElement() && "BaseFeatureStyle".Equals(xmlReader.Name))
            {
                xmlReader.Skip();
            }

            if (xmlReader.IsStartElement() && "FeatureStyleModifierThemeList".Equals(xmlReader.Name))
            {
                xmlReader.ReadStartElement("FeatureStyleModifierThemeList", MwsConstants.MapBasicWebNamespace);

                xmlReader.MoveToElement();

                // inside element. all elements are optional.
                while (xmlReader.IsStartElement())
                {
                    // to omit unsupported expressions, readers have attribute IsExpr
                    // and the theme won't be added to list if this field is true.

                    if ("FeatureStyleOverrideTheme".Equals(xmlReader.Name))
                    {
                        MwsFeatureStyleOverrideReader sov = new MwsFeatureStyleOverrideReader(xmlReader);
                
                        m_svList.Add(sov);

                        // Zoom-only overrides are still kept for output, but they do not switch
                        // the layer to global display.
                        if (!sov.IsZoomOverride)
                        {
                            m_GlobalStyleDefined = true;
                        }
                    }
                        
                    else if ("FeatureStyleRangeTheme".Equals(xmlReader.Name))
                    {
                        MwsFeatureRangeThemeReader themeR = new MwsFeatureRangeThemeReader(xmlReader);

                        // A theme flagged IsExpr is still read in full, so the reader advances,
                        // but it is left out of the list.
                        if (!themeR.IsExpr)
                        {
                            m_featureThemeList.Add(themeR);
                        }
                    }
 
                    else if ("FeatureStyleDensityTheme".Equals(xmlReader.Name))
                    {
                        MwsFeatureDensityThemeReader themeD = new MwsFeatureDensityThemeReader(xmlReader);

                        if (!themeD.IsExpr)
                        {
                            m_featureThemeList.Add(themeD);
                        }
                    }
                
                    else if ("FeatureStyleIndividualValueTheme".Equals(xmlReader.Name))
                    {
                        MwsFeatureIndividualThemeReader themeI = new MwsFeatureIndividualThemeReader(xmlReader);

                        if (!themeI.IsExpr)
                        {
                            m_featureThemeList.Add(themeI);
                        }
                    }
                    else
                    {
                        // Unknown theme types are skipped so that the loop moves on to the next
                        // sibling.
                        xmlReader.Skip();
                    }
                }
                xmlReader.ReadEndElement();
            }
            xmlReader.ReadEndElement();
        }

        /// <summary>
        /// generate Mapbasic from xml
        /// </summary>
        /// <param name="addLayer"></param>
        /// <returns></returns>
        internal override bool generateMapbasic(StringBuilder addLayer)
        {
            // First writes one line for each theme that has its own visibility. A hidden theme
            // gets Display Off, and a theme with a set and enabled range gets a zoom range. Themes
            // without a Visibility element write nothing here.
            foreach (MwsAbstractThemeLayerReader reader in m_featureThemeList)
            {
                if (reader.Visibility != null)
                {
                    if (!reader.Visibility.IsVisible)
                    {
                        addLayer.AppendFormat("Layer {0}  Display Off", reader.LayerId);
                        addLayer.AppendLine();
                    }

                    else if (reader.Visibility.IsSetRange && reader.Visibility.IsEnabled)
                    {
                        addLayer.AppendFormat("Layer {0} ", reader.LayerId);
                        reader.Visibility.generateZoomCommand(addLayer);
                        addLayer.AppendLine();
                    }
                }
            }

            // For LayerId 3, visible, with one global override, the line starts Layer 3 Display
            // Global. Each override reader then appends its clause to the same line before the
            // line break.
            addLayer.AppendFormat("Layer {0} ", LayerId);

            if (Visibility == null || Visibility.IsVisible)
            {
                addLayer.Append(m_GlobalStyleDefined ? "Display Global " : "Display Graphic ");
            }
            else
            {
                addLayer.Append("Display Off ");
            }

            foreach (MwsFeatureStyleOverrideReader reader in m_svList)
            {
                reader.generateMapbasic(addLayer);
            }

            addLayer.AppendLine();

            // The layer's own zoom range is written after that line break and is followed by a
            // space rather than a new line.
            if (Visibility != null && Visibility.IsSetRange && Visibility.IsEnabled)
            {
                Visibility.generateZoomCommand(addLayer);
                addLayer.Append(" ");
            }

            return true;
        }

    }
}
