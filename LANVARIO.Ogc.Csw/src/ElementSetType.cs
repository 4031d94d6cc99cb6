namespace LANVARIO.Ogc.Csw
{
    /// <summary>
    /// The CSW element sets a record can be asked for. The lower-case members are the names the
    /// protocol and the record viewers use; they are declared first so that ToString gives them
    /// for the aliases as well. Standard is the summary view.
    /// </summary>
    public enum ElementSetType
    {
        brief,
        summary,
        full,
        Brief = brief,
        Standard = summary,
        Full = full
    }

    /// <summary>
    /// Language of a GetRecords constraint. Filters are written as OGC Filter Encoding 1.1.
    /// </summary>
    public enum ConstraintLanguage
    {
        FilterEncoding
    }
}
