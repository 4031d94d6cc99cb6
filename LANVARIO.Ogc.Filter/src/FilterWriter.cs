/*
 * Turns a tree of filter objects into OGC Filter XML on an XmlWriter the caller supplies.
 * Write(IFilter) switches on FilterType and casts to the matching overload, and each overload
 * checks its arguments, opens an element in the OGC namespace, writes its children and closes it.
 * Logical operators recurse back through Write(IFilter), comparison and arithmetic operators send
 * their operands through WriteExpression, and spatial operators write a PropertyName followed by a
 * geometry that publishes its own GML. No state is kept between calls, so the writer's current
 * position alone decides where the elements land.
 */
using System;
using System.Collections;
using System.Xml;
using System.Text;

namespace LANVARIO.Ogc.Filter
{
    /// <summary>
    /// All members are static and the private constructor blocks instances, so the class only
    /// groups the writing routines.
    /// </summary>
    public sealed class FilterWriter
    {
        #region Constants
        // Constants used by writer.
        private const String OGC_NAMESPACE_URI = "http://www.opengis.net/ogc";
        private const int ELLIPSE_RESOLUTION = 30;
        #endregion

        private FilterWriter()
        {
        }

        #region Write methods for Filter representations
        //========================================================================================
        // Write Filter methods
        // Output as described in the OGC WFS version 1.1.0 specification
        public static void Write(IFilter filter, XmlWriter w)
        {
            // Here the writer is checked before the filter, unlike in the typed overloads, so when
            // both are null the exception names w.
            if (null == w)
                throw (new ArgumentNullException("w"));

            if (null == filter)
                throw (new ArgumentNullException("filter"));

            // Each cast trusts FilterType to match the runtime class. A filter that reports a type
            // it does not implement fails with InvalidCastException before anything is written.
            switch (filter.FilterType)
            {
                case FilterType.BBOX :
                    Write((BBOX)filter, w);
                    break;
                case FilterType.Contains :
                    Write((Contains)filter, w);
                    break;
                case FilterType.Crosses :
                    Write((Crosses)filter, w);
                    break;
                case FilterType.Disjoint :
                    Write((Disjoint)filter, w);
                    break;
                case FilterType.Equals :
                    Write((Equals)filter, w);
                    break;
                case FilterType.Intersects :
                    Write((Intersects)filter, w);
                    break;
                case FilterType.Overlaps :
                    Write((Overlaps)filter, w);
                    break;
                case FilterType.Touches :
                    Write((Touches)filter, w);
                    break;
                case FilterType.Within :
                    Write((Within)filter, w);
                    break;
                case FilterType.PropertyIsBetween:
                    Write((PropertyIsBetween)filter, w);
                    break;
                case FilterType.PropertyIsEqualTo :
                    Write((PropertyIsEqualTo)filter, w);
                    break;
                case FilterType.PropertyIsGreaterThan:
                    Write((PropertyIsGreaterThan)filter, w);
                    break;
                case FilterType.PropertyIsGreaterThanOrEqualTo :
                    Write((PropertyIsGreaterThanOrEqualTo)filter, w);
                    break;
                case FilterType.PropertyIsLessThan:
                    Write((PropertyIsLessThan)filter, w);
                    break;
                case FilterType.PropertyIsLessThanOrEqualTo :
                    Write((PropertyIsLessThanOrEqualTo)filter, w);
                    break;
                case FilterType.PropertyIsLike:
                    Write((PropertyIsLike)filter, w);
                    break;
                case FilterType.PropertyIsNotEqualTo :
                    Write((PropertyIsNotEqualTo)filter, w);
                    break;
                case FilterType.PropertyIsNull:
                    Write((PropertyIsNull)filter, w);
                    break;
                case FilterType.And :
                    Write((And)filter, w);
                    break;
                case FilterType.Or :
                    Write((Or)filter, w);
                    break;
                case FilterType.Not :
                    Write((Not)filter, w);
                    break;
                // Feature id filters are refused here. Ids are written through Write(IList) or
                // WriteFeatureId instead, which emit bare FeatureId elements.
                case FilterType.FeatureId :
                    // NOTE: currently not supporting FeatureID filters. Throw an exception.
                    throw Unsupported(filter);
                default :
                    // Any FilterType without a case ends here, including expression types such as
                    // Literal passed as a top-level filter.
                    throw Unsupported(filter);
            }
        }

