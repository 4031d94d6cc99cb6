/*
 * Reads an object theme layer from XML with a forward-only XmlReader and turns it into a MapBasic
 * Shade clause. Parsing happens in the constructors. The outer reader records the visibility, the
 * data source reference and one bar, pie or graduated symbol theme. Each theme then parses its own
 * alignment, sizing, layout and definitions through nested classes. Each nested reader shown here
 * opens the element the reader is on, reads or skips its children, and stops just past its end
 * tag, so callers must position the reader on that start tag. Themes keep the outer reader so they
 * can push legend row visibility flags while parsing and fetch ShadeId when generateMapbasic later
 * writes the clause into a shared StringBuilder.
 */
using System.Xml;
using System.Text;
using System;
using System.Collections.Generic;

namespace TeltaTro.MelsaNex.Mws
{
    #region class MwsObjectThemeLayerReader
    /// <summary>
    /// Outer reader for one object theme layer element; it keeps the parsed theme in ObjectTheme
    /// and passes itself to that theme as m_TopThemeReader.
    /// </summary>
    internal class MwsObjectThemeLayerReader : MwsAbstractThemeLayerReader
    {
        /// <summary>
        /// Parses at once, so the reader must be on this layer's start tag, and it is left just
        /// past the matching end tag when the constructor returns.
        /// </summary>
        internal MwsObjectThemeLayerReader(XmlReader xmlReader)
        {
            readXml(xmlReader); 
        }

        #region Reader Methods

        private void readXml(XmlReader xmlReader)
        {
            // Attributes are read before ReadStartElement while the reader is still on the start
            // tag; once it moves into the content they can no longer be reached.
            readAttributes(xmlReader);
            xmlReader.ReadStartElement();
            // Visibility and DataSourceRef are matched by qualified Name, so a prefixed form falls
            // through to Skip. The three theme elements are matched by local name plus the mxp
            // namespace, whatever their prefix.
            while (xmlReader.IsStartElement())
            {
                if ("Visibility".Equals(xmlReader.Name))
                {
                    Visibility = new MwsVisibilityReader(xmlReader);
                }
                else if ("DataSourceRef".Equals(xmlReader.Name))
                {
                    // GetAttribute returns null when ref is absent, which leaves DataSource null;
                    // Skip then consumes the whole DataSourceRef element, children included.
                    DataSource = xmlReader.GetAttribute("ref");
                    xmlReader.Skip();
                }
                else if (xmlReader.IsStartElement("FeatureBarTheme", "http://www.teltatro.com/mxp"))
                {
                    // Only one theme is kept: each theme element replaces ObjectTheme, so the last
                    // one wins. The theme receives this reader so it can record legend row flags
                    // now and read ShadeId later.
                    ObjectTheme = new MwsBarTheme(xmlReader, this);
                }
                else if (xmlReader.IsStartElement("FeaturePieTheme", "http://www.teltatro.com/mxp"))
                {
                    ObjectTheme = new MwsPieTheme(xmlReader, this);
                }
                else if (xmlReader.IsStartElement("FeatureGraduatedSymbolTheme", "http://www.teltatro.com/mxp"))
                {
                    ObjectTheme = new MwsGradSymbolTheme(xmlReader, this);
                }
                else
                {
                    xmlReader.Skip();
                }
            }
            xmlReader.ReadEndElement();
        }
        #endregion

        #region MapbasicGenerator
        /// <summary>
        /// Delegates the Shade clause to the parsed theme and ends the line, always returning true.
        /// ObjectTheme stays null unless one of the three theme elements was read, and in that case
        /// this call throws NullReferenceException.
        /// </summary>
        internal override bool generateMapbasic(StringBuilder sb)
        {
            ObjectTheme.generateMapbasic(sb);
            sb.AppendLine();
            return true;
        }
        #endregion
        #region properties
        /// <summary>
        /// Text of the ref attribute of the last DataSourceRef child, or null.
        /// </summary>
        internal string DataSource { get; private set; }
        /// <summary>
        /// Forwards the theme's flag; like generateMapbasic, it needs ObjectTheme to be set.
        /// </summary>
        internal bool IsExpr
        {
            get
            {
                return ObjectTheme.IsExpr;
            }
        }
        internal MwsObjectTheme ObjectTheme { get; private set; }
        #endregion

        #region MwsTheme

        /// <summary>
        /// Base for the three chart themes: it holds the alignment read from an Alignment child and
        /// the expression flag, and reads its id attribute.
        /// </summary>
        internal abstract class MwsObjectTheme : MwsAbstractLayerReader
        {
            /// <summary>
            /// Each subclass constructor sets this before calling readXml, because range
            /// definitions created during parsing use it to record legend row flags.
            /// </summary>
            protected MwsAbstractThemeLayerReader m_TopThemeReader;

            #region Reader Methods

            protected override void readAttributes(XmlReader xmlReader)
            {
                // Only id is taken from the theme element; GetAttribute returns null when it is
                // absent.
                ID = xmlReader.GetAttribute("id");
            }

            #region Features Common

            /// <summary>
            /// Alignment defaults used when no Alignment child appears; generateMapbasic writes
            /// both after Position.
            /// </summary>
            protected string m_horizontalAlignment = "center";
            protected string m_verticalAlignment = "center";
            /// <summary>
            /// Starts true. Bar and pie themes clear it when none of their definitions is an
            /// expression, and the graduated symbol theme clears it when an AttributeName is read.
            /// </summary>
            protected bool m_isExpression = true;


