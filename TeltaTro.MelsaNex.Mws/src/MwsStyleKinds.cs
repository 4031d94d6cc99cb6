/*
 * Reads MWS style elements from an XmlReader into string fields, then turns those fields into
 * MapBasic clause text. Each constructor reads its element through to the end tag, leaving the
 * reader on the next sibling. CompositeStyle, AreaStyle and TextObjectStyle depend on that to loop
 * over children and to build nested styles. generateMapbasic appends to a shared StringBuilder:
 * Symbol for points, Line or Pen for lines, an optional Pen then Brush for areas, Font for text,
 * and keyword/value pairs for raster and grid. Absent attributes stay as empty strings, which the
 * generators read as "use the default".
 */
using System;
using System.Xml;
using System.Text;
using System.Collections.Generic;

namespace TeltaTro.MelsaNex.Mws
{
    /// <summary>
    /// Represents MwsPointStyle
    /// </summary>
    internal class MwsPointStyle : MwsAbstractStyle
    {
        /// <summary>
        /// The fields from m_text to m_angle_unit come from a FontSymbol child, and the rest come
        /// from a Bitmap child. readXml fills only one of these groups, so the other group keeps
        /// its empty defaults, and generateMapbasic and Size use that to pick their branch.
        /// </summary>
        private string m_text = "";
        private string m_size = "";
        private string m_sizeUnit = "";
        private string m_stroke = "";    // color property
        private string m_strokeOpacity = "";
        private string m_family = "";
        private string m_font_weight = "";
        private string m_shadow = "";
        private string m_effect_type = "";
        private string m_effect = "";  // halo color
        private string m_effect_opacity = "";
        private string m_angle = "";
        private string m_angle_unit = "";
        private string m_bitmap_uri = "";
        private string m_foreground_color = "";  // foreground color for bitmap 
        private string m_background_color = "";  // background color for bitmap
        /// <summary>
        /// Holds either the literal "native" or an integer string; generateMapbasic and Size both
        /// parse it with int.Parse.
        /// </summary>
        private string m_height = "";


        /// <summary>
        /// MwsPointStyle constructor
        /// </summary>
        /// <param name="xmlReader">XML String</param>
        internal MwsPointStyle(XmlReader xmlReader)
        {
            readXml(xmlReader);
        }

        /// <summary>
        /// read XML for MwsPointStyle
        /// </summary>
        /// <param name="xmlReader">XML string</param>
        private void readXml(XmlReader xmlReader)
        {
            // This is the depth of the PointStyle start tag. The loop before ReadEndElement reads
            // until the reader is back at this depth, which is where the matching end tag sits.
            int depth = xmlReader.Depth;
            // The reader must be positioned on the PointStyle start tag in MwsConstants.MWSSCHEMA; this
            // consumes it so the child (FontSymbol or Bitmap) becomes current, and throws an
            // XmlException otherwise.
            xmlReader.ReadStartElement("PointStyle", MwsConstants.MWSSCHEMA);

            // The symbol child must come directly after the PointStyle start tag. If it is neither
            // FontSymbol nor Bitmap, no field is set, and the depth loop below passes over it.
            if (xmlReader.IsStartElement() && "FontSymbol".Equals(xmlReader.Name))
            {
                // MoveToAttribute leaves the reader on the attribute node, but GetAttribute still
                // looks up names on the owning element. Because of that, the attribute checks work
                // in any order, and a missing attribute leaves its field empty.
                if (xmlReader.MoveToAttribute("text"))
                {
                    m_text = xmlReader.GetAttribute("text");
                }

                if (xmlReader.MoveToAttribute("size"))
                {
                    m_size = xmlReader.GetAttribute("size");
                }

                if (xmlReader.MoveToAttribute("size-unit"))
                {
                    m_sizeUnit = xmlReader.GetAttribute("size-unit");
                }

                if (xmlReader.MoveToAttribute("stroke"))
                {
                    m_stroke = xmlReader.GetAttribute("stroke");
                }

                if (xmlReader.MoveToAttribute("stroke-opacity"))
                {
                    m_strokeOpacity = xmlReader.GetAttribute("stroke-opacity");
                }

                if (xmlReader.MoveToAttribute("family"))
                {
                    m_family = xmlReader.GetAttribute("family");
                }

                if (xmlReader.MoveToAttribute("font-weight"))
                {
                    m_font_weight = xmlReader.GetAttribute("font-weight");
                }

                if (xmlReader.MoveToAttribute("shadow"))
                {
                    m_shadow = xmlReader.GetAttribute("shadow");
                }

                if (xmlReader.MoveToAttribute("effect-type"))
                {
                    m_effect_type = xmlReader.GetAttribute("effect-type");
                }

                if (xmlReader.MoveToAttribute("effect"))
                {
                    m_effect = xmlReader.GetAttribute("effect");
                }

                if (xmlReader.MoveToAttribute("effect-opacity"))
                {
                    m_effect_opacity = xmlReader.GetAttribute("effect-opacity");
                }

                if (xmlReader.MoveToAttribute("angle"))
                {
                    m_angle = xmlReader.GetAttribute("angle");
                }

                if (xmlReader.MoveToAttribute("angle-unit"))
                {
                    m_angle_unit = xmlReader.GetAttribute("angle-unit");
                }

                // When called from an attribute node, Skip passes the whole owning FontSymbol
                // element, children included. This leaves the reader on the PointStyle end tag or
                // on a following sibling.
                xmlReader.Skip();
            }

            else if (xmlReader.IsStartElement() && "Bitmap".Equals(xmlReader.Name))
            {
                if (xmlReader.MoveToAttribute("uri"))
                {
                    // A bitmap symbol uses no text, size or stroke attributes; its size comes from
                    // height and its colour from the ColorAdjustmentSet below.
                    m_bitmap_uri = xmlReader.GetAttribute("uri");
                }

                if (xmlReader.MoveToAttribute("height"))
                {
                    m_height = xmlReader.GetAttribute("height");
                }

                // ReadStartElement first moves from any attribute node back to the Bitmap element.
                // A self-closing Bitmap is consumed whole, so no ColorAdjustmentSet is found and
                // both colours stay empty.
                xmlReader.ReadStartElement("Bitmap", MwsConstants.MWSSCHEMA);

                // read ColorAdjustmentSet
                // The first ColorAdjustment supplies the foreground colour and the second the
                // background colour; their order in the file decides which is which.
                if (xmlReader.IsStartElement() && "ColorAdjustmentSet".Equals(xmlReader.Name))
                {
                    xmlReader.ReadStartElement("ColorAdjustmentSet", MwsConstants.MWSSCHEMA);

                    // ColorAdjustment 1
                    if (xmlReader.IsStartElement() && "ColorAdjustment".Equals(xmlReader.Name))
                    {
                        // Only color-2 is taken from each ColorAdjustment; its other attributes
                        // and children are discarded by the Skip that follows.
                        if (xmlReader.MoveToAttribute("color-2"))
                        {
                            m_foreground_color = xmlReader.GetAttribute("color-2");
                        }
                        
                        // skip this one
                        xmlReader.Skip();
                    }

                    // ColorAdjustment 2
                    if (xmlReader.IsStartElement() && "ColorAdjustment".Equals(xmlReader.Name))
                    {
                        if (xmlReader.MoveToAttribute("color-2"))
                        {
                            // This colour is stored only so that generateMapbasic can see it is
                            // present; its value is never written out.
                            m_background_color = xmlReader.GetAttribute("color-2");
                        }

                        // skip this one
                        xmlReader.Skip();
                    }

                }
            }

            // Reads past whatever is left of the symbol child, at any depth, up to the PointStyle
            // end tag.
            while (xmlReader.Depth > depth)
            {
                xmlReader.Read();
            }
            // After the depth loop the reader is on the PointStyle end tag; consuming it hands the
            // reader to the caller on the next sibling.
            xmlReader.ReadEndElement(); // ReadEndElement("PointStyle", MwsConstants.MWSSCHEMA)
        }

