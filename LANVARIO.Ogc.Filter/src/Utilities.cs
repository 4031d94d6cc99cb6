using System;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography;
using LANVARIO.Ogc.Filter;

namespace LANVARIO.Ogc.Filter
{
    /// <summary>
    /// In this Utilities class, you can find some useful methods that support the user
    /// to create a OGC Filter Element of type of PropertyIsEqualTo or PropertyIsLike.
    /// Thus, it is possible to specify one or more properties which shoud be used for the
    /// search without using a query.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Returns a "World Wide Web Consortium, Note 15 August 1998, Date and Time
        /// Formats" compliant representation of the passed System.DateTime instance.
        /// </summary>
        ///
        /// <param name="dt">
        /// The System.DateTime instance to represent as a string.
        /// </param>
        ///
        /// <returns>
        /// A compliant xsd:dateTime representation of the passed <paramref name="dt"/>,
        /// or String.Empty if the dt parameter does not have a value.
        /// </returns>
        public static string DateTimeAsIso8601(DateTime? dt)
        {
            // A null date gives an empty string instead of throwing.
            if (!dt.HasValue)
                return string.Empty;
            return DateTimeAsIso8601(dt.Value);
        }

        /// <summary>
        /// Returns a "World Wide Web Consortium, Note 15 August 1998, Date and Time
        /// Formats" compliant representation of the passed System.DateTime instance.
        /// </summary>
        ///
        /// <param name="dt">
        /// The System.DateTime instance to represent as a string.
        /// </param>
        ///
        /// <returns>
        /// A compliant xsd:dateTime representation of the passed <paramref name="dt"/>.
        /// </returns>
        public static string DateTimeAsIso8601(DateTime dt)
        {
            // The "s" sortable pattern gives, for example, "2010-03-05T14:07:09". It carries no
            // offset or fraction, and the Kind of the DateTime is ignored.
            return string.Format("{0:s}", dt);
        }

        #region CreatePropertyXFilter
        /// <summary>
        /// Looks up a namespace by a prefix by using an XmlNamespaceManager.
        /// </summary>
        internal static string lookupNamespace(string prefix, System.Xml.XmlNamespaceManager namespaces)
        {
            // Returns null if either the manager or the prefix is missing, which means the
            // property name ends up with no namespace.
            if (null != namespaces && (!string.IsNullOrEmpty(prefix)))
            {
                return namespaces.LookupNamespace(prefix);
            }
            return null;
        }

        /// <summary>
        /// Creates OGC filter object of type 'PropertyIsLike'.
        /// </summary>
        /// <remarks>
        /// see <see cref="Utilities.ParsePropertyFilterString"/>
        /// </remarks>
        public static IFilter CreatePropertyIsLikeFilter(String value, string propertyName, System.Xml.XmlNamespaceManager namespaces)
        {
            return ParsePropertyFilterString(value, propertyName, FilterType.PropertyIsLike, namespaces);
        }

        /// <summary>
        /// Creates OGC filter object of type 'PropertyIsEqualTo'. The value is compared whole and
        /// not parsed as search text, since identifiers may hold ",", "=" or " AND ".
        /// </summary>
        public static IFilter CreatePropertyIsEqualToFilter(String value, string propertyName, System.Xml.XmlNamespaceManager namespaces)
        {
            return new PropertyIsEqualTo(new PropertyName(null, string.IsNullOrEmpty(propertyName) ? "AnyText" : propertyName), new Literal(value));
        }

        public static String ParsePropertyFilterString_Description()
        {
            return ResourceManager.GetString("Utilities.ParsePropertyNameValueFilterString.Description");
        }

        public static String ParsePropertyValueFilterString_Description()
        {
            return ResourceManager.GetString("Utilities.ParsePropertyValueFilterString.Description");
        }