            /// <summary>
            /// Consumes one Alignment element. Horizontal values are swapped, left to Right and
            /// right to Left, and vertical bottom becomes Above and top becomes Below. Any other
            /// value, such as center, is kept exactly as read. Matching is case-sensitive, so Left
            /// in the XML is also kept unchanged.
            /// </summary>
            protected void readAlignment(XmlReader xmlReader)
            {
                xmlReader.ReadStartElement();
                // Only the two alignment children are handled; any other child is skipped.
                while (xmlReader.IsStartElement())
                {
                    if (xmlReader.IsStartElement("HorizontalAlignment", "http://www.teltatro.com/mxp"))
                    {
                        m_horizontalAlignment = xmlReader.ReadElementString();
                        if (m_horizontalAlignment.Equals("left"))
                        {
                            m_horizontalAlignment = "Right";
                        }
                        else if (m_horizontalAlignment.Equals("right"))
                        {
                            m_horizontalAlignment = "Left";
                        }
                    }
                    else if (xmlReader.IsStartElement("VerticalAlignment", "http://www.teltatro.com/mxp"))
                    {
                        m_verticalAlignment = xmlReader.ReadElementString();
                        if (m_verticalAlignment.Equals("bottom"))
                        {
                            m_verticalAlignment = "Above";
                        }
                        else if (m_verticalAlignment.Equals("top"))
                        {
                            m_verticalAlignment = "Below";
                        }
                    }
                    else
                    {
                        xmlReader.Skip();
                    }
                }
                xmlReader.ReadEndElement();	
            }


            #endregion
            #endregion

            #region properties
            /// <summary>
            /// Reports m_isExpression; the outer reader's IsExpr forwards to this.
            /// </summary>
            internal bool IsExpr
            {
                get
                {
                    return m_isExpression;
                }
            }
            #endregion
        }
        #endregion

        #region MwsBarTheme

        /// <summary>
        /// Bar chart theme: reads alignment, base size, layout, frame and bar definitions, then
        /// writes a Bar or Stacked Bar clause.
        /// </summary>
        private class MwsBarTheme : MwsObjectTheme
        {
            private MwsBarBaseSize m_barBaseSize;
            private bool m_independent;
            private bool m_graduatedSize;
            private BarType m_barType;
    
            private MwsBarFrame m_barFrame;

            /// <summary>
            /// One entry per BarDefinition, in document order; attribute names and brushes are
            /// written in this order.
            /// </summary>
            private readonly List<MwsRangeDefinition> m_rdList = new List<MwsRangeDefinition>();

            /// <summary>
            /// Defaults are set before readXml so that values read from BarLayout replace them:
            /// side by side, not normalized, graduated size.
            /// </summary>
            internal MwsBarTheme(XmlReader xmlReader, MwsAbstractThemeLayerReader themeReader)
            {
                m_barType = BarType.SideBySide;
                m_independent = false;
                m_graduatedSize = true;
                m_TopThemeReader = themeReader;
                readXml(xmlReader);
            }


            #region Reader Methods

      
            private void readXml(XmlReader xmlReader)
            {
                readAttributes(xmlReader);
                // The named ReadStartElement throws XmlException unless the current element is
                // FeatureBarTheme in the mxp namespace.
                xmlReader.ReadStartElement("FeatureBarTheme", "http://www.teltatro.com/mxp");
                while (xmlReader.IsStartElement())
                {
                    if (xmlReader.IsStartElement("Alignment", "http://www.teltatro.com/mxp"))
                    {
                        readAlignment(xmlReader);
                    }
                    else if (xmlReader.IsStartElement("BarBaseSize", "http://www.teltatro.com/mxp"))
                    {
                        m_barBaseSize = new MwsBarBaseSize(xmlReader);
                    }
                    else if (xmlReader.IsStartElement("BarLayout", "http://www.teltatro.com/mxp"))
                    {
                        // Every BarLayout child is inspected and then skipped whole by the Skip
                        // below, whatever its kind; when both layouts appear, the later one sets
                        // m_barType.
                        xmlReader.ReadStartElement("BarLayout", "http://www.teltatro.com/mxp");
                        while (xmlReader.IsStartElement())
                        {
                            if (xmlReader.IsStartElement("StackedBars", "http://www.teltatro.com/mxp"))
                            {
                                m_barType = BarType.Stacked;
                                // graduatedSize is read only on StackedBars and independentSize
                                // only on SideBySideBars. Convert.ToBoolean accepts true or false
                                // in any letter case and throws FormatException on other text.
                                if (xmlReader.MoveToAttribute("graduatedSize"))
                                {
                                    m_graduatedSize = Convert.ToBoolean(xmlReader.GetAttribute("graduatedSize"));
                                }
                            }
                            else if (xmlReader.IsStartElement("SideBySideBars", "http://www.teltatro.com/mxp"))
                            {
                                m_barType = BarType.SideBySide;
                                if (xmlReader.MoveToAttribute("independentSize"))
                                {
                                    m_independent = Convert.ToBoolean(xmlReader.GetAttribute("independentSize"));
                                }
                                xmlReader.MoveToElement();
                            }
                            xmlReader.Skip();
                        }
                        xmlReader.ReadEndElement();
                    }
                    else if (xmlReader.IsStartElement("BarFrame", "http://www.teltatro.com/mxp"))
                    {
                        m_barFrame = new MwsBarFrame(xmlReader);
                    }
                    else if (xmlReader.IsStartElement("BarDefinitionList", "http://www.teltatro.com/mxp"))
                    {
                        // Only consecutive BarDefinition elements in the mxp namespace are read;
                        // the loop stops at the first other element.
                        xmlReader.ReadStartElement();
                        // Set when any definition is an expression. If none is, which includes an
                        // empty list, the theme's m_isExpression is cleared.
                        bool isExpr = false;
                        while (xmlReader.IsStartElement("BarDefinition", "http://www.teltatro.com/mxp"))
                        {
                            // Each definition pushes two legend row flags onto the outer reader
                            // while it parses.
                            MwsRangeDefinition rd = new MwsRangeDefinition(xmlReader, m_TopThemeReader);
                            if (rd.IsExpr)
                            {
                                isExpr = true;
                            }
                            m_rdList.Add(rd);
                        }
                        if(!isExpr)
                        {
                            m_isExpression = false;
                        }
                        xmlReader.ReadEndElement();
                    }
                    else
                    {
                        xmlReader.Skip();
                    }
                }

                xmlReader.ReadEndElement();
            }
            #endregion