        /// <summary>
        /// Generate Mapbasic Symbol String based on PointStyle
        /// </summary>
        /// <param name="symbolStyleStr">Symbol string for appending</param>
        /// <returns>true if succeeds for assembling string, false otherwise</returns>
        internal override bool generateMapbasic(StringBuilder symbolStyleStr)
        {
            // When nothing overrides them, the symbol is character 0, colour 0 and size 12.
            short symbolChar = 0;
            double size = 12F;
            UInt32 color = 0;  // color for symbol

            // the m_text uses size, color; the bitmap uses foreground color, height properties
            if (m_text.Length > 0)
            {
                // Only the first character counts, and its UTF-16 code becomes the symbol number;
                // for example, text "A" gives 65.
                symbolChar = (short)m_text[0];
                if (m_size.Length > 0)
                    size = XmlFormatter.XmlStringToDouble(m_size);

                // Stroke is read only for a font symbol. A stroke that does not start with RgbStr
                // leaves the colour at 0.
                if (m_stroke.StartsWith(MwsAbstractStyle.RgbStr))
                    color = ConvertRGBToNumber(m_stroke);
            }

            // The family is tested before the bitmap URI, so this exact family name always yields
            // the three-argument form Symbol (char,color,size), with no font name, flags or angle.
            if ("TeltaTro 3.0 Compatible".Equals(m_family))
            {
                symbolStyleStr.Append("Symbol (");
                symbolStyleStr.Append(symbolChar);   // character
                symbolStyleStr.Append(",");
                
                // fore color
                symbolStyleStr.Append(color);
                symbolStyleStr.Append(",");    
                symbolStyleStr.Append(MapBasicFormatter.DoubleToMBString(size));
                symbolStyleStr.Append(")");
            }
            else if (m_bitmap_uri.Length > 0)
            {
                // Symbol (image uri, color, size, flags)
                uint flags = 0;
                // A height of "native" sets NativeSize and keeps the default size 12. Any other
                // non-empty height must be an integer string: "24" gives size 24, while "24.5"
                // throws FormatException.
                if (m_height.Equals("native"))
                {
                    flags |= (uint)BitmapStyles.NativeSize;   // true size
                }
                else if (m_height.Length > 0)
                {
                    size = int.Parse(m_height);
                }

                // if background color exists, set the flag
                if (m_background_color.Length > 0)
                    flags |= (uint)BitmapStyles.ShowWhiteBackground;   // transparent background color

                // Only an rgb foreground sets the colour and the ApplyColor flag. For example,
                // with a background colour present and an rgb foreground, the flags are
                // ShowWhiteBackground | ApplyColor.
                if (m_foreground_color.StartsWith(MwsAbstractStyle.RgbStr))
                {
                    color = ConvertRGBToNumber(m_foreground_color);
                    flags |= (uint)BitmapStyles.ApplyColor;   // apply the foreground color
                }

                symbolStyleStr.Append("Symbol (");
                // The URI is written as a MapBasic string literal, so any quotes inside it are
                // doubled.
                symbolStyleStr.Append(QuoteString(m_bitmap_uri));   // point symbol type (custom image)
                symbolStyleStr.Append(",");
                symbolStyleStr.Append(color);
                symbolStyleStr.Append(",");
                symbolStyleStr.Append(MapBasicFormatter.DoubleToMBString(size));
                symbolStyleStr.Append(",");
                symbolStyleStr.Append(flags);
                symbolStyleStr.Append(")");

            }
            else
            {
                // A font symbol gets six arguments: character, colour, size, quoted family, flags
                // and angle.
                uint fontFlags = 0;
                uint angle = 0;

                // Each matching attribute sets one bit; for example, bold plus shadow gives 1 | 32
                // = 33. Box and halo cannot both be set, because effect-type holds a single value.
                // Every value must match exactly, case included.
                if (m_font_weight.Equals("bold"))
                    fontFlags |= 1;   // 0x0001, if font is bold

                if (m_effect_type.Equals("box"))
                    fontFlags |= (uint)TextEffect.Box;  // 0x0010

                if (m_shadow.Equals("true"))
                    fontFlags |= 32;  // 0x0020, apply drop shadow for font

                if (m_effect_type.Equals("halo"))
                    fontFlags |= (uint)TextEffect.Halo;   // 0x0100, apply halo for font

                // The angle must be a whole-number string: "45" gives 45, while "45.5" throws
                // FormatException. The angle unit is not applied.
                if (m_angle.Length > 0)
                    angle = UInt32.Parse(m_angle);

                symbolStyleStr.Append("Symbol (");
                symbolStyleStr.Append(symbolChar);   // symbol code from font
                symbolStyleStr.Append(",");
                symbolStyleStr.Append(color);    // symbol color, black if not found
                symbolStyleStr.Append(",");
                symbolStyleStr.Append(MapBasicFormatter.DoubleToMBString(size));    // point size
                symbolStyleStr.Append(",");
                symbolStyleStr.Append(QuoteString(m_family));   // font family
                symbolStyleStr.Append(",");
                symbolStyleStr.Append(fontFlags);   // font flags
                symbolStyleStr.Append(",");
                symbolStyleStr.Append(angle);

                symbolStyleStr.Append(")");
            }

            // This always returns true. When the size, height or angle cannot be parsed, the parse
            // call throws instead.
            return true;
        }

