using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LANVARIO.Ogc.Csw;
using LANVARIO.Ogc.Csw.Client;
using LANVARIO.Ogc.Filter;
using FilterUtilities = LANVARIO.Ogc.Filter.Utilities;
using SchemaProviderDefinitions;

namespace CatalogServicesUI
{
    /// <summary>
    /// What a search asked for, kept with its results: the catalog, record type, element set and
    /// sort, and the criteria of its filter definition.
    /// </summary>
    public class SearchDefinition : IFormattedSearchDefinition
    {
        public SearchDefinition(FilterDefinition filterDefinition)
        {
            FilterDefinition = filterDefinition;
        }

        public FilterDefinition FilterDefinition { get; private set; }

        public Server Server { get; set; }

        public Collection<string> TypeNames { get; set; }

        public ElementSetType ElementSet { get; set; }

        public SortOptions SortOption { get; set; }

        /// <summary>
        /// The sort of the request; null when the results stay in the server's order.
        /// </summary>
        public Collection<SortProperty> SortProperties
        {
            get
            {
                if (SortOption == SortOptions.None)
                    return null;
                return new Collection<SortProperty> { new SortProperty(SortOption.ToString()) };
            }
        }

        /// <summary>
        /// The search as a query sentence, e.g. SELECT csw:Record FROM Catalog WHERE Title OR
        /// Abstract LIKE 'roads' AND ModifiedDate SINCE 1/1/2010 ORDER BY Title.
        /// </summary>
        public string AsFormattedOutput()
        {
            FilterDefinition filter = FilterDefinition;
            List<string> clauses = new List<string>();
            if (!String.IsNullOrEmpty(filter.SearchText) && filter.SearchText.Trim().Length > 0)
            {
                string fields = filter.TextSemantics.Count == 0 ? "AnyText" : String.Join(" " + Properties.Resources.FD_TOKEN_OR + " ", filter.TextSemantics);
                clauses.Add(String.Format("{0} LIKE '{1}'", fields, filter.SearchText.Trim()));
            }
            if (filter.DateFrom.HasValue && filter.DateTo.HasValue)
                clauses.Add(String.Format(Properties.Resources.FD_DATEFROMTO, filter.DateSemantic, filter.DateFrom.Value.ToShortDateString(), filter.DateTo.Value.ToShortDateString()));
            else if (filter.DateFrom.HasValue)
                clauses.Add(String.Format(Properties.Resources.FD_DATESINCE, filter.DateSemantic, filter.DateFrom.Value.ToShortDateString()));
            else if (filter.DateTo.HasValue)
                clauses.Add(String.Format(Properties.Resources.FD_DATEBEFORE, filter.DateSemantic, filter.DateTo.Value.ToShortDateString()));
            if (filter.MapperWindowInfo != null && filter.MapperWindowInfo.BBox != null)
                clauses.Add(String.Format(Properties.Resources.FD_MAPWINDOWCLAUSE, Properties.Resources.FD_TOKEN_GEOGRAPHY, filter.SpatialOperator, filter.MapWindowName));

            string output = String.Format("{0} {1} {2} {3}", Properties.Resources.FD_TOKEN_SELECT, TypeNames == null ? "" : String.Join(", ", TypeNames),
                                          Properties.Resources.FD_TOKEN_FROM, Server == null ? "" : Server.Alias);
            if (clauses.Count > 0)
                output += " " + Properties.Resources.FD_TOKEN_WHERE + " " + String.Join(" " + Properties.Resources.FD_TOKEN_AND + " ", clauses);
            if (SortOption != SortOptions.None)
                output += " " + String.Format(Properties.Resources.FD_SORTCLAUSE, SortOption);
            return output;
        }
    }

    /// <summary>
    /// The criteria of a search: text looked for in the fields of some text semantics, a date
    /// range on the fields of a date semantic, and the map window (or selection) whose extent
    /// bounds the records. The fields come from the catalog's search semantics.
    /// </summary>
    public class FilterDefinition
    {
        public FilterDefinition()
        {
            TextSemantics = new List<SearchSemantic>();
        }