            #region MapbasicGenerator

            /// <summary>
            /// Writes ' Shade &lt;ShadeId&gt; with ' and the attribute names, then the bar type and
            /// sizes, the frame and the position, and the Style list last. styleString gets a comma
            /// for every definition after the first, even one with no brush, so each brush stays at
            /// the same position as its attribute name.
            /// </summary>
            internal override bool generateMapbasic(StringBuilder sb)
            {
                sb.AppendFormat(" Shade {0} with ", m_TopThemeReader.ShadeId);
                StringBuilder styleString = new StringBuilder(" Style ");

                bool more = false;
                // Example: with definitions A, B and C where only A and C have brushes, sb gets '
                // A, B, C' and styleString becomes ' Style bA,,bC', where bA and bC stand for the
                // Brush() texts.
                foreach (MwsRangeDefinition rd in m_rdList)
                {
                    if (more)
                    {
                        sb.Append(",");
                        styleString.Append(",");
                    }
                    else
                    {
                        more = true;
                    }
                    // AttributeName is null for an expression definition; AppendFormat writes null
                    // as empty text, which leaves just a space.
                    sb.AppendFormat(" {0}", rd.AttributeName);

                    if (rd.AreaStyle != null)
                    {
                        styleString.Append(rd.AreaStyle.Brush());
                    }
                }

                // Sizes come only from BarBaseSize. Each size clause needs both the value and its
                // unit, and the graduation part also needs both MaxValue and Graduation.
                if (m_barBaseSize != null)
                {
                    if (m_barType == BarType.Stacked)
                    {
                        sb.Append(" Stacked Bar");
                        // Fixed is written when graduatedSize was read as false.
                        if (!m_graduatedSize)
                        {
                            sb.Append(" Fixed");
                        }
                        if (m_barBaseSize.Height != null && m_barBaseSize.HeightUnit != null)
                        {
                            sb.AppendFormat(" Max Size {0} Units \"{1}\"", m_barBaseSize.Height, m_barBaseSize.HeightUnit);
                            // For stacked bars, the value and graduation are written only when
                            // sizes are graduated.
                            if (m_barBaseSize.MaxValue != null && m_barBaseSize.Graduation != null && m_graduatedSize)
                            {
                                sb.AppendFormat(" at Value {0} Vary Size By \"{1}\"", m_barBaseSize.MaxValue, m_barBaseSize.Graduation);
                            }
                        }
                    }
                    else
                    {
                        sb.Append(" Bar ");
                        if (m_independent)
                        {
                            // independentSize true writes Normalized and suppresses the at Value
                            // and Vary Size By part below.
                            sb.Append(" Normalized ");
                        }
                        if (m_barBaseSize.Height != null && m_barBaseSize.HeightUnit != null)
                        {
                            sb.AppendFormat(" Max Size {0} Units \"{1}\"", m_barBaseSize.Height, m_barBaseSize.HeightUnit);
                            if (m_barBaseSize.MaxValue != null && m_barBaseSize.Graduation != null && !m_independent)
                            {
                                sb.AppendFormat(" at Value {0} Vary Size By \"{1}\"", m_barBaseSize.MaxValue, m_barBaseSize.Graduation);
                            }
                        }
                    }

                    // Width is written for both layouts, after the height clauses.
                    if (m_barBaseSize.Width != null && m_barBaseSize.WidthUnit != null)
                    {
                        sb.AppendFormat(" Width {0} Units \"{1}\"", m_barBaseSize.Width, m_barBaseSize.WidthUnit);

                    }               
                }
                // Without BarBaseSize the chart type and layout are still written, with no sizes.
                else if (m_barType == BarType.Stacked)
                {
                    sb.Append(m_graduatedSize ? " Stacked Bar" : " Stacked Bar Fixed");
                }
                else
                {
                    // ' Bar  Normalized ' is ' Bar ' followed by ' Normalized ', the same text the
                    // sized branch produces.
                    sb.Append(m_independent ? " Bar  Normalized " : " Bar ");
                }
                if (m_barFrame != null)
                {
                    // The frame writes nothing unless it was visible and had an AreaStyle.
                    m_barFrame.generateMapbasic(sb);
                }
                // Alignment values are written as stored; for example, left and bottom in the XML
                // give Position Right Above.
                sb.AppendFormat(" Position {0} {1} ", m_horizontalAlignment, m_verticalAlignment);

                // The Style clause is appended only when some definition supplied a brush.
                if (styleString.ToString().TrimEnd(',') != " Style ")
                {
                    // Because trailing commas are trimmed before the test, a list such as ' Style
                    // ,,' from three brushless definitions counts as empty and is dropped.
                    sb.Append(styleString);
                }
                return true;
            }
            #endregion


        }
        #endregion