        /// <summary>
        /// Returns the stroke colour, or 0 when stroke does not start with RgbStr. It does not
        /// consider the bitmap foreground colour.
        /// </summary>
        internal UInt32 Color
        {
            get
            {
                if (!m_stroke.StartsWith(RgbStr)) return 0;
                return ConvertRGBToNumber(m_stroke);
            }
        }

        /// <summary>
        /// Wraps a value in a MapBasic string literal, doubling embedded quotes.
        /// </summary>
        private static string QuoteString(string value)
        {
            // For example, the value He said "x" becomes "He said ""x""" (quotes included), and
            // null becomes "".
            return "\"" + (value ?? "").Replace("\"", "\"\"") + "\"";
        }


        /// <summary>
        /// Applies the same size rule as generateMapbasic: 12 by default, m_size for a font symbol,
        /// and the integer height for a bitmap unless the height is "native". For example, height
        /// "32" returns 32, formatted by DoubleToMBString.
        /// </summary>
        internal string Size
        {
            get
            {
                double size = 12F;  // default size

                if (m_text.Length > 0)
                {
                    if (m_size.Length > 0)
                        size = XmlFormatter.XmlStringToDouble(m_size);
                }
                else if (m_bitmap_uri.Length > 0)
                {
                    if (!m_height.Equals("native"))
                    {
                        if (m_height.Length > 0)
                            size = int.Parse(m_height);
                    }
                }

                return MapBasicFormatter.DoubleToMBString(size);
            }
        }
    }


    /// <summary>
    /// Represents MwsLineStyle
    /// </summary>
    internal class MwsLineStyle : MwsAbstractStyle
    {
        private string m_width = "";
        private string m_width_unit = "";
        private string m_stroke = "";    // color property
        private string m_strokeOpacity = "";
        private string m_miterlimit = "";
        private string m_linecap = "";
        private string m_linejoin = "";
        /// <summary>
        /// Only a value that starts with "teltatro:pen" changes the line style; the remainder must
        /// be an integer.
        /// </summary>
        private string m_pen = "";    // pattern id, e.g. teltatro:pen2
        /// <summary>
        /// Set only by MwsAreaStyle, which passes true so that its border is written as Pen (...).
        /// Standalone and composite line styles write Line (...).
        /// </summary>
        private readonly bool m_bIsPenStyle; // if this line style represents a long :Pen(), the value is true

        /// <summary>
        /// MwsLineStyle constructor
        /// </summary>
        /// <param name="xmlReader">XML string</param>
        internal MwsLineStyle(XmlReader xmlReader, bool bIsPenStyle=false)
        {
            // readXml runs before the flag is assigned; reading does not depend on the flag.
            readXml(xmlReader);
            m_bIsPenStyle = bIsPenStyle;
        }

        /// <summary>
        /// read XML for MwsLineStyle
        /// </summary>
        /// <param name="xmlReader">XML  string</param>
        private void readXml(XmlReader xmlReader)
        {
            // Unlike PointStyle, this reader must already be on the LineStyle start tag. The
            // attributes are read from that tag before it is consumed.
            if (xmlReader.MoveToAttribute("width"))
            {
                m_width = xmlReader.GetAttribute("width");
            }

            if (xmlReader.MoveToAttribute("width-unit"))
            {
                m_width_unit = xmlReader.GetAttribute("width-unit");
            }

            if (xmlReader.MoveToAttribute("stroke"))
            {
                m_stroke = xmlReader.GetAttribute("stroke");
            }

            if (xmlReader.MoveToAttribute("stroke-opacity"))
            {
                m_strokeOpacity = xmlReader.GetAttribute("stroke-opacity");
            }

            if (xmlReader.MoveToAttribute("miterlimit"))
            {
                m_miterlimit = xmlReader.GetAttribute("miterlimit");
            }

            if (xmlReader.MoveToAttribute("linecap"))
            {
                m_linecap = xmlReader.GetAttribute("linecap");
            }

            if (xmlReader.MoveToAttribute("linejoin"))
            {
                m_linejoin = xmlReader.GetAttribute("linejoin");
            }

            // A self-closing LineStyle is consumed whole by ReadStartElement and has no end tag.
            xmlReader.MoveToElement();
            // IsEmptyElement is true only on the element node, which is why MoveToElement comes
            // first.
            bool isEmpty = xmlReader.IsEmptyElement;
            xmlReader.ReadStartElement("LineStyle", MwsConstants.MWSSCHEMA);

            // Only a Pen child directly after the start tag is read. For a non-empty LineStyle,
            // ReadEndElement below then requires the LineStyle end tag to be next.
            if (xmlReader.IsStartElement() && "Pen".Equals(xmlReader.Name))
            {
                // ReadElementString returns the text content and moves past the Pen end tag. A Pen
                // that holds child elements makes it throw XmlException.
                m_pen = xmlReader.ReadElementString();
            }

            if (!isEmpty)
            {
                xmlReader.ReadEndElement();  // ReadEndElement("LineStyle"
            }
        }

