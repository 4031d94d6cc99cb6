/*
 * Reads one MapDefinition element and turns it into the MapBasic commands that open the map
 * window, set its view and build its layers, themes and legends. Parsing collects feature layers,
 * object theme layers and legends, and skips layer kinds and sections the output does not use.
 * generateMapbasic looks up data-source names through the parent workspace and merges object
 * themes into the feature layers that share their data source. It then numbers shades and layers
 * and writes each part into the command list in a fixed order. Themes must be merged before
 * numbering, and numbered before legends and layers are written.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace TeltaTro.MelsaNex.Mws
{
    internal class MwsMapReader
    {
        private MwsMapAttributeReader m_MapAttribute;
        /// <summary>
        /// Used for data-source name lookup and pixel-to-inch conversion. The one-argument
        /// constructor leaves it unset.
        /// </summary>
        private readonly MwsWorkSpaceReader m_parentWKS;
        private readonly List<MwsFeatureLayerReader> m_flList = new List<MwsFeatureLayerReader>();
        private readonly List<MwsMapLegendReader> m_legendsList = new List<MwsMapLegendReader>();
        private readonly List<MwsObjectThemeLayerReader> m_objectThemeList = new List<MwsObjectThemeLayerReader>();

        #region Properties

        internal string ID { get; private set; }
        internal string Name { get; private set; }
        internal string Alias { get; private set; }

        #endregion

        #region Construct + helper functions

        internal MwsMapReader(XmlReader xmlReader, MwsWorkSpaceReader parent)
        {
            readXml(xmlReader);
            m_parentWKS = parent;
        }

        internal MwsMapReader(XmlReader xmlReader)
        {
            readXml(xmlReader);
        }

        /// <summary>
        /// Expects the children in this order: an optional DisplayConditions, the required
        /// LayerList, then optional MapLegendSet, AdornmentList and MapPreferences.
        /// ReadStartElement throws if LayerList is missing.
        /// </summary>
        private void readXml(XmlReader xmlReader)
        {
            ID = xmlReader.GetAttribute("id");
            Name = xmlReader.GetAttribute("name");
            Alias = xmlReader.GetAttribute("alias");

            xmlReader.ReadStartElement("MapDefinition", MwsConstants.MapBasicWebNamespace);

            xmlReader.MoveToElement();
            if ("DisplayConditions".Equals(xmlReader.Name))
            {
                m_MapAttribute = new MwsMapAttributeReader(xmlReader);
            }

            // read layer list
            xmlReader.ReadStartElement("LayerList", MwsConstants.MapBasicWebNamespace);

            xmlReader.MoveToElement();
            while (xmlReader.IsStartElement()) // till reach the LayerGroup
            {
                if ("FeatureLayer".Equals(xmlReader.Name))
                {
                    m_flList.Add(new MwsFeatureLayerReader(xmlReader));
                }

                else if ("LabelLayer".Equals(xmlReader.Name))
                {
                    // skip since MapBasic can not add label
                    xmlReader.Skip();
                }

                else if ("LayerGroup".Equals(xmlReader.Name))
                {
                    // skip since MapBasic can not have group layer
                    xmlReader.Skip();
                }

                else if ("ObjectThemeLayer".Equals(xmlReader.Name))
                {
                    MwsObjectThemeLayerReader themeOLayer = new MwsObjectThemeLayerReader(xmlReader);

                    // Object themes flagged IsExpr are dropped after being read, so they never
                    // reach the legends or the output.
                    if (!themeOLayer.IsExpr)
                    {
                        m_objectThemeList.Add(themeOLayer);
                    }
                }

                else if ("GraticuleLayer".Equals(xmlReader.Name))
                {
                    xmlReader.Skip();
                }

                else
                {
                    xmlReader.Skip();
                }
            }
            xmlReader.ReadEndElement();
            if (xmlReader.IsStartElement() && "MapLegendSet".Equals(xmlReader.Name))
            {
                xmlReader.ReadStartElement("MapLegendSet", MwsConstants.MapBasicWebNamespace);
                while (xmlReader.IsStartElement())
                {
                    if ("MapLegend".Equals(xmlReader.Name))
                    {
                        // Pass the theme layers for the Layer_ID and the theme attribute.

                        List<MwsAbstractThemeLayerReader> tlayerList = new List<MwsAbstractThemeLayerReader>();
                        // Each MapLegend gets its own list of every theme read so far, with
                        // feature-layer themes first and object themes after them. LayerList has
                        // been read completely by this point, so the list is complete.
                        foreach (MwsFeatureLayerReader flayer in m_flList)
                        {
                            foreach (MwsAbstractThemeLayerReader themeLayer in flayer.m_featureThemeList)
                            {
                                tlayerList.Add(themeLayer);
                            }
                        }
                        foreach (MwsObjectThemeLayerReader otlayer in m_objectThemeList)
                        {
                            tlayerList.Add(otlayer);
                        }

                        m_legendsList.Add(new MwsMapLegendReader(xmlReader, tlayerList));

                    }
                    else
                    {
                        // skip for new missing element.
                        xmlReader.Skip();
                    }
                }
                xmlReader.ReadEndElement();
            }

            if (xmlReader.IsStartElement() && "AdornmentList".Equals(xmlReader.Name))
            {
                // skip for MapBasic can not add legend
                xmlReader.Skip();
            }

            if (xmlReader.IsStartElement() && "MapPreferences".Equals(xmlReader.Name))
            {
                // skip for MapBasic can not change the css.
                xmlReader.Skip();
            }

            xmlReader.ReadEndElement();
        }
        #endregion

        #region Generate MapBasic Script

        internal bool generateMapbasic(List<string> commands, StringBuilder sb)
        {
            //generate "Map From"
            sb.Append("Map From ");
            // Data-source names, looked up from each layer's DataSource id, are joined with commas
            // in m_flList order.
            bool bFirstLayer = true;
            foreach (MwsFeatureLayerReader layer in m_flList)
            {
                if (!bFirstLayer)
                {
                    sb.Append(",");
                }
                sb.Append(m_parentWKS.getDsNameById(layer.DataSource));

                bFirstLayer = false;
            }

            //Add physical size
            if (m_MapAttribute != null)
            {
                if (m_MapAttribute.Height > 0 && m_MapAttribute.Width > 0
                    && m_parentWKS != null
                    && m_parentWKS.MwsController != null)
                {
                    // Width and Height go in as X and Y, so pi.Y is the height in inches and pi.X
                    // is the width.
                    MwsPoint pi = m_parentWKS.MwsController.ConvertPixelsToInches(new MwsPoint(m_MapAttribute.Width, m_MapAttribute.Height));
                    sb.AppendFormat(" Height {0} Units \"in\" Width {1} Units \"in\" ",
                                    MapBasicFormatter.DoubleToMBString(pi.Y),
                                    MapBasicFormatter.DoubleToMBString(pi.X));
                }

                //Append Map + Attribute for Map + Board
                sb.AppendLine();
                // The Map From line is closed and stored as its own command, before the Set Map
                // command that carries the display attributes.
                commands.Add(sb.ToString());
                sb.Clear();

                sb.AppendLine("Set Map");
                m_MapAttribute.generateMapBasic(sb);
            }

            commands.Add(sb.ToString());
            sb.Clear();


            if (!string.IsNullOrEmpty(Name))
            {
                sb.AppendFormat("Set Window FrontWindow() Title \"{0}\"",
                                Name);
                sb.AppendLine();
                commands.Add(sb.ToString());
                sb.Clear();
            }

            // Merge the ObjectThemeLayers into the feature layers
            for (int i = m_objectThemeList.Count - 1; i >= 0; i--)
            {
                foreach (MwsFeatureLayerReader flayer in m_flList)
                    // look for the feature layer refer by the feature layer
                {
                    if (flayer.DataSource.Equals(m_objectThemeList[i].DataSource))
                    {
                        if (!flayer.m_featureThemeList.Contains(m_objectThemeList[i]))
                            flayer.m_featureThemeList.Insert(0, m_objectThemeList[i]);
                        break;
                    }
                }
            }

            // Assign Shade ID
            assignShadeId();

            // Generate Shade which include FeatureThemeLayer
            for (int i = m_flList.Count - 1; i >= 0; i--)
            {
                // Shades are written from the last feature layer to the first and, within each
                // layer, from the last theme to the first, after the ShadeIds have been set.
                for (int j = m_flList[i].m_featureThemeList.Count - 1; j >= 0; j--)
                {
                    m_flList[i].m_featureThemeList[j].generateMapbasic(sb);
                }
            }

            // assign Layer ID
            assignLayerId();

            // Call legend after theme (layer id is available now);
            foreach (MwsMapLegendReader reader in m_legendsList)
            {
                reader.generateMapbasic(sb);
            }

            // Generate Feature Layers
            sb.AppendLine(" ");
            sb.AppendLine("Set Map");

            foreach (MwsFeatureLayerReader layer in m_flList)
            {
                layer.generateMapbasic(sb);
            }

            commands.Add(sb.ToString());
            sb.Clear();

            return true;
        }
        #endregion

        /// <summary>
        /// Sets each theme's ShadeId from its layer index and its distance from the end of the
        /// theme list. Each feature layer's LayerId is set to leave room for all themes counted so
        /// far. With two layers holding two themes and one theme: layer 0's themes at index 0 and 1
        /// get ShadeIds 2 and 1, and the layer gets LayerId 3. Layer 1's theme gets ShadeId 2, and
        /// the layer gets LayerId 5.
        /// </summary>
        private void assignShadeId()
        {
            int lIndex = 0;
            for (int i = 0; i < m_flList.Count; i++)
            {
                for (int j = m_flList[i].m_featureThemeList.Count - 1; j >= 0; j--)
                {
                    m_flList[i].m_featureThemeList[j].ShadeId = i + (m_flList[i].m_featureThemeList.Count - j);
                }
                lIndex = lIndex + m_flList[i].m_featureThemeList.Count;
                m_flList[i].LayerId = i + 1 + lIndex;
            }
        }

        /// <summary>
        /// Numbers each layer's themes downward from that feature layer's LayerId, so they take the
        /// IDs just below it. In the example above, layer 0's themes become 1 and 2 below its 3,
        /// and layer 1's theme becomes 4 below its 5.
        /// </summary>
        private void assignLayerId()
        {
            foreach (MwsFeatureLayerReader flayer in m_flList)
            {
                int id = flayer.LayerId;
                for (int j = flayer.m_featureThemeList.Count - 1; j >= 0; j--)
                {
                    id--;
                    flayer.m_featureThemeList[j].LayerId = id;
                }
            }
        }
    }
}