        /// <summary>
        /// Parses search text into a filter. The whole text is split on " AND " if that appears
        /// anywhere, otherwise on " OR ", so the two operators cannot be mixed in one string. The
        /// separators are case-sensitive and need surrounding spaces. A null propertyString throws
        /// at Trim. Blank text returns null.
        /// </summary>
        public static IFilter ParsePropertyFilterString(string propertyString, string propertyName, FilterType filterType, System.Xml.XmlNamespaceManager namespaces)
        {
            IFilter ret = null;
            List<IFilter> filterList = null;
            if (!string.IsNullOrEmpty(propertyString.Trim()))
            {
                if (string.IsNullOrEmpty(propertyName))
                {
                    // "AnyText" is the default property for any part that does not name its own
                    // property.
                    propertyName = "AnyText";
                }

                filterList = new List<IFilter>();

                if (propertyString.Contains(" AND "))
                {
                    string[] parts = propertyString.Split(new string[] { " AND " }, StringSplitOptions.None);
                    foreach (string s in parts)
                    {
                        IFilter o = ParsePropertyFilterString(s.Trim(), propertyName, filterType, namespaces);
                        // Parts that produce no filter, such as empty text between separators, are
                        // dropped. A single part left is returned alone; none left gives null.
                        if (o != null)
                        {
                            filterList.Add(o);
                        }
                    }

                    if (filterList.Count > 0)
                    {
                        ret = filterList.Count == 1 ? filterList[0] : new And(filterList);
                    }
                }
                else if (propertyString.Contains(" OR "))
                {
                    string[] parts = propertyString.Split(new string[] { " OR " }, StringSplitOptions.None);
                    foreach (string s in parts)
                    {
                        IFilter o = ParsePropertyFilterString(s.Trim(), propertyName, filterType, namespaces);
                        if (o != null)
                        {
                            filterList.Add(o);
                        }
                    }

                    if (filterList.Count > 0)
                    {
                        ret = filterList.Count == 1 ? filterList[0] : new Or(filterList);
                    }
                }
                else
                {
                    ret = parsePropertyString(propertyString.Trim(), propertyName, filterType, namespaces);
                }
            }
            return ret;

        }

        /// <summary>
        /// The basic definition of a propertyValueString is:
        /// [prefix:]propertyName=Value[,Value...]
        /// In Case that there is no propertyName, the passed "propertyName" is used instead.
        /// The prefix is also optional and will be used to lookup the namespace from "namespaces"
        /// to set in propertyName-Element.
        /// </summary>
        private static IFilter parsePropertyString(string propertyString, string propertyName, FilterType filterType, System.Xml.XmlNamespaceManager namespaces)
        {
            // Handles "[prefix:]name=v1,v2". For example, "app:Road=A1,B2" gives an Or of two
            // conditions on the name Road with prefix "app".
            string prefix = null;
            string localPropertyName = propertyName;
            string filterPropertyValue = null;
            if (propertyString.Contains("="))
            {
                // Split at the first '=' only, so in "a=b=c" the value is "b=c".
                string[] parts = propertyString.Split(new char[] { '=' }, 2);
                localPropertyName = parts[0].Trim();
                filterPropertyValue = parts[1].Trim();
            }
            else
            {
                filterPropertyValue = propertyString.Trim();
            }

            // A name that contains "/" is kept whole, including any colons in it, and no prefix is
            // taken from it.
            if (!localPropertyName.Contains("/"))
            {
                if (localPropertyName.Contains(":"))
                {
                    string[] parts = localPropertyName.Split(':');
                    prefix = parts[0].Trim();
                    localPropertyName = parts[1].Trim();
                }
            }

            IFilter ret = null;
            List<IFilter> ors = new List<IFilter>();
            // Each comma-separated value becomes its own condition on a new PropertyName. Empty
            // values still produce conditions, with an empty literal.
            foreach (string s in filterPropertyValue.Split(new char[] { ',' }))
            {
                PropertyName pn = new PropertyName(Utilities.lookupNamespace(prefix, namespaces), localPropertyName, prefix);
                switch (filterType)
                {
                    case FilterType.PropertyIsEqualTo:
                        Literal literalEquals = new Literal(string.Format("{0}", s.Trim()));
                        ors.Add(new PropertyIsEqualTo(pn, literalEquals));
                        break;
                    case FilterType.PropertyIsLike:
                        // The value is wrapped in "*" wildcards to give a contains match. For
                        // example, "abc" becomes "*abc*" with "*" as the wildcard, "_" as the
                        // single-character marker, and "\\" as the escape.
                        Literal literalLike = new Literal(string.Format("*{0}*", s.Trim()));
                        ors.Add(new PropertyIsLike("*", "_", "\\", pn, literalLike));
                        break;
                    case FilterType.PropertyIsGreaterThanOrEqualTo:
                        Literal literalGT = new Literal(string.Format("{0}", s.Trim()));
                        ors.Add(new PropertyIsGreaterThanOrEqualTo(pn, literalGT));
                        break;
                    case FilterType.PropertyIsLessThanOrEqualTo:
                        Literal literalLT = new Literal(string.Format("{0}", s.Trim()));
                        ors.Add(new PropertyIsLessThanOrEqualTo(pn, literalLT));
                        break;
                }
            }

            // One condition is returned as it is and is not wrapped in an Or. If filterType is not
            // one of the four handled cases, ors stays empty and null is returned.
            if (ors.Count > 1)
            {
                ret = new Or(ors);
            }
            else if (ors.Count == 1)
            {
                ret = ors[0];
            }
            return ret;
        }


        #endregion
    }
}