        internal override bool generateMapbasic(StringBuilder sb)
        {
            // With no attributes at all, the output is width 1, style 2 and colour 0.
            uint color = 0;   // default, black color
            // Style 2 is used when there is no "teltatro:pen" id.
            int lineStyle = 2;  // line style for short Line ()
            Double width = 1F;

            // e.g. stroke="rgb(0, 0, 255)"
            if (m_stroke.StartsWith(MwsAbstractStyle.RgbStr))
                color = ConvertRGBToNumber(m_stroke);

            // same pattern line id, e.g. teltatro:pen2
            if (m_pen.StartsWith("teltatro:pen"))
            {
                String patternId = m_pen.Substring("teltatro:pen".Length);   // parse out 2
                // The suffix must be an integer. For example, "teltatro:pen2" gives 2, while
                // "teltatro:penX" throws FormatException.
                lineStyle = int.Parse(patternId);
            }


            if (m_width.Length > 0)
                width = XmlFormatter.XmlStringToDouble(m_width);

            // For example, width "2" with this unit becomes 10 + 2 * 10 = 30, and a missing width
            // becomes 20. Any other unit keeps the raw width.
            if (m_width_unit.StartsWith("teltatro:length pt"))
                width = 10d + width * 10;   // point widths are encoded as 10 + 10 * width

            // The result looks like Line (30,2,color), or Pen (...) when the flag is set; no
            // separator is added after it.
            sb.Append(m_bIsPenStyle ? "Pen (" : "Line (");
            sb.Append(MapBasicFormatter.DoubleToMBString(width));  // width
            sb.Append(",");
            sb.Append(lineStyle);   // line style, on this case, teltatro:pen2
            sb.Append(",");
            sb.Append(color);   // color
            sb.Append(")");

            return true;
        }
    }


    /// <summary>
    /// Represents MwsAreaStyle
    /// </summary>
    internal class MwsAreaStyle : MwsAbstractStyle
    {
        /// <summary>
        /// Stays null when AreaStyle has no leading LineStyle child; generateMapbasic then writes
        /// the brush alone, and Pen() returns "".
        /// </summary>
        private MwsLineStyle m_PenStyle;

        /// <summary>
        /// The Interior fill colour serves as the fallback for both brush colours when the
        /// ColorAdjustmentSet gives none.
        /// </summary>
        private string m_fill = "";
        private string m_fill_opacity = "";
        private string m_pattern_id = "";    // for convert to brush	
        private string m_bitmap_uri = "";
        private string m_foreground_color = "";   // foreground color for bitmap
        private string m_background_color = "";   // background color for bitmap
        /// <summary>
        /// Only a value of exactly "0" (after trimming) removes the background colour from the
        /// Brush clause.
        /// </summary>
        private string m_background_opacity = "";


        /// <summary>
        /// MwsAreaStyle constructor
        /// </summary>
        /// <param name="xmlReader">xml reader</param>
        internal MwsAreaStyle(XmlReader xmlReader)
        {
            readXml(xmlReader);
        }