        #region MwsPieTheme

        /// <summary>
        /// Pie chart theme: reads alignment, base size, layout and wedge definitions and writes a
        /// Pie clause whose border pen comes from the first wedge only.
        /// </summary>
        private class MwsPieTheme : MwsObjectTheme
        {
            private MwsPieBaseSize m_pieBaseSize;
            private bool m_graduatedSize;
            private string m_angle;
            private string m_unit;
            private string m_direction;
            private string m_pieArea;

            /// <summary>
            /// One entry per WedgeDefinition, in document order.
            /// </summary>
            private readonly List<MwsRangeDefinition> m_rdList = new List<MwsRangeDefinition>();

            internal MwsPieTheme(XmlReader xmlReader, MwsAbstractThemeLayerReader themeReader)
            {
                // Graduated size is the default until PieLayout says otherwise.
                m_graduatedSize = true;
                m_TopThemeReader = themeReader;
                readXml(xmlReader); 
            }

            #region Reader Methods

            private void readXml(XmlReader xmlReader)
            {
                readAttributes(xmlReader);
                xmlReader.ReadStartElement("FeaturePieTheme", "http://www.teltatro.com/mxp");
                while (xmlReader.IsStartElement())
                {
                    if (xmlReader.IsStartElement("Alignment", "http://www.teltatro.com/mxp"))
                    {
                        readAlignment(xmlReader);
                    }
                    else if (xmlReader.IsStartElement("PieBaseSize", "http://www.teltatro.com/mxp"))
                    {
                        m_pieBaseSize = new MwsPieBaseSize(xmlReader);
                    }
                    else if (xmlReader.IsStartElement("PieLayout", "http://www.teltatro.com/mxp"))
                    {
                        // graduatedSize sits on PieLayout itself, so it is read before
                        // ReadStartElement moves into the children.
                        if (xmlReader.MoveToAttribute("graduatedSize"))
                        {
                            m_graduatedSize = Convert.ToBoolean(xmlReader.GetAttribute("graduatedSize"));
                        }
                        xmlReader.ReadStartElement();
                        while (xmlReader.IsStartElement())
                        {
                            if (xmlReader.IsStartElement("PieStartAngle", "http://www.teltatro.com/mxp"))
                            {
                                // The uom attribute is stored in m_unit before ReadElementString
                                // returns the angle text and moves past the element.
                                if (xmlReader.MoveToAttribute("uom"))
                                {
                                    m_unit = xmlReader.GetAttribute("uom");
                                }
                                m_angle = xmlReader.ReadElementString();
                            }
                            else if (xmlReader.IsStartElement("PieDirection", "http://www.teltatro.com/mxp"))
                            {
                                // PieDirection and PieArea are kept as raw text; generateMapbasic
                                // acts only on counterClockwise and half.
                                m_direction = xmlReader.ReadElementString();
                            }
                            else if (xmlReader.IsStartElement("PieArea", "http://www.teltatro.com/mxp"))
                            {
                                m_pieArea = xmlReader.ReadElementString();
                            }
                            else
                            {
                                xmlReader.Skip();
                            }
                        }

                        xmlReader.ReadEndElement();
                    }
                    else if (xmlReader.IsStartElement("WedgeDefinitionList", "http://www.teltatro.com/mxp"))
                    {
                        xmlReader.ReadStartElement();
                        bool isExpr = false;
                        // Reads consecutive WedgeDefinition elements only. Each one pushes two
                        // legend row flags, and the expression flag is cleared when none of them
                        // is an expression.
                        while (xmlReader.IsStartElement("WedgeDefinition", "http://www.teltatro.com/mxp"))
                        {
                            MwsRangeDefinition rd = new MwsRangeDefinition(xmlReader, m_TopThemeReader);
                            if (rd.IsExpr)
                            {
                                isExpr = true;
                            }
                            m_rdList.Add(rd);
                        }
                        if(!isExpr)
                        {
                            m_isExpression = false;
                        }
                        
                        xmlReader.ReadEndElement();
                    }
                    else
                    {
                        xmlReader.Skip();
                    }
                }

                xmlReader.ReadEndElement();
            }
            #endregion

