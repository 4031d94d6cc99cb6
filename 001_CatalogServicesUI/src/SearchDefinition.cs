namespace CatalogServicesUI
{
    /// <summary>
    /// What a search asked for, kept with its results.
    /// </summary>
    public class SearchDefinition
    {
        public SearchDefinition(FilterDefinition filterDefinition)
        {
            FilterDefinition = filterDefinition;
        }

        public FilterDefinition FilterDefinition { get; private set; }
    }

    /// <summary>
    /// The criteria part of a search definition: the map window whose extent the search used.
    /// </summary>
    public class FilterDefinition
    {
        public MapperWindowInfo MapperWindowInfo { get; set; }

        public string MapWindowName
        {
            get { return MapperWindowInfo == null ? null : MapperWindowInfo.Name; }
        }
    }
}