        /// <summary>
        /// Kept out of Write so that writing a filter does not load the WPF string resources,
        /// which are not there on every runtime.
        /// </summary>
        private static NotSupportedException Unsupported(IFilter filter)
        {
            // The resource text is used as a format string with the filter type as argument 0. If
            // the key cannot be found, GetString returns its error text, which holds no
            // placeholder, so the message then leaves out the type.
            return new NotSupportedException(String.Format(ResourceManager.GetString("FilterWriter.UnsupportedFilter"), filter.FilterType));
        }

        //----------------------------------------------------------------------------------------
        // Write Filter subroutines
        public static void Write(BBOX BBox, XmlWriter w)
        {
            // Each typed overload checks its own subject before the writer, so when both are null
            // the exception names the subject.
            if (null == BBox)
                throw (new ArgumentNullException("BBox"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            // The children come in the order PropertyName, then geometry. A null PropertyName is
            // skipped silently, so the element may hold only the geometry, such as an envelope
            // from GmlEnvelope.
            w.WriteStartElement("BBOX", OGC_NAMESPACE_URI);
            WritePropertyName(BBox.PropertyName, w);
            BBox.Geometry.PublishGml(w);
            w.WriteEndElement();
        }

        public static void Write(Contains contains, XmlWriter w)
        {
            if (null == contains)
                throw (new ArgumentNullException("contains"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("Contains", OGC_NAMESPACE_URI);
            WritePropertyName(contains.PropertyName, w);
            // The geometry goes through Write(IGeometryPublisher), which rejects null with
            // ArgumentNullException after the Contains start tag is already written, leaving that
            // element open in the writer.
            Write(contains.Geometry, w);
            w.WriteEndElement();
        }

        public static void Write(Crosses crosses, XmlWriter w)
        {
            if (null == crosses)
                throw (new ArgumentNullException("crosses"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("Crosses", OGC_NAMESPACE_URI);
            // Calling Write(PropertyName) directly gives the same output as the WritePropertyName
            // used by the sibling operators, since that method only forwards here.
            Write(crosses.PropertyName, w);
            Write(crosses.Geometry, w);
            w.WriteEndElement();
        }

        public static void Write(Equals equals, XmlWriter w)
        {
            if (null == equals)
                throw (new ArgumentNullException("equals"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("Equals", OGC_NAMESPACE_URI);
            WritePropertyName(equals.PropertyName, w);
            Write(equals.Geometry, w);
            w.WriteEndElement();
        }

        public static void Write(Disjoint disjoint, XmlWriter w)
        {
            if (null == disjoint)
                throw (new ArgumentNullException("disjoint"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("Disjoint", OGC_NAMESPACE_URI);
            WritePropertyName(disjoint.PropertyName, w);
            Write(disjoint.Geometry, w);
            w.WriteEndElement();
        }

        public static void Write(Intersects intersects, XmlWriter w)
        {
            if (null == intersects)
                throw (new ArgumentNullException("intersects"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("Intersects", OGC_NAMESPACE_URI);
            WritePropertyName(intersects.PropertyName, w);
            Write(intersects.Geometry, w);
            w.WriteEndElement();
        }

        public static void Write(Overlaps overlaps, XmlWriter w)
        {
            if (null == overlaps)
                throw (new ArgumentNullException("overlaps"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("Overlaps", OGC_NAMESPACE_URI);
            WritePropertyName(overlaps.PropertyName, w);
            Write(overlaps.Geometry, w);
            w.WriteEndElement();
        }

        public static void Write(Touches touches, XmlWriter w)
        {
            if (null == touches)
                throw (new ArgumentNullException("touches"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("Touches", OGC_NAMESPACE_URI);
            WritePropertyName(touches.PropertyName, w);
            Write(touches.Geometry, w);
            w.WriteEndElement();
        }

        public static void Write(Within within, XmlWriter w)
        {
            if (null == within)
                throw (new ArgumentNullException("within"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("Within", OGC_NAMESPACE_URI);
            WritePropertyName(within.PropertyName, w);
            Write(within.Geometry, w);
            w.WriteEndElement();
        }

        public static void Write(IGeometryPublisher geometry, XmlWriter w)
        {
            if (null == geometry)
                throw (new ArgumentNullException("geometry"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            // The geometry object alone decides which GML element and coordinates are written.
            geometry.PublishGml(w);
        }

        public static void Write(PropertyIsBetween propertyIsBetween, XmlWriter w)
        {
            if (null == propertyIsBetween)
                throw (new ArgumentNullException("propertyIsBetween"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            // The output is the tested expression, then LowerBoundary, then UpperBoundary, each
            // boundary wrapping one expression. A null boundary throws from its helper after the
            // earlier children were written, so the writer holds a partial, unclosed element.
            w.WriteStartElement("PropertyIsBetween", OGC_NAMESPACE_URI);
            WriteExpression(propertyIsBetween.Expression, w);
            WriteLowerBoundary(propertyIsBetween.LowerBoundary, w);
            WriteUpperBoundary(propertyIsBetween.UpperBoundary, w);
            w.WriteEndElement();
        }

        public static void Write(PropertyIsEqualTo propertyIsEqualTo, XmlWriter w)
        {
            if (null == propertyIsEqualTo)
                throw (new ArgumentNullException("propertyIsEqualTo"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            // The two expressions keep their order and each is dispatched by WriteExpression. A
            // PropertyName and a Literal of 5 yield a PropertyName element followed by a Literal
            // element with the text 5.
            w.WriteStartElement("PropertyIsEqualTo", OGC_NAMESPACE_URI);
            WriteExpression(propertyIsEqualTo.Expression1, w);
            WriteExpression(propertyIsEqualTo.Expression2, w);
            w.WriteEndElement();
        }

        public static void Write(PropertyIsGreaterThan propertyIsGreaterThan, XmlWriter w)
        {
            if (null == propertyIsGreaterThan)
                throw (new ArgumentNullException("propertyIsGreaterThan"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("PropertyIsGreaterThan", OGC_NAMESPACE_URI);
            WriteExpression(propertyIsGreaterThan.Expression1, w);
            WriteExpression(propertyIsGreaterThan.Expression2, w);
            w.WriteEndElement();
        }

        public static void Write(PropertyIsGreaterThanOrEqualTo propertyIsGreaterThanOrEqualTo, XmlWriter w)
        {
            if (null == propertyIsGreaterThanOrEqualTo)
                throw (new ArgumentNullException("propertyIsGreaterThanOrEqualTo"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("PropertyIsGreaterThanOrEqualTo", OGC_NAMESPACE_URI);
            WriteExpression(propertyIsGreaterThanOrEqualTo.Expression1, w);
            WriteExpression(propertyIsGreaterThanOrEqualTo.Expression2, w);
            w.WriteEndElement();
        }

        public static void Write(PropertyIsLessThan propertyIsLessThan, XmlWriter w)
        {
            if (null == propertyIsLessThan)
                throw (new ArgumentNullException("propertyIsLessThan"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("PropertyIsLessThan", OGC_NAMESPACE_URI);
            WriteExpression(propertyIsLessThan.Expression1, w);
            WriteExpression(propertyIsLessThan.Expression2, w);
            w.WriteEndElement();
        }

        public static void Write(PropertyIsLessThanOrEqualTo propertyIsLessThanOrEqualTo, XmlWriter w)
        {
            if (null == propertyIsLessThanOrEqualTo)
                throw (new ArgumentNullException("propertyIsLessThanOrEqualTo"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("PropertyIsLessThanOrEqualTo", OGC_NAMESPACE_URI);
            WriteExpression(propertyIsLessThanOrEqualTo.Expression1, w);
            WriteExpression(propertyIsLessThanOrEqualTo.Expression2, w);
            w.WriteEndElement();
        }

        public static void Write(PropertyIsLike propertyIsLike, XmlWriter w)
        {
            if (null == propertyIsLike)
                throw (new ArgumentNullException("propertyIsLike"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("PropertyIsLike", OGC_NAMESPACE_URI);
            // The attributes must follow the start tag directly, before PropertyName and Literal
            // are written as children, since XmlWriter cannot add attributes once content has
            // started.
            w.WriteAttributeString("wildCard", propertyIsLike.WildCard);
            w.WriteAttributeString("singleChar", propertyIsLike.SingleChar);
            w.WriteAttributeString("escapeChar", propertyIsLike.Escape);
            // Both children are written by their typed overloads rather than WriteExpression, so
            // the pattern must be a Literal. A null PropertyName writes nothing, while a null
            // Literal throws ArgumentNullException.
            Write(propertyIsLike.PropertyName, w);
            Write(propertyIsLike.Literal, w);
            w.WriteEndElement();
        }

        public static void Write(PropertyIsNotEqualTo propertyIsNotEqualTo, XmlWriter w)
        {
            if (null == propertyIsNotEqualTo)
                throw (new ArgumentNullException("propertyIsNotEqualTo"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("PropertyIsNotEqualTo", OGC_NAMESPACE_URI);
            WriteExpression(propertyIsNotEqualTo.Expression1, w);
            WriteExpression(propertyIsNotEqualTo.Expression2, w);
            w.WriteEndElement();
        }

        public static void Write(PropertyIsNull propertyIsNull, XmlWriter w)
        {
            if (null == propertyIsNull)
                throw (new ArgumentNullException("propertyIsNull"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("PropertyIsNull", OGC_NAMESPACE_URI);
            // The property name is used when present and the Literal only otherwise. If both are
            // null, Write(Literal) throws with the PropertyIsNull element already open.
            if (null != propertyIsNull.PropertyName)
                Write(propertyIsNull.PropertyName, w);
            else
                Write(propertyIsNull.Literal, w);
            w.WriteEndElement();
        }

        public static void Write(And and, XmlWriter w)
        {
            if (null == and)
                throw (new ArgumentNullException("and"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("And", OGC_NAMESPACE_URI);
            // Operands go back through Write(IFilter), so any filter kind may nest, for example an
            // Or inside an And. An empty Operands collection leaves an empty And element.
            foreach (IFilter filter in and.Operands)
                Write(filter, w);
            w.WriteEndElement();
        }

        public static void Write(Or or, XmlWriter w)
        {
            if (null == or)
                throw (new ArgumentNullException("or"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("Or", OGC_NAMESPACE_URI);
            // This uses the same recursion as And. With one operand, the element simply wraps that
            // filter.
            foreach (IFilter filter in or.Operands)
                Write(filter, w);
            w.WriteEndElement();
        }

        public static void Write(Not not, XmlWriter w)
        {
            if (null == not)
                throw (new ArgumentNullException("not"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("Not", OGC_NAMESPACE_URI);
            // Not wraps exactly one operand, passed through the same dispatch as the top-level
            // call.
            Write(not.Operand, w);
            w.WriteEndElement();
        }

        public static void Write(IList fids, XmlWriter w)
        {
            if (null == fids)
                throw (new ArgumentNullException("fids"));

            // An empty list is rejected before the writer is checked. The message given is the key
            // text itself, not a looked-up resource.
            if (0 == fids.Count)
                throw (new ArgumentOutOfRangeException("fids", "LANVARIO.Ogc.Filter.ListTooSmall"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            // Each element is cast to String, so a non-string element throws InvalidCastException
            // and a null one throws from WriteFeatureId, and ids already written stay in the
            // output. No wrapping element is added, so the ids land as siblings in whatever
            // element is open.
            foreach (String fid in fids)
                WriteFeatureId(fid, w);
        }

        public static void WriteFeatureId(String fid, XmlWriter w)
        {
            if (null == w)
                throw (new ArgumentNullException("w"));

            if (null == fid)
                throw (new ArgumentNullException("fid"));

            w.WriteStartElement("FeatureId", OGC_NAMESPACE_URI);
            // Each id becomes an empty FeatureId element carrying the id in its fid attribute,
            // e.g. fid="roads.7".
            w.WriteAttributeString("fid", fid);
            w.WriteEndElement();
        }
        #endregion

        #region Write methods for Filter subelements
        //========================================================================================
        // Write Filter subelement methods

        private static void WriteLowerBoundary(IFilter lowerBoundary, XmlWriter w)
        {
            if (null == lowerBoundary)
                throw (new ArgumentNullException("lowerBoundary"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            // The boundary holds one expression dispatched through WriteExpression, so only
            // arithmetic operators, literals and property names are accepted inside it.
            w.WriteStartElement("LowerBoundary", OGC_NAMESPACE_URI);
            WriteExpression(lowerBoundary, w);
            w.WriteEndElement();
        }

        private static void WriteUpperBoundary(IFilter upperBoundary, XmlWriter w)
        {
            if (null == upperBoundary)
                throw (new ArgumentNullException("upperBoundary"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("UpperBoundary", OGC_NAMESPACE_URI);
            WriteExpression(upperBoundary, w);
            w.WriteEndElement();
        }
        
        public static void WriteExpression(IFilter expression, XmlWriter w)
        {
            if (null == expression)
                throw (new ArgumentNullException("expression"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            // Only Add, Div, Literal, Mul, PropertyName and Sub count as expressions here. Any
            // other filter type, such as a comparison, throws NotSupportedException whose message
            // is the key string as written.
            switch (expression.FilterType)
            {
                case FilterType.Add :
                    Write((Add)expression, w);
                    break;
                case FilterType.Div :
                    Write((Div)expression, w);
                    break;
                case FilterType.Literal :
                    Write((Literal)expression, w);
                    break;
                case FilterType.Mul :
                    Write((Mul)expression, w);
                    break;
                case FilterType.PropertyName :
                    Write((PropertyName)expression, w);
                    break;
                case FilterType.Sub :
                    Write((Sub)expression, w);
                    break;
                default :
                    throw (new NotSupportedException("LANVARIO.Ogc.Filter.FilterWriter.UnknownExpression"));
            }
        }

        public static void Write(Add add, XmlWriter w)
        {
            if (null == add)
                throw (new ArgumentNullException("add"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            // Operands recurse through WriteExpression, so expressions can nest to any depth. Add
            // of PropertyName a and Mul of Literals 2 and 3 writes Add containing PropertyName,
            // then a Mul containing two Literal elements.
            w.WriteStartElement("Add", OGC_NAMESPACE_URI);
            WriteExpression(add.Expression1, w);
            WriteExpression(add.Expression2, w);
            w.WriteEndElement();
        }

        public static void Write(Div div, XmlWriter w)
        {
            if (null == div)
                throw (new ArgumentNullException("div"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("Div", OGC_NAMESPACE_URI);
            WriteExpression(div.Expression1, w);
            WriteExpression(div.Expression2, w);
            w.WriteEndElement();
        }

        public static void Write(Mul mul, XmlWriter w)
        {
            if (null == mul)
                throw (new ArgumentNullException("mul"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("Mul", OGC_NAMESPACE_URI);
            WriteExpression(mul.Expression1, w);
            WriteExpression(mul.Expression2, w);
            w.WriteEndElement();
        }

        public static void Write(Sub sub, XmlWriter w)
        {
            if (null == sub)
                throw (new ArgumentNullException("sub"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            w.WriteStartElement("Sub", OGC_NAMESPACE_URI);
            WriteExpression(sub.Expression1, w);
            WriteExpression(sub.Expression2, w);
            w.WriteEndElement();
        }

        public static void Write(Literal literal, XmlWriter w)
        {
            if (null == literal)
                throw (new ArgumentNullException("literal"));

            if (null == w)
                throw (new ArgumentNullException("w"));

            // The value is written as the text of a single Literal element, and XmlWriter escapes
            // characters such as < and &.
            w.WriteElementString("Literal", OGC_NAMESPACE_URI, literal.Value);
        }

        public static void Write(PropertyName propertyName, XmlWriter w)
        {
            // A null property name is not an error: nothing is written and the caller's element
            // simply lacks a PropertyName child.
            if (null == propertyName)
                return;

            if (null == w)
                throw (new ArgumentNullException("w"));

            // Name and prefix are copied to locals because the prefix may be replaced by a
            // looked-up or default value before the text is built.
            String name = propertyName.Name;
            String prefix = propertyName.NamespacePrefix;

            // The element is opened before the namespace handling, so the xmlns attribute written
            // below attaches to it.
            w.WriteStartElement("PropertyName", OGC_NAMESPACE_URI);
            if (!String.IsNullOrEmpty(propertyName.Namespace))
            {
                // An empty prefix is first resolved from the writer's namespace scope, so a
                // namespace already bound to a prefix reuses that prefix.
                if (String.IsNullOrEmpty(prefix))
                    prefix = w.LookupPrefix(propertyName.Namespace);

                // With no prefix at all, the namespace is declared under the prefix "ns", so the
                // text is a qualified name. The default namespace would leave an unprefixed name
                // in no namespace, and may already be the OGC namespace of this element.
                if (String.IsNullOrEmpty(prefix))
                   prefix = "ns";
                // The namespace is declared on the PropertyName element itself, even when the
                // prefix came from scope. For example, a Namespace of urn:x with no prefix and
                // none in scope writes xmlns:ns="urn:x" and the text ns:Name.
                w.WriteAttributeString("xmlns", prefix, null, propertyName.Namespace);
            }

            // When no Namespace is set but a prefix is, the prefix is added with no declaration
            // here, so it must already be in scope for readers to resolve it.
            if (!String.IsNullOrEmpty(prefix))
                name = String.Format("{0}:{1}", prefix, name); 

            // The qualified name is written as text content, escaped by the writer.
            w.WriteValue(name);
            w.WriteEndElement();
        }

        public static void WritePropertyName(PropertyName propertyName, XmlWriter w)
        {
            // This only forwards, so it shares the silent skip on a null property name.
            Write(propertyName, w);
        }
        #endregion
    }
}