            #region MapbasicGenerator
            /// <summary>
            /// Output order is: Shade and the attribute names, optional Half, Pie, optional Angle,
            /// Counter and Fixed, Max Size with optional At Value and Vary Size By, Border,
            /// Position, and Style last.
            /// </summary>
            internal override bool generateMapbasic(StringBuilder sb)
            {
                string pieBorder = "";
                sb.AppendFormat(" Shade {0} with ", m_TopThemeReader.ShadeId);
                StringBuilder styleString = new StringBuilder(" Style ");

                bool more = false;
                foreach (MwsRangeDefinition rd in m_rdList)
                {
                    if (more)
                    {
                        sb.Append(",");
                        styleString.Append(",");
                    }
                    else
                    {
                        more = true;
                        // Only the first definition's pen is used, and only if that definition has
                        // an AreaStyle whose Pen() is non-empty; pens on later definitions are
                        // ignored.
                        if (rd.AreaStyle != null)
                        {
                            pieBorder = rd.AreaStyle.Pen();
                            if (pieBorder.Length > 0)
                            {
                                pieBorder = " Border " + pieBorder;
                            }
                        }
                    }
                    sb.AppendFormat(" {0}", rd.AttributeName);

                    if (rd.AreaStyle != null)
                    {
                        styleString.Append(rd.AreaStyle.Brush());
                    }
                    
                }
                // Comparisons are exact and case-sensitive: only half adds Half, and only
                // counterClockwise adds Counter.
                if (m_pieArea != null)
                {
                    if (m_pieArea.Equals("half"))
                    {
                        sb.Append(" Half ");
                    }
                }


                sb.Append(" Pie ");

                // The angle is written exactly as read, without its uom unit.
                if (!String.IsNullOrEmpty(m_angle))
                {
                    sb.AppendFormat(" Angle {0}", m_angle);
                }
                if (m_direction != null)
                {
                    if (m_direction.Equals("counterClockwise"))
                    {
                        sb.Append(" Counter ");
                    }
                }
                if (!m_graduatedSize)
                {
                    sb.Append(" Fixed ");
                }
                // Without PieBaseSize no Max Size clause is written. The unit is written even if
                // it is null, which gives Units "".
                if (m_pieBaseSize != null && m_pieBaseSize.Diameter != null)
                {
                    sb.AppendFormat(" Max Size {0} Units \"{1}\" ", m_pieBaseSize.Diameter, m_pieBaseSize.DiameterUnit);
                    // At Value appears only for graduated pies with a MaxValue, and Vary Size By
                    // only after it. Example: Diameter 1, unit in, MaxValue 5000 and Graduation
                    // sqrt give ' Max Size 1 Units "in" At Value 5000 Vary Size By "sqrt"'.
                    if (m_pieBaseSize.MaxValue != null &&  m_graduatedSize)
                    {
                        sb.AppendFormat("At Value {0} ", m_pieBaseSize.MaxValue);
                        if (m_pieBaseSize.Graduation != null)
                        {
                            sb.AppendFormat("Vary Size By \"{0}\"", m_pieBaseSize.Graduation);
                        }
                    }
                }
                if (!String.IsNullOrEmpty(pieBorder))
                {
                    sb.Append(pieBorder);
                }
                sb.AppendFormat(" Position {0} {1} ", m_horizontalAlignment, m_verticalAlignment);

                // Same emptiness test as for bars: trailing commas are trimmed before comparing
                // with the bare prefix.
                if (styleString.ToString().TrimEnd(',') != " Style ")
                {
                    sb.Append(styleString);
                }
                return true;
            }
            #endregion
        }
        #endregion

        #region MwsGradSymbolTheme

        /// <summary>
        /// Graduated symbol theme: one attribute, plus a positive and an optional negative symbol
        /// scaled up to a data value.
        /// </summary>
        private class MwsGradSymbolTheme : MwsObjectTheme
        {
            private MwsGraduatedSymbolBaseSize m_graduatedSymbolbase;

            private string m_attributeName;

            internal MwsGradSymbolTheme(XmlReader xmlReader, MwsAbstractThemeLayerReader themeReader)
            {
                m_TopThemeReader = themeReader;
                readXml(xmlReader); 
            }

            #region Reader Methods

      
            private void readXml(XmlReader xmlReader)
            {
                readAttributes(xmlReader);
                xmlReader.ReadStartElement("FeatureGraduatedSymbolTheme", "http://www.teltatro.com/mxp");
                // One visibility flag per legend row, rows 1 to 6 at indexes 0 to 5, all visible
                // until an override hides them.
                bool[] rowVisible = new bool[6];
                for (int i = 0; i < rowVisible.Length; i++)
                {
                    rowVisible[i] = true;
                }

                while (xmlReader.IsStartElement())
                {
                    if (xmlReader.IsStartElement("Alignment", "http://www.teltatro.com/mxp"))
                    {
                        readAlignment(xmlReader);
                    }
                    else if (xmlReader.IsStartElement("SymbolBaseSize", "http://www.teltatro.com/mxp"))
                    {
                        m_graduatedSymbolbase = new MwsGraduatedSymbolBaseSize(xmlReader);
                    }
                    else if(xmlReader.IsStartElement("NumericValueExpression", "http://www.teltatro.com/mxp"))
                    {
                        xmlReader.ReadStartElement();
                        while (xmlReader.IsStartElement())
                        {
                            // Reading AttributeName clears the expression flag; without it,
                            // m_attributeName stays null and the theme stays an expression.
                            if (xmlReader.IsStartElement("AttributeName", "http://www.teltatro.com/mxp"))
                            {
                                m_attributeName = xmlReader.ReadElementString("AttributeName", "http://www.teltatro.com/mxp");
                                m_isExpression = false;
                            }
                            else
                            {
                                xmlReader.Skip();
                            }
                        }
                        xmlReader.ReadEndElement();
                    }
                    else if ("SymbolLegendRowOverrideSet".Equals(xmlReader.Name))
                    {
                        // The set and its SymbolLegendRowOverride children are matched by
                        // qualified Name, so prefixed forms are skipped.
                        xmlReader.ReadStartElement("SymbolLegendRowOverrideSet", "http://www.teltatro.com/mxp");
                        while (xmlReader.IsStartElement())
                        {
                            if ("SymbolLegendRowOverride".Equals(xmlReader.Name))
                            {
                                // A row is hidden only when visible trims to exactly false and row
                                // is present. row must parse as Int16 and lie between 1 and 6;
                                // otherwise Int16.Parse throws FormatException or
                                // OverflowException, or the index throws IndexOutOfRangeException.
                                // For example, row 3 clears index 2.
                                string visible = xmlReader.GetAttribute("visible");
                                if (visible != null && visible.Trim().Equals("false"))
                                {
                                    string row = xmlReader.GetAttribute("row");
                                    if (row != null)
                                    {
                                        rowVisible[Int16.Parse(row) - 1] = false;
                                    }
                                }
                                xmlReader.Skip();
                            }
                            else
                            {
                                xmlReader.Skip();
                            }

                        }
                        xmlReader.ReadEndElement();

                        // After the set is read, one false flag and then the six row flags from
                        // row 6 down to row 1 are pushed, seven in all; nothing is pushed when the
                        // set is absent. Hiding row 2 pushes false, true, true, true, true, false,
                        // true.
                        m_TopThemeReader.AddLegendRowOverrideInfo(false);
                        for (int i = rowVisible.Length - 1; i >= 0; i--)
                        {
                            m_TopThemeReader.AddLegendRowOverrideInfo(rowVisible[i]);
                        }
                    }
                    else
                    {
                        xmlReader.Skip();
                    }
                }

                xmlReader.ReadEndElement();
            }
            #endregion

