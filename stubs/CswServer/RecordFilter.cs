// Stands in for an OGC catalog server (CSW 2.0.2): evaluates the ogc:Filter (Filter Encoding 1.1)
// and ogc:SortBy of a request against the Dublin Core csw:Records it serves.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace CswServer
{
    internal static class RecordFilter
    {
        private static readonly XNamespace Ogc = "http://www.opengis.net/ogc";
        private static readonly XNamespace Gml = "http://www.opengis.net/gml";
        private static readonly XNamespace Ows = "http://www.opengis.net/ows";

        /// <summary>
        /// True when the record meets the operator held by an ogc:Filter (an empty filter meets all).
        /// </summary>
        public static bool Matches(XElement filter, XElement record)
        {
            return filter.Elements().All(op => Evaluate(op, record));
        }

        /// <summary>
        /// Orders the records by each ogc:SortProperty in turn, ascending; dates and numbers compare
        /// by value.
        /// </summary>
        public static IEnumerable<XElement> Sort(IEnumerable<XElement> records, XElement sortBy)
        {
            IOrderedEnumerable<XElement> ordered = null;
            IComparer<string> comparer = Comparer<string>.Create((a, b) => Compare(a, b, false));
            // ogc:SortOrder is never read, so DESC still sorts ascending, unlike Filter Encoding
            // 1.1, where DESC sorts descending.
            foreach (XElement property in sortBy == null ? Enumerable.Empty<XElement>() : sortBy.Elements(Ogc + "SortProperty"))
            {
                string name = (string)property.Element(Ogc + "PropertyName") ?? "";
                Func<XElement, string> key = r => Values(r, name).FirstOrDefault() ?? "";
                ordered = ordered == null ? records.OrderBy(key, comparer) : ordered.ThenBy(key, comparer);
            }
            return ordered ?? records;
        }

        private static bool Evaluate(XElement op, XElement record)
        {
            if (op.Name.Namespace != Ogc)
                throw new CswException("InvalidParameterValue", "Constraint", "Unknown filter element " + op.Name);

            bool matchCase = (string)op.Attribute("matchCase") != "false";
            switch (op.Name.LocalName)
            {
                case "And":
                    return op.Elements().All(e => Evaluate(e, record));
                case "Or":
                    return op.Elements().Any(e => Evaluate(e, record));
                case "Not":
                    return !op.Elements().Take(1).All(e => Evaluate(e, record));
                case "PropertyIsEqualTo":
                    return Compare(op, record, matchCase, c => c == 0);
                case "PropertyIsNotEqualTo":
                    return Compare(op, record, matchCase, c => c != 0);
                case "PropertyIsLessThan":
                    return Compare(op, record, matchCase, c => c < 0);
                case "PropertyIsGreaterThan":
                    return Compare(op, record, matchCase, c => c > 0);
                case "PropertyIsLessThanOrEqualTo":
                    return Compare(op, record, matchCase, c => c <= 0);
                case "PropertyIsGreaterThanOrEqualTo":
                    return Compare(op, record, matchCase, c => c >= 0);
                case "PropertyIsLike":
                    return IsLike(op, record);
                case "BBOX":
                    return IsInBox(op, record);
                default:
                    // Other Filter Encoding 1.1 operators, such as PropertyIsNull,
                    // PropertyIsBetween and the spatial operators other than BBOX, are refused
                    // here.
                    throw new CswException("InvalidParameterValue", "Constraint", "Unsupported filter operator " + op.Name.LocalName);
            }
        }

        // A property with several values (e.g. dc:subject) meets the test when one of them does.
        private static bool Compare(XElement op, XElement record, bool matchCase, Func<int, bool> test)
        {
            List<XElement> operands = op.Elements().ToList();
            if (operands.Count != 2)
                throw new CswException("InvalidParameterValue", "Constraint", op.Name.LocalName + " needs two expressions");
            List<string> right = Expression(operands[1], record);
            return Expression(operands[0], record).Any(l => right.Any(r => test(Compare(l, r, matchCase))));
        }

        private static int Compare(string a, string b, bool matchCase)
        {
            double x, y;
            DateTime d, e;
            DateTimeStyles utc = DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal;
            if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x) &&
                double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                return x.CompareTo(y);
            if (DateTime.TryParse(a, CultureInfo.InvariantCulture, utc, out d) &&
                DateTime.TryParse(b, CultureInfo.InvariantCulture, utc, out e))
                return d.CompareTo(e);
            return string.Compare(a, b, matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }

        private static List<string> Expression(XElement expression, XElement record)
        {
            if (expression.Name == Ogc + "PropertyName")
                return Values(record, expression.Value).ToList();
            if (expression.Name == Ogc + "Literal")
                return new List<string> { expression.Value.Trim() };
            // Arithmetic expressions (Add, Sub, Mul, Div) and Function, which Filter Encoding 1.1
            // defines, are refused in this stub.
            throw new CswException("InvalidParameterValue", "Constraint", "Unsupported expression " + expression.Name.LocalName);
        }

        /// <summary>
        /// The values of a queryable in a record, found by local name whatever its prefix
        /// (dc:title, Title, apiso:Title); AnyText is every text of the record.
        /// </summary>
        private static IEnumerable<string> Values(XElement record, string propertyName)
        {
            string name = propertyName.Trim();
            name = name.Substring(name.LastIndexOfAny(new[] { ':', '/' }) + 1);
            if (name.Equals("AnyText", StringComparison.OrdinalIgnoreCase))
                return record.Descendants().Where(e => !e.HasElements).Select(e => e.Value.Trim());
            if (name.Equals("RevisionDate", StringComparison.OrdinalIgnoreCase))
                name = "modified";
            return record.Elements().Where(e => e.Name.LocalName.Equals(name, StringComparison.OrdinalIgnoreCase))
                .Select(e => e.Value.Trim());
        }

        private static bool IsLike(XElement op, XElement record)
        {
            string wildCard = (string)op.Attribute("wildCard") ?? "*";
            string singleChar = (string)op.Attribute("singleChar") ?? "?";
            string escape = (string)op.Attribute("escapeChar") ?? (string)op.Attribute("escape") ?? "\\";
            string pattern = (string)op.Element(Ogc + "Literal") ?? "";

            StringBuilder regex = new StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                string c = pattern[i].ToString();
                if (c == escape && i + 1 < pattern.Length)
                    regex.Append(Regex.Escape(pattern[++i].ToString()));
                else if (c == wildCard)
                    regex.Append(".*");
                else if (c == singleChar)
                    regex.Append('.');
                else
                    regex.Append(Regex.Escape(c));
            }
            RegexOptions options = RegexOptions.Singleline;
            if ((string)op.Attribute("matchCase") != "true")
                options |= RegexOptions.IgnoreCase;
            Regex like = new Regex(regex.Append('$').ToString(), options);

            XElement property = op.Element(Ogc + "PropertyName");
            if (property == null)
                throw new CswException("MissingParameterValue", "PropertyName", "PropertyIsLike needs a PropertyName");
            return Values(record, property.Value).Any(v => like.IsMatch(v));
        }

        // Boxes are {minX, minY, maxX, maxY} in longitude/latitude, as the records hold them.
        private static bool IsInBox(XElement op, XElement record)
        {
            XElement geometry = op.Elements().FirstOrDefault(e => e.Name.Namespace == Gml);
            if (geometry == null)
                throw new CswException("MissingParameterValue", "BBOX", "BBOX needs a gml:Envelope");
            double[] box = Bounds(geometry.Descendants().Where(e => !e.HasElements).Select(e => e.Value.Trim()).ToList());
            if (box == null)
                throw new CswException("InvalidParameterValue", "BBOX", "The envelope has no two corners");

            XElement own = record.Element(Ows + "WGS84BoundingBox") ?? record.Element(Ows + "BoundingBox");
            if (own == null)
                return false;
            double[] recordBox = Bounds(own.Elements().Select(e => e.Value.Trim()).ToList());
            return recordBox != null && recordBox[0] <= box[2] && recordBox[2] >= box[0] && recordBox[1] <= box[3] && recordBox[3] >= box[1];
        }

        // Points come as "x y" (corners).
        private static double[] Bounds(List<string> texts)
        {
            List<double[]> points = new List<double[]>();
            foreach (string text in texts)
            {
                string[] xy = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (xy.Length >= 2)
                    points.Add(new[] { Number(xy[0]), Number(xy[1]) });
            }
            if (points.Count < 2)
                return null;
            return new[] { points.Min(p => p[0]), points.Min(p => p[1]), points.Max(p => p[0]), points.Max(p => p[1]) };
        }

        private static double Number(string text)
        {
            double value;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                throw new CswException("InvalidParameterValue", "BBOX", "Not a coordinate: " + text);
            return value;
        }
    }
}