        public MapperWindowInfo MapperWindowInfo { get; set; }

        public string MapWindowName
        {
            get { return MapperWindowInfo == null ? null : MapperWindowInfo.Name; }
        }

        public ISearchSemanticsDictionary Semantics { get; set; }

        public string SearchText { get; set; }

        public List<SearchSemantic> TextSemantics { get; private set; }

        public SearchSemantic DateSemantic { get; set; }

        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public SpatialOperatorSelectableEnum SpatialOperator { get; set; }

        /// <summary>
        /// The OGC filter of the criteria, the parts joined by And; null when there are none (all
        /// records). Text is matched (PropertyIsLike) in any field of the chosen text semantics,
        /// or in AnyText when they have none; a date limit applies to any field of the date
        /// semantic.
        /// </summary>
        public IFilter CreateFilter()
        {
            List<IFilter> parts = new List<IFilter>();
            System.Xml.XmlNamespaceManager namespaces = Semantics == null ? null : Semantics.Namespaces;

            if (!String.IsNullOrEmpty(SearchText) && SearchText.Trim().Length > 0)
            {
                List<string> fields = Fields(TextSemantics);
                if (fields.Count == 0)
                    fields.Add(null);
                List<IFilter> likes = new List<IFilter>();
                foreach (string field in fields)
                    likes.Add(FilterUtilities.CreatePropertyIsLikeFilter(SearchText, field, namespaces));
                AddPart(parts, likes);
            }

            List<string> dateFields = Fields(new SearchSemantic[] { DateSemantic });
            if (dateFields.Count > 0 && (DateFrom.HasValue || DateTo.HasValue))
            {
                List<IFilter> dates = new List<IFilter>();
                foreach (string field in dateFields)
                {
                    List<IFilter> limits = new List<IFilter>();
                    if (DateFrom.HasValue)
                        limits.Add(FilterUtilities.ParsePropertyFilterString(FilterUtilities.DateTimeAsIso8601(DateFrom.Value.Date), field, FilterType.PropertyIsGreaterThanOrEqualTo, namespaces));
                    if (DateTo.HasValue)
                        limits.Add(FilterUtilities.ParsePropertyFilterString(FilterUtilities.DateTimeAsIso8601(DateTo.Value.Date.AddDays(1).AddSeconds(-1)), field, FilterType.PropertyIsLessThanOrEqualTo, namespaces));
                    dates.Add(limits.Count == 1 ? limits[0] : new And(limits));
                }
                AddPart(parts, dates);
            }

            if (MapperWindowInfo != null && MapperWindowInfo.BBox != null)
            {
                FilterType spatial = SpatialOperator == SpatialOperatorSelectableEnum.within ? FilterType.Within
                                   : SpatialOperator == SpatialOperatorSelectableEnum.disjoint ? FilterType.Disjoint : FilterType.BBOX;
                parts.Add(MapperWindowInfo.BBox.CreateBoundingBoxFilter(spatial));
            }

            if (parts.Count == 0)
                return null;
            return parts.Count == 1 ? parts[0] : new And(parts);
        }

        private List<string> Fields(IEnumerable<SearchSemantic> semantics)
        {
            List<string> fields = new List<string>();
            foreach (SearchSemantic semantic in semantics)
            {
                List<string> semanticFields;
                if (Semantics != null && Semantics.TryGetValue(semantic, out semanticFields) && semanticFields != null)
                {
                    foreach (string field in semanticFields)
                    {
                        if (!fields.Contains(field))
                            fields.Add(field);
                    }
                }
            }
            return fields;
        }

        /// <summary>
        /// Adds the alternatives of one criterion, joined by Or when there are several.
        /// </summary>
        private static void AddPart(List<IFilter> parts, List<IFilter> alternatives)
        {
            List<IFilter> list = new List<IFilter>();
            foreach (IFilter filter in alternatives)
            {
                if (filter != null)
                    list.Add(filter);
            }
            if (list.Count > 0)
                parts.Add(list.Count == 1 ? list[0] : new Or(list));
        }
    }
}