            #region MapbasicGenerator
            /// <summary>
            /// Writes ' Shade &lt;ShadeId&gt; with &lt;attribute&gt; ' and then the symbol sizing
            /// clause. m_graduatedSymbolbase is set only by a SymbolBaseSize child; without one,
            /// this call throws NullReferenceException.
            /// </summary>
            internal override bool generateMapbasic(StringBuilder sb)
            {
                sb.AppendFormat(" Shade {0} with {1} ", m_TopThemeReader.ShadeId, m_attributeName);
                m_graduatedSymbolbase.generateMapbasic(sb);
                return true;
            }
            #endregion
        }
        #endregion

        #region MwsBaseSize

        /// <summary>
        /// Sizing fields shared by the three base-size readers, which each fill them from their own
        /// child elements.
        /// </summary>
        private abstract class MwsBaseSize
        {
            private bool m_useScale;

            protected string m_mapScale;
            protected string m_maxValue;
            protected string m_graduation;

            protected void readAttributes(XmlReader xmlReader)
            {
                // Convert.ToBoolean returns false when useScale is missing and throws
                // FormatException for text other than true or false.
                m_useScale = Convert.ToBoolean(xmlReader.GetAttribute("useScale"));
            }

            #region properties
            internal string MaxValue
            {
                get
                {
                    return m_maxValue;
                }
            }

            internal string Graduation
            {
                get
                {
                    return m_graduation;
                }
            }
            #endregion

        }
        #endregion

        #region MwsBarBaseSize

        /// <summary>
        /// Bar sizing: data value at size, graduation, and height and width with units. The
        /// teltatro:length prefix is removed from the uom values.
        /// </summary>
        private class MwsBarBaseSize : MwsBaseSize
        {
            /// <summary>
            /// Parses at once; the reader must be on the BarBaseSize start tag.
            /// </summary>
            internal MwsBarBaseSize(XmlReader xmlReader)
            {
                readXml(xmlReader);
            }

            #region Reader Methods

            private void readXml(XmlReader xmlReader)
            {
                readAttributes(xmlReader);
                xmlReader.ReadStartElement("BarBaseSize", "http://www.teltatro.com/mxp");
                while (xmlReader.IsStartElement())
                {
                    if (xmlReader.IsStartElement("MapScale", "http://www.teltatro.com/mxp"))
                    {
                        m_mapScale = xmlReader.ReadElementString();
                    }
                    else if (xmlReader.IsStartElement("DataValueAtSize", "http://www.teltatro.com/mxp"))
                    {
                        m_maxValue = xmlReader.ReadElementString();
                    }
                    else if (xmlReader.IsStartElement("BarGraduation", "http://www.teltatro.com/mxp"))
                    {
                        m_graduation = xmlReader.ReadElementString();
                    }
                    else if (xmlReader.IsStartElement("Height", "http://www.teltatro.com/mxp"))
                    {
                        if (xmlReader.MoveToAttribute("uom"))
                        {
                            HeightUnit = xmlReader.GetAttribute("uom");
                            if (HeightUnit != null)
                            {
                                // Replace removes every occurrence, not only a leading one; for
                                // example, 'teltatro:length in' becomes 'in' after Trim. When uom
                                // is absent, HeightUnit stays null and no Max Size clause is
                                // written.
                                HeightUnit = HeightUnit.Replace("teltatro:length", "");
                                HeightUnit = HeightUnit.Trim();
                            }
                        }
                        // ReadElementString returns the text and leaves the reader after the end
                        // tag; it throws XmlException if Height contains child elements.
                        Height = xmlReader.ReadElementString();
                    }
                    else if (xmlReader.IsStartElement("Width", "http://www.teltatro.com/mxp"))
                    {
                        if (xmlReader.MoveToAttribute("uom"))
                        {
                            WidthUnit = xmlReader.GetAttribute("uom");
                            if (WidthUnit != null)
                            {
                                WidthUnit = WidthUnit.Replace("teltatro:length", "");
                                WidthUnit = WidthUnit.Trim();
                            }
                        }
                        // A Width without uom leaves WidthUnit null, and the Width clause is then
                        // omitted.
                        Width = xmlReader.ReadElementString();
                    }
                    else
                    {
                        xmlReader.Skip();
                    }
                }
                xmlReader.ReadEndElement();
            }
            #endregion