        /// <summary>
        /// read XML for MwsAreaStyle
        /// </summary>
        /// <param name="xmlReader">XML string</param>
        private void readXml(XmlReader xmlReader)
        {
            // This is the depth of the AreaStyle start tag, used by the loop below to reach the
            // matching end tag.
            int depth = xmlReader.Depth;
            xmlReader.ReadStartElement("AreaStyle", MwsConstants.MWSSCHEMA);

            // read LineStyle
            if (xmlReader.IsStartElement() && "LineStyle".Equals(xmlReader.Name))
            {
                // The reader is on the LineStyle start tag, as MwsLineStyle expects, and it comes
                // back past that element, ready for Interior. A LineStyle that does not come first
                // is not read as the pen.
                m_PenStyle = new MwsLineStyle(xmlReader, true);
            }

            // read Interior
            if (xmlReader.IsStartElement() && "Interior".Equals(xmlReader.Name))
            {
                // Interior attributes are read before ReadStartElement moves the reader into the
                // element's children.
                if (xmlReader.MoveToAttribute("fill"))
                {
                    m_fill = xmlReader.GetAttribute("fill");
                }

                if (xmlReader.MoveToAttribute("fill-opacity"))
                {
                    m_fill_opacity = xmlReader.GetAttribute("fill-opacity");
                }

                // Each nested level (Interior, Defs, Pattern, Bitmap, ColorAdjustmentSet) is
                // entered only when it is the first child of its parent. Anything it leaves unread
                // is passed over by the depth loop.
                xmlReader.ReadStartElement("Interior", MwsConstants.MWSSCHEMA);

                // Read "Defs" node
                if (xmlReader.IsStartElement() && "Defs".Equals(xmlReader.Name))
                {
                    xmlReader.ReadStartElement("Defs", MwsConstants.MWSSCHEMA);

                    // read Pattern
                    if (xmlReader.IsStartElement() && "Pattern".Equals(xmlReader.Name))
                    {
                        if (xmlReader.MoveToAttribute("id"))
                        {
                            m_pattern_id = xmlReader.GetAttribute("id");
                        }

                        xmlReader.ReadStartElement("Pattern", MwsConstants.MWSSCHEMA);

                        // read bitmap
                        if (xmlReader.IsStartElement() && "Bitmap".Equals(xmlReader.Name))
                        {
                            if (xmlReader.MoveToAttribute("uri"))
                            {
                                // Despite the name, this value selects the brush pattern:
                                // "teltatro:brushN" gives brush style N in
                                // generateMapbasicBrushOnly.
                                m_bitmap_uri = xmlReader.GetAttribute("uri");
                            }

                            xmlReader.ReadStartElement("Bitmap", MwsConstants.MWSSCHEMA);

                            // read inner ColorAdjustmentSet
                            if (xmlReader.IsStartElement() && "ColorAdjustmentSet".Equals(xmlReader.Name))
                            {
                                xmlReader.ReadStartElement("ColorAdjustmentSet", MwsConstants.MWSSCHEMA);

                                // ColorAdjustment 1
                                if (xmlReader.IsStartElement() && "ColorAdjustment".Equals(xmlReader.Name))
                                {
                                    // The first ColorAdjustment supplies the foreground colour and
                                    // the second supplies the background colour, so their document
                                    // order decides which is which.
                                    if (xmlReader.MoveToAttribute("color-2"))
                                    {
                                        m_foreground_color = xmlReader.GetAttribute("color-2");
                                    }

                                    // skip "ColorMatrixAdjustment" and "GammaAdjustment"
                                    xmlReader.Skip();
                                }

                                // ColorAdjustment 2
                                if (xmlReader.IsStartElement() && "ColorAdjustment".Equals(xmlReader.Name))
                                {
                                    if (xmlReader.MoveToAttribute("color-2"))
                                    {
                                        m_background_color = xmlReader.GetAttribute("color-2");
                                    }

                                    // The opacity is taken from the second ColorAdjustment only.
                                    if (xmlReader.MoveToAttribute("opacity"))
                                    {
                                        m_background_opacity = xmlReader.GetAttribute("opacity");
                                    }

                                    // skip "ColorMatrixAdjustment" and "GammaAdjustment"
                                    xmlReader.Skip();
                                }
                            }
                        }
                    }
                }
            }

            // Reads past whatever is left of Interior, at any depth, up to the AreaStyle end tag.
            while (xmlReader.Depth > depth)
            {
                xmlReader.Read();
            }
            // The depth loop leaves the reader on the AreaStyle end tag; consuming it returns the
            // reader to the caller on the next sibling.
            xmlReader.ReadEndElement();  // ReadEndElement("AreaStyle")
        }

        internal override bool generateMapbasic(StringBuilder sb)
        {
            // The output is Pen (...) Brush (...) with one space between them, or the Brush clause
            // alone when there was no LineStyle.
            if (m_PenStyle != null)
            {
                m_PenStyle.generateMapbasic(sb);
                sb.Append(" ");
            }
            generateMapbasicBrushOnly(sb);

            return true;
        }

        /// <summary>
        /// Builds Brush (style,fore[,back]). It defaults to style 2 with both colours 0 and always
        /// returns true.
        /// </summary>
        internal bool generateMapbasicBrushOnly(StringBuilder sb)
        {
            // Blank ColorAdjustment colours are replaced by m_fill and written back into the
            // fields. After the first call, generateMapbasic, Brush() and later calls all see the
            // filled-in values.
            uint foreColor = 0;
            uint backColor = 0;
            int brushStyle = 2;

            // when there is no color-2 in ColorAdjustmentSet, we need to use the fill value
            if (m_foreground_color.Trim().Length == 0)
                m_foreground_color = m_fill;
            // For example, fill "rgb(0, 0, 255)" with no bitmap colours makes both the foreground
            // and the background that blue.
            if (m_background_color.Trim().Length == 0)
                m_background_color = m_fill;


            // e.g. stroke="rgb(0, 0, 255)"
            if (m_foreground_color.StartsWith(MwsAbstractStyle.RgbStr))
                foreColor = ConvertRGBToNumber(m_foreground_color);

            if (m_background_color.StartsWith(MwsAbstractStyle.RgbStr))
                backColor = ConvertRGBToNumber(m_background_color);

            // same pattern brush id, e.g. teltatro:brush3
            if (m_bitmap_uri.StartsWith("teltatro:brush"))
            {
                // The bitmap URI must start with "teltatro:brush" to change the style; any other
                // URI keeps brush style 2.
                string patternId = m_bitmap_uri.Substring("teltatro:brush".Length);   // parse out 3
                // For example, "teltatro:brush3" gives 3; a suffix that is not an integer throws
                // FormatException.
                brushStyle = int.Parse(patternId);
            }

            sb.Append("Brush (");
            sb.Append(brushStyle);    // brush style
            sb.Append(",");
            sb.Append(foreColor);    // color
            
            // An absent or empty opacity still writes the background, so only an explicit "0"
            // gives the two-argument form Brush (style,fore).
            if (!m_background_opacity.Trim().Equals("0"))
            {
                sb.Append(",");
                sb.Append(backColor);
            }
            
            sb.Append(")");

            return true;
        }