            #region properties

            internal string Height { get; private set; }
            internal string HeightUnit { get; private set; }
            internal string Width { get; private set; }
            internal string WidthUnit { get; private set; }
            #endregion

        }
        #endregion

        #region MwsPieBaseSize

        /// <summary>
        /// Pie sizing: a diameter with its unit, the data value at size and the graduation, with
        /// the same uom clean-up as for bars.
        /// </summary>
        private class MwsPieBaseSize : MwsBaseSize
        {
            internal MwsPieBaseSize(XmlReader xmlReader)
            {
                readXml(xmlReader);
            }

            #region Reader Methods

            private void readXml(XmlReader xmlReader)
            {
                readAttributes(xmlReader);
                xmlReader.ReadStartElement("PieBaseSize", "http://www.teltatro.com/mxp");
                while (xmlReader.IsStartElement())
                {
                    if (xmlReader.IsStartElement("MapScale", "http://www.teltatro.com/mxp"))
                    {
                        m_mapScale = xmlReader.ReadElementString();
                    }
                    else if (xmlReader.IsStartElement("DataValueAtSize", "http://www.teltatro.com/mxp"))
                    {
                        m_maxValue = xmlReader.ReadElementString();
                    }
                    else if (xmlReader.IsStartElement("PieGraduation", "http://www.teltatro.com/mxp"))
                    {
                        m_graduation = xmlReader.ReadElementString();
                    }
                    else if (xmlReader.IsStartElement("Diameter", "http://www.teltatro.com/mxp"))
                    {
                        if (xmlReader.MoveToAttribute("uom"))
                        {
                            DiameterUnit = xmlReader.GetAttribute("uom");
                            if (DiameterUnit != null)
                            {
                                DiameterUnit = DiameterUnit.Replace("teltatro:length", "");
                                DiameterUnit = DiameterUnit.Trim();
                            }
                        }
                        Diameter = xmlReader.ReadElementString();
                    }
                    else
                    {
                        xmlReader.Skip();
                    }
                }
                xmlReader.ReadEndElement();
            }
            #endregion

            #region properties

            internal string Diameter { get; private set; }
            internal string DiameterUnit { get; private set; }
         
          
            #endregion

        }
        #endregion

        #region MwsGraduatedSymbolBaseSize

        /// <summary>
        /// Symbol sizing: the data value that maps to the positive symbol's size, an optional
        /// negative symbol and the graduation.
        /// </summary>
        private class MwsGraduatedSymbolBaseSize : MwsBaseSize
        {
            private MwsPointStyle m_positiveSymbol;
            private MwsPointStyle m_negativeSymbol;

            internal MwsGraduatedSymbolBaseSize(XmlReader xmlReader)
            {
                readXml(xmlReader);
            }

            #region Reader Methods

            private void readXml(XmlReader xmlReader)
            {
                readAttributes(xmlReader);
                xmlReader.ReadStartElement("SymbolBaseSize", "http://www.teltatro.com/mxp");
                while (xmlReader.IsStartElement())
                {
                    if (xmlReader.IsStartElement("MapScale", "http://www.teltatro.com/mxp"))
                    {
                        m_mapScale = xmlReader.ReadElementString();
                    }
                    else if (xmlReader.IsStartElement("DataValueAtSize", "http://www.teltatro.com/mxp"))
                    {
                        m_maxValue = xmlReader.ReadElementString();
                    }
                    else if (xmlReader.IsStartElement("SymbolGraduation", "http://www.teltatro.com/mxp"))
                    {
                        m_graduation = xmlReader.ReadElementString();
                    }
                    else if (xmlReader.IsStartElement("PositiveSymbol", "http://www.teltatro.com/mxp"))
                    {
                        // Each symbol is wrapped: the wrapper is opened, MwsPointStyle reads from
                        // the first node inside, and ReadEndElement then needs the wrapper's end
                        // tag to come next, or it throws XmlException.
                        xmlReader.ReadStartElement("PositiveSymbol", "http://www.teltatro.com/mxp");
                        m_positiveSymbol = new MwsPointStyle(xmlReader);
                        xmlReader.ReadEndElement();
                    }
                    else if (xmlReader.IsStartElement("NegativeSymbol", "http://www.teltatro.com/mxp"))
                    {
                        xmlReader.ReadStartElement();
                        m_negativeSymbol = new MwsPointStyle(xmlReader);
                        xmlReader.ReadEndElement();
                    }
                    else
                    {
                        xmlReader.Skip();
                    }
                }
                xmlReader.ReadEndElement();
            }

            #endregion

            #region MapbasicGenerator

            /// <summary>
            /// Writes nothing unless a PositiveSymbol was read. The range runs from 0:0 to
            /// MaxValue:Size; for example, MaxValue 1000 and size 24 give ' Graduated 0:0 1000:24
            /// '. The symbol clause follows, then ' Inflect ' and the negative symbol if present,
            /// then Vary Size By.
            /// </summary>
            internal void generateMapbasic(StringBuilder sb)
            {
                if (m_positiveSymbol != null)
                {
                    sb.AppendFormat(" Graduated 0:0 {0}:{1} ", m_maxValue, m_positiveSymbol.Size);
                    m_positiveSymbol.generateMapbasic(sb);
                    if (m_negativeSymbol != null)
                    {
                        sb.Append(" Inflect ");
                        m_negativeSymbol.generateMapbasic(sb);
                    }
                    if (m_graduation != null)
                    {
                        sb.AppendFormat(" Vary Size By \"{0}\" ", m_graduation);
                    }
                }
            }
            #endregion
        }
        #endregion

        #region MwsBarFrame
        /// <summary>
        /// Optional frame around the bars: a visible flag and an AreaStyle that supplies its brush
        /// and pen.
        /// </summary>
        private class MwsBarFrame
        {
            private bool m_visible;
            private MwsAreaStyle m_frameStyle;

            internal MwsBarFrame(XmlReader xmlReader)
            {
                // Invisible unless the visible attribute says true.
                m_visible = false;
                readXml(xmlReader);
            }
            #region Reader Methods

            private void readXml(XmlReader xmlReader)
            {
                if(xmlReader.MoveToAttribute("visible"))
                {
                    m_visible = Convert.ToBoolean(xmlReader.GetAttribute("visible"));
                }
                // MoveToAttribute left the reader on the attribute; ReadStartElement first moves
                // back to the owning element through MoveToContent before it checks the name.
                xmlReader.ReadStartElement("BarFrame", "http://www.teltatro.com/mxp");
                // Only the AreaStyle child is read; any other child is skipped.
                while (xmlReader.IsStartElement())
                {
                    if (xmlReader.IsStartElement("AreaStyle", "http://www.teltatro.com/mxp"))
                    {
                        m_frameStyle = new MwsAreaStyle(xmlReader);
                    }
                    else
                    {
                        xmlReader.Skip();
                    }
                }
                xmlReader.ReadEndElement();
            }
            #endregion
            #region MapbasicGenerator

            /// <summary>
            /// Writes ' Frame &lt;brush&gt; ' and ' Border &lt;pen&gt;', each only when its text is
            /// non-empty, and nothing at all when the frame is invisible or has no AreaStyle.
            /// </summary>
            internal void generateMapbasic(StringBuilder sb)
            {
                if (m_visible && m_frameStyle != null)
                {
                    string brush = m_frameStyle.Brush();
                    if (brush.Length > 0)
                    {
                        sb.AppendFormat(" Frame {0} ", brush);
                    }
                    string pen = m_frameStyle.Pen();
                    if (pen.Length > 0)
                    {
                        sb.AppendFormat(" Border {0}", pen);
                    }
                }
            }
            #endregion
        }
        #endregion
        #region MwsRangeDefinition

        /// <summary>
        /// One bar or wedge definition: its attribute name, an optional AreaStyle and whether it is
        /// an expression, with its legend row visibility sent to the outer reader.
        /// </summary>
        private class MwsRangeDefinition
        {
            private readonly MwsAbstractThemeLayerReader m_TopThemeReader;

            /// <summary>
            /// True until an AttributeName child is read.
            /// </summary>
            private bool m_isExpression = true;

            internal MwsRangeDefinition(XmlReader xmlReader, MwsAbstractThemeLayerReader topThemeReader)
            {
                m_TopThemeReader = topThemeReader;
                readXml(xmlReader); 
            }

            #region Reader Methods

            /// <summary>
            /// Pushes false before parsing and the definition's own visibility after it, so each
            /// definition adds exactly two flags in document order.
            /// </summary>
            private void readXml(XmlReader xmlReader)
            {
                bool visible = true;
                m_TopThemeReader.AddLegendRowOverrideInfo(false);
                // The unnamed ReadStartElement accepts either BarDefinition or WedgeDefinition.
                xmlReader.ReadStartElement();
                while (xmlReader.IsStartElement())
                {
                    // Children are matched by qualified Name, so a prefixed
                    // NumericValueExpression, AreaStyle or LegendRowOverride is skipped. The
                    // AttributeName read below also checks the mxp namespace and throws
                    // XmlException if it differs.
                    if ("NumericValueExpression".Equals(xmlReader.Name))
                    {
                        xmlReader.ReadStartElement();
                        while (xmlReader.IsStartElement())
                        {
                            if ("AttributeName".Equals(xmlReader.Name))
                            {
                                AttributeName = xmlReader.ReadElementString("AttributeName", "http://www.teltatro.com/mxp");
                                m_isExpression = false;
                            }
                            else 
                            {
                                xmlReader.Skip();
                            }

                        }
                        xmlReader.ReadEndElement();
                    }
                    else if ("AreaStyle".Equals(xmlReader.Name))
                    {
                        AreaStyle = new MwsAreaStyle(xmlReader);
                    }
                    else if ("LegendRowOverride".Equals(xmlReader.Name))
                    {
                        string legendrow = xmlReader.GetAttribute("visible");
                        // Any LegendRowOverride whose visible trims to false hides the row; one
                        // false among several overrides is enough.
                        if (legendrow != null && legendrow.Trim().Equals("false"))
                        {
                            visible = false;
                        }
                        xmlReader.Skip();
                    }
                    else
                    {
                        xmlReader.Skip();
                    }
                }
                m_TopThemeReader.AddLegendRowOverrideInfo(visible);
                xmlReader.ReadEndElement();
            }
            #endregion

            #region properties

            /// <summary>
            /// Null when no AttributeName child was read.
            /// </summary>
            public string AttributeName { get; private set; }

            public MwsAreaStyle AreaStyle { get; private set; }

            public bool IsExpr
            {
                get
                {
                    return m_isExpression;
                }
            }
            #endregion
        }
        #endregion
    }
    #endregion

}