        /// <summary>
        /// Returns an empty string when there was no LineStyle child. Otherwise it returns the Pen
        /// (...) clause alone, without the space that generateMapbasic adds after it.
        /// </summary>
        internal string Pen()
        {
            StringBuilder sb = new StringBuilder();
            if (m_PenStyle != null)
            {
                m_PenStyle.generateMapbasic(sb);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns only the Brush clause; like every call to generateMapbasicBrushOnly, it applies
        /// the fill fallback to the colour fields.
        /// </summary>
        internal string Brush()
        {
            StringBuilder sb = new StringBuilder();
            generateMapbasicBrushOnly(sb);
            return sb.ToString();
        }
    }


    /// <summary>
    /// Represents MwsFontStyle
    /// </summary>
    internal class MwsFontStyle : MwsAbstractStyle
    {
        private string m_size = "";
        private string m_size_unit = "";
        private string m_stroke = "";   //  The RGBColor of font face
        private string m_stroke_opacity = "";
        private string m_family = "";
        private string m_font_style = "";
        /// <summary>
        /// Only an rgb value is used; without one, the trailing colour argument written by
        /// generateMapbasic is 0.
        /// </summary>
        private string m_effect = "";    // The RGBColor to be used as a halo around the text, or, if effect_type="box" as a bounding box around the text
        private string m_effect_opacity = "";
        private string m_effect_type = "";
        private string m_font_weight = "";
        private string m_text_decoration = "";
        private string m_text_case = "";
        private string m_shadow = "";
        private string m_expand = "";

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="xmlReader">xml string</param>
        internal MwsFontStyle(XmlReader xmlReader)
        {
            readXml(xmlReader);
        }

        /// <summary>
        /// Read MWS XML
        /// </summary>
        /// <param name="xmlReader">XmlReader</param>
        private void readXml(XmlReader xmlReader)
        {
            // The reader must be on the FontStyle start tag; only the attributes of that tag are
            // read.
            if (xmlReader.MoveToAttribute("size"))
            {
                m_size = xmlReader.GetAttribute("size");
            }

            if (xmlReader.MoveToAttribute("size-unit"))
            {
                m_size_unit = xmlReader.GetAttribute("size-unit");
            }

            if (xmlReader.MoveToAttribute("stroke"))
            {
                m_stroke = xmlReader.GetAttribute("stroke");
            }

            if (xmlReader.MoveToAttribute("stroke-opacity"))
            {
                m_stroke_opacity = xmlReader.GetAttribute("stroke-opacity");
            }

            if (xmlReader.MoveToAttribute("family"))
            {
                m_family = xmlReader.GetAttribute("family");
            }

            if (xmlReader.MoveToAttribute("font-style"))
            {
                m_font_style = xmlReader.GetAttribute("font-style");
            }

            if (xmlReader.MoveToAttribute("effect"))
            {
                m_effect = xmlReader.GetAttribute("effect");
            }

            if (xmlReader.MoveToAttribute("effect-opacity"))
            {
                m_effect_opacity = xmlReader.GetAttribute("effect-opacity");
            }

            if (xmlReader.MoveToAttribute("effect-type"))
            {
                m_effect_type = xmlReader.GetAttribute("effect-type");
            }

            if (xmlReader.MoveToAttribute("font-weight"))
            {
                m_font_weight = xmlReader.GetAttribute("font-weight");
            }

            if (xmlReader.MoveToAttribute("text-decoration"))
            {
                m_text_decoration = xmlReader.GetAttribute("text-decoration");
            }

            if (xmlReader.MoveToAttribute("text-case"))
            {
                m_text_case = xmlReader.GetAttribute("text-case");
            }

            if (xmlReader.MoveToAttribute("shadow"))
            {
                m_shadow = xmlReader.GetAttribute("shadow");
            }

            if (xmlReader.MoveToAttribute("expand"))
            {
                m_expand = xmlReader.GetAttribute("expand");
            }

            // Skip passes the whole FontStyle element, children included, whether the reader is on
            // an attribute node or on the element. This leaves the reader on the next sibling, as
            // the TextObjectStyle loop needs.
            xmlReader.Skip();
        }

        internal override bool generateMapbasic(StringBuilder sb)
        {
            uint fontColor = 0;
            uint haloColor = 0;
            UInt32 styleFlag = 0;
            // The default is 10 points. A size is used only when the unit is exactly
            // "teltatro:length pt".
            short  size = 10;

            // Each matching attribute sets one bit; for example, bold plus shadow gives 1 | 32 =
            // 33. Every value must match exactly, case included.
            if (m_font_weight.Equals("bold"))
                styleFlag |= 1;
            if (m_font_style.Equals("italic"))
                styleFlag |= (UInt32)FontFaceStyle.Italic;
            if (m_text_decoration.Equals("underline"))
                styleFlag |= (UInt32)TextDecoration.Underline;
            if (m_shadow.Equals("true"))
                styleFlag |= 32;
            if (m_effect_type.Equals("halo"))
                styleFlag |= (UInt32)TextEffect.Halo;
            if (m_text_case.Equals("upper"))
                styleFlag |= (UInt32)TextCase.AllCaps;
            if (m_expand.Equals("true"))
                styleFlag |= 1024;


            // Math.Round rounds midpoints to even by default, so "10.5" gives 10 and "11.5" gives
            // 12. A size given in any other unit is ignored.
            if (m_size_unit.Equals("teltatro:length pt") && m_size.Length > 0)
            {
                // A fractional size such as "9.5" is rounded to whole points.
                size = (short)Math.Round(XmlFormatter.XmlStringToDouble(m_size));
            }

            if (m_stroke.StartsWith(MwsAbstractStyle.RgbStr))
                fontColor = ConvertRGBToNumber(m_stroke);

            if (m_effect.StartsWith(MwsAbstractStyle.RgbStr))
                haloColor = ConvertRGBToNumber(m_effect);

            // Font ("Arial", 524289, 9, RGB (48, 0, 0), RGB (55, 255, 255))
            sb.Append("Font (");
            // The family is quoted and its embedded quotes are doubled. A missing family becomes
            // an empty literal "".
            sb.Append(QuoteString(m_family));  // font family
            sb.Append(",");
            sb.Append(styleFlag);   // style flags
            sb.Append(",");
            sb.Append(size);    // font size
            sb.Append(",");
            sb.Append(fontColor);    // font color
            
            // The trailing colour is left out only when effect-type is exactly "none". When
            // effect-type is absent, the colour is still written, as 0 if the effect is not rgb.
            if (!m_effect_type.Equals("none"))
            {
                // halo color
                sb.Append(",");
                sb.Append(haloColor);   
            }

            sb.Append(")");

            return true;
        }

        /// <summary>
        /// Wraps a value in a MapBasic string literal, doubling embedded quotes.
        /// </summary>
        private static string QuoteString(string value)
        {
            return "\"" + (value ?? "").Replace("\"", "\"\"") + "\"";
        }
    }

    /// <summary>
    /// Represents MwsRasterStyle
    /// </summary>
    internal class MwsRasterStyle : MwsAbstractStyle
    {
        public string m_contrast = "";
        public string m_brightness = "";
        public string m_opacity = "";
        public string m_grayscale = "";
        public string m_transparent = "";
        public string m_transparent_color = "";

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="xmlReader">xml node</param>
        internal MwsRasterStyle(XmlReader xmlReader)
        {
            readXml(xmlReader);
        }

        /// <summary>
        /// Read MWS XML
        /// </summary>
        /// <param name="xmlReader">XmlReader</param>
        private void readXml(XmlReader xmlReader)
        {
            // The reader must be on the RasterStyle element; only its attributes are read, and the
            // Skip at the end passes the whole element.
            if (xmlReader.MoveToAttribute("contrast"))
            {
                m_contrast = xmlReader.GetAttribute("contrast");
            }

            if (xmlReader.MoveToAttribute("brightness"))
            {
                m_brightness = xmlReader.GetAttribute("brightness");
            }

            if (xmlReader.MoveToAttribute("opacity"))
            {
                m_opacity = xmlReader.GetAttribute("opacity");
            }

            if (xmlReader.MoveToAttribute("grayscale"))
            {
                m_grayscale = xmlReader.GetAttribute("grayscale");
            }

            if (xmlReader.MoveToAttribute("transparent"))
            {
                m_transparent = xmlReader.GetAttribute("transparent");
            }

            if (xmlReader.MoveToAttribute("transparent-color"))
            {
                m_transparent_color = xmlReader.GetAttribute("transparent-color");
            }

            xmlReader.Skip();
        }

        internal override bool generateMapbasic(StringBuilder sb)
        {
            // For Raster style
            // Set Map RasterStyle
            //    Contrast [1 ..200]
            //    Brightness [1 .. 200]
            //    Alpha [0 .. 255]
            //    Grayscale [“on” | “off”]
            //    Transparency [“on” | “off”] 
            //    Color [< Red >][< Green >][< Blue >] | [< Color >]
            double alpha = 0;
            // The transparent colour defaults to 0 and is written whether or not transparency is
            // on.
            UInt32 transparentColor = 0;  
            double contrast = 50;
            double brightness = 50;
            string transparency = "off";
            string grayscale = "off";

            // Contrast and brightness are fractions scaled to percent: "0.75" gives 75, and a
            // missing attribute keeps 50.
            if (m_contrast.Length > 0)
            {
                contrast = (XmlFormatter.XmlStringToDouble(m_contrast) * 100);
            }

            if (m_brightness.Length > 0)
            {
                brightness = (XmlFormatter.XmlStringToDouble(m_brightness) * 100);
            }

            if (m_opacity.Length > 0)
            {
                // Opacity from 0 to 1 maps onto 0 to 255; for example, "0.5" gives 127.5, which is
                // formatted as a double, not rounded.
                alpha = (XmlFormatter.XmlStringToDouble(m_opacity) * 255);
            }

            if (m_transparent_color.StartsWith(MwsAbstractStyle.RgbStr))
                transparentColor = ConvertRGBToNumber(m_transparent_color);


            // Only the exact string "true" switches transparency or grayscale on; "True" or "1"
            // leaves it off.
            if (m_transparent.Equals("true"))
                transparency = "on";

            if (m_grayscale.Equals("true"))
                grayscale = "on";



            // The result is space-separated keyword/value pairs: contrast, brightness, alpha,
            // grayscale, transparency and color, in that order. The final color value has no
            // trailing space.
            sb.Append("contrast " + MapBasicFormatter.DoubleToMBString(contrast) + " ");

            sb.Append("brightness " + MapBasicFormatter.DoubleToMBString(brightness) + " ");

            sb.Append("alpha " + MapBasicFormatter.DoubleToMBString(alpha) + " ");

            sb.Append("grayscale " + grayscale + " ");

            sb.Append("transparency " + transparency + " ");

            sb.Append("color " + transparentColor);

            return true;
        }
    }

    /// <summary>
    /// MwsGridStyle
    /// </summary>
    internal class MwsGridStyle : MwsAbstractStyle
    {
        public string m_contrast = "";
        public string m_brightness = "";
        public string m_opacity = "";
        public string m_grayscale = "";

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="xmlReader">XML string</param>
        internal MwsGridStyle(XmlReader xmlReader)
        {
            readXml(xmlReader);
        }

        /// <summary>
        /// read XML for MwsGridStyle
        /// </summary>
        /// <param name="xmlReader">XML  string</param>
        private void readXml(XmlReader xmlReader)
        {
            // The reader must be on the GridStyle element; the same attribute-then-Skip pattern as
            // RasterStyle applies.
            if (xmlReader.MoveToAttribute("contrast"))
            {
                m_contrast = xmlReader.GetAttribute("contrast");
            }

            if (xmlReader.MoveToAttribute("brightness"))
            {
                m_brightness = xmlReader.GetAttribute("brightness");
            }

            if (xmlReader.MoveToAttribute("opacity"))
            {
                m_opacity = xmlReader.GetAttribute("opacity");
            }

            if (xmlReader.MoveToAttribute("grayscale"))
            {
                m_grayscale = xmlReader.GetAttribute("grayscale");
            }

            xmlReader.Skip();
        }

        internal override bool generateMapbasic(StringBuilder sb)
        {
            // Grayscale is "on" only when the attribute is exactly "true".
            string grayscale = "off";

            // As for the raster style, a missing attribute gives contrast and brightness 50 and
            // alpha 0.
            Double contrast = m_contrast.Length > 0 ? XmlFormatter.XmlStringToDouble(m_contrast) * 100 : 50;
            Double brightness = m_brightness.Length > 0 ? XmlFormatter.XmlStringToDouble(m_brightness) * 100 : 50;
            // For example, opacity "0.4" gives alpha 102, and contrast "1.2" gives 120.
            Double alpha = m_opacity.Length > 0 ? XmlFormatter.XmlStringToDouble(m_opacity) * 255 : 0;

            if (m_grayscale.Equals("true"))
                grayscale = "on";  
            sb.Append("contrast " + MapBasicFormatter.DoubleToMBString(contrast) + " ");

            sb.Append("brightness " + MapBasicFormatter.DoubleToMBString(brightness) + " ");

            sb.Append("alpha " + MapBasicFormatter.DoubleToMBString(alpha) + " ");

            // The output ends with a trailing space and, unlike the raster style, writes no
            // transparency or colour.
            sb.Append("grayscale " + grayscale + " ");
            return true;
        }
    }


    /// <summary>
    /// Represents MwsTextObjectStyle
    /// </summary>
    internal class MwsTextObjectStyle : MwsAbstractStyle
    {
        /// <summary>
        /// Holds the last FontStyle child read; generateMapbasic depends on it having been set.
        /// </summary>
        private MwsFontStyle m_FontStyle;


        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="xmlReader">xml reader</param>
        internal MwsTextObjectStyle(XmlReader xmlReader)
        {
            readXml(xmlReader);
        }

        /// <summary>
        /// Read MWS XML
        /// </summary>
        /// <param name="xmlReader">XmlReader</param>
        private void readXml(XmlReader xmlReader)
        {
            // The FontStyle child is read; any other child is skipped.
            xmlReader.ReadStartElement("TeltatroTextObjectStyle", MwsConstants.MWSSCHEMA);

            // IsStartElement is false on the TeltatroTextObjectStyle end tag, which ends the loop.
            // Each branch moves past exactly one child, so the loop always advances.
            while (xmlReader.IsStartElement())
            {
                if ("FontStyle".Equals(xmlReader.Name))
                {
                    // A later FontStyle child replaces an earlier one.
                    m_FontStyle = new MwsFontStyle(xmlReader);
                }
                else
                {
                    xmlReader.Skip();
                }
            }

            xmlReader.ReadEndElement();  // ReadEndElement("TeltatroTextObjectStyle")
        }

        internal override bool generateMapbasic(StringBuilder sb)
        {
            // Only the font clause is written; the wrapper adds no text of its own.
            m_FontStyle.generateMapbasic(sb);
            return true;
        }
    }


    /// <summary>
    /// Represents MwsCompositeStyle
    /// </summary>
    internal class MwsCompositeStyle : MwsAbstractStyle
    {
        /// <summary>
        /// Holds the child styles in document order; generateMapbasic writes them in the same
        /// order.
        /// </summary>
        private readonly List<MwsAbstractStyle> m_sList = new List<MwsAbstractStyle>();

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="xmlReader">xml string</param>
        internal MwsCompositeStyle(XmlReader xmlReader)
        {
            readXml(xmlReader);
        }

        /// <summary>
        /// read XML for MwsCompositeStyle
        /// </summary>
        /// <param name="xmlReader">XML  string</param>
        private void readXml(XmlReader xmlReader)
        {
            xmlReader.ReadStartElement("CompositeStyle", MwsConstants.MWSSCHEMA);

            // As in TextObjectStyle, each branch consumes one whole child, so the loop stops on
            // the CompositeStyle end tag.
            while (xmlReader.IsStartElement())
            {
                if ("PointStyle".Equals(xmlReader.Name))
                {
                    m_sList.Add(new MwsPointStyle(xmlReader));
                }
                else if ("LineStyle".Equals(xmlReader.Name))
                {
                    // This is built without the pen flag, so a LineStyle here is written as Line
                    // (...), while one inside an AreaStyle becomes Pen (...).
                    m_sList.Add(new MwsLineStyle(xmlReader));
                }
                else if ("AreaStyle".Equals(xmlReader.Name))
                {
                    m_sList.Add(new MwsAreaStyle(xmlReader));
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
                else
                {
                    // Any other element name is passed over whole and adds nothing to the list.
                    xmlReader.Skip();
                }
            }

            xmlReader.ReadEndElement();  // ReadEndElement("CompositeStyle"
        }

        internal override bool generateMapbasic(StringBuilder sb)
        {
            foreach (MwsAbstractStyle style in m_sList)
            {
                // Each clause is followed by one space, so a point style and an area style give
                // Symbol (...) Pen (...) Brush (...) with a trailing space. An empty
                // CompositeStyle appends nothing.
                style.generateMapbasic(sb);
                sb.Append(" ");
            }

            return true;
        }
    }
}
