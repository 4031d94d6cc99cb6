/*
 * Holds, per search semantic, the list of metadata field names that searches should use, plus a
 * set of XML namespace prefixes, and copies both into a caller's dictionary on demand.
 * Construction seeds base text fields, a base modification date field and the default namespaces,
 * while derived classes supply the abstract Set* hooks. Every date field added through
 * AddFieldName is also recorded under GeneralDate. GetSearchSemantics first extends this
 * instance's own lists with ISO queryables the server advertises, then appends every list and
 * namespace to the target.
 */
namespace SchemaProviderDefinitions
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using LANVARIO.Ogc.Ows.Client;
    using System.Xml;

    public abstract class SearchSemanticsBase : ISearchSemanticsDefinition
    {
      /// <summary>
      /// Pre-seeded by its constructor with a list for every real semantic (None maps to null), so
      /// the indexer reads below need no existence checks.
      /// </summary>
      protected SearchSemanticsDictionary _searchSemantics = new SearchSemanticsDictionary();
      /// <summary>
      /// Uses its own name table; prefixes added here are copied into the caller's manager by
      /// GetSearchSemantics.
      /// </summary>
      protected XmlNamespaceManager _namespaces = new XmlNamespaceManager(new NameTable());
      
      /// <summary>
      /// After construction the lists read: Title [title], Abstract [abstract], Keyword [subject],
      /// ModificationDate [Modified] and, mirrored by AddFieldName, GeneralDate [Modified].
      /// </summary>
      public SearchSemanticsBase()
      {
        SetTextFieldsBase();
        SetDateFieldsBase();
        SetDefaultNamespaces();
      }

      #region Abstract Functions

      protected abstract void SetNamespaces();

      protected abstract void SetTitleFields();
      protected abstract void SetAbstractFields();
      protected abstract void SetKeywordFields();

      protected abstract void SetCreationDateFields();
      protected abstract void SetModifiedDateFields();
      protected abstract void SetPublishedDateFields();
      protected abstract void SetGeneralDateFields();

      #endregion

      #region ISearchSemanticsDefinition.Namespaces

      public XmlNamespaceManager Namespaces { get { return _namespaces; } }

      private void SetDefaultNamespaces()
      {
        _namespaces.AddNamespace("mimd", "http://www.lanvario.com/teltatro/metadata/1.0");
        _namespaces.AddNamespace("csw", "http://www.opengis.net/cat/csw/2.0.2");
        _namespaces.AddNamespace("dc", "http://purl.org/dc/elements/1.1/");
        _namespaces.AddNamespace("dct", "http://purl.org/dc/terms/");
        _namespaces.AddNamespace("gmd", "http://www.isotc211.org/2005/gmd");
        _namespaces.AddNamespace("ows", "http://www.opengis.net/ows");
        _namespaces.AddNamespace("ogc", "http://www.opengis.net/ogc");
        _namespaces.AddNamespace("gco", "http://www.isotc211.org/2005/gco");
        _namespaces.AddNamespace("gml", "http://www.opengis.net/gml");
        _namespaces.AddNamespace("gts", "http://www.isotc211.org/2005/gts");
        _namespaces.AddNamespace("srv", "http://www.isotc211.org/2005/srv");
        _namespaces.AddNamespace("geonet", "http://www.fao.org/geonetwork");
        _namespaces.AddNamespace("apiso", "http://www.opengis.net/cat/csw/apiso/1.0");
      }

      #endregion

      #region ISearchSemanticsDefinition semantic lists

      #region Text Semantics
      /// <summary>
      /// Each property wraps the live list rather than a snapshot, so names added later, for
      /// example by SetIsoQueryables, show up through a wrapper obtained earlier.
      /// </summary>
      public ReadOnlyCollection<string> Title { get { return new ReadOnlyCollection<string>(_searchSemantics[SearchSemantic.Title]); } }
      public ReadOnlyCollection<string> Abstract { get { return new ReadOnlyCollection<string>(_searchSemantics[SearchSemantic.Abstract]); } }
      public ReadOnlyCollection<string> Keyword { get { return new ReadOnlyCollection<string>(_searchSemantics[SearchSemantic.Keyword]); } }
      #endregion

      #region Date Semantics

      public ReadOnlyCollection<string> CreationDate { get { return new ReadOnlyCollection<string>(_searchSemantics[SearchSemantic.CreationDate]); } }
      public ReadOnlyCollection<string> PublishedDate { get { return new ReadOnlyCollection<string>(_searchSemantics[SearchSemantic.PublicationDate]); } }
      
      public ReadOnlyCollection<string> ModifiedDate { get { return new ReadOnlyCollection<string>(_searchSemantics[SearchSemantic.ModificationDate]); } }

      public ReadOnlyCollection<string> GeneralDate { get { return new ReadOnlyCollection<string>(_searchSemantics[SearchSemantic.GeneralDate]); } }

      #endregion

      #endregion

      #region get metadata specific fields
      /// <summary>
      /// Creates the list on first use because the target dictionary may lack the key, for example
      /// after its Clear; otherwise it appends, so repeated names are kept.
      /// </summary>
      private void Add(ISearchSemanticsDictionary semanticDictionary, SearchSemantic key, string field)
      {
          if (!semanticDictionary.ContainsKey(key))
              semanticDictionary[key] = new List<string>();
          semanticDictionary[key].Add(field);
      }

      /// <summary>
      /// Appends rather than replaces: calling it twice with the same target doubles every field
      /// name there, while this instance's own lists are kept free of repeats by the checks in
      /// SetIsoQueryables.
      /// </summary>
      public void GetSearchSemantics(ISearchSemanticsDictionary semanticDefinitions, LANVARIO.Ogc.Ows.Client.NamedWithValues supportedIsoQueryables)
      {
          SetIsoQueryables(supportedIsoQueryables);

          foreach (string field in _searchSemantics[SearchSemantic.Title])
          {
              Add(semanticDefinitions, SearchSemantic.Title, field);
          }

          foreach (string field in _searchSemantics[SearchSemantic.Abstract])
          {
              Add(semanticDefinitions, SearchSemantic.Abstract, field);
          }

          foreach (string field in _searchSemantics[SearchSemantic.Keyword])
          {
              Add(semanticDefinitions, SearchSemantic.Keyword, field);
          }

          foreach (string field in _searchSemantics[SearchSemantic.CreationDate])
          {
              Add(semanticDefinitions, SearchSemantic.CreationDate, field);
          }

          foreach (string field in _searchSemantics[SearchSemantic.PublicationDate])
          {
              Add(semanticDefinitions, SearchSemantic.PublicationDate, field);
          }

          foreach (string field in _searchSemantics[SearchSemantic.ModificationDate])
          {
              Add(semanticDefinitions, SearchSemantic.ModificationDate, field);
          }

          foreach (string field in _searchSemantics[SearchSemantic.GeneralDate])
          {
              Add(semanticDefinitions, SearchSemantic.GeneralDate, field);
          }

          // Enumerating an XmlNamespaceManager also yields its built-in prefixes such as xml and
          // xmlns, which AddNamespace rejects with an exception; the catch logs it and moves on so
          // the remaining prefixes are still copied.
          foreach (string prefix in _namespaces)
          {
            try
            {
              semanticDefinitions.Namespaces.AddNamespace(prefix, _namespaces.LookupNamespace(prefix));
            }
            catch (Exception e)
            {
              System.Diagnostics.Debug.WriteLine(e.Message);
            }
          }
      }

      #endregion 

      #region Sets
      /// <summary>
      /// Date semantics are mirrored into GeneralDate so a general date search covers every
      /// specific date field; for example adding RevisionDate under ModificationDate lists it under
      /// both. Passing GeneralDate itself adds the name once, and None throws because its entry is
      /// null.
      /// </summary>
      protected void AddFieldName(SearchSemantic semantic, string fieldName)
      {
        _searchSemantics[semantic].Add(fieldName);

        switch (semantic)
        {
          case SearchSemantic.CreationDate:
          case SearchSemantic.ModificationDate:
          case SearchSemantic.PublicationDate:

            _searchSemantics[SearchSemantic.GeneralDate].Add(fieldName);
            break;

          default: break;
        }
      }

      protected void SetTextFieldsBase()
      {
        AddFieldName(SearchSemantic.Title, "title");
        AddFieldName(SearchSemantic.Abstract, "abstract");
        AddFieldName(SearchSemantic.Keyword, "subject");
      }

      protected void SetDateFieldsBase()
      {
        AddFieldName(SearchSemantic.ModificationDate, "Modified");
      }

      #endregion

      /// <summary>
      /// Does nothing when the queryable list is null or empty. Each name is added only if the
      /// server lists it and it isn't already present, so repeated calls add it once; for example
      /// Values containing RevisionDate turns ModificationDate into [Modified, RevisionDate] and
      /// adds RevisionDate to GeneralDate.
      /// </summary>
      private void SetIsoQueryables(NamedWithValues supportedIsoQueryables)
      {
          if (supportedIsoQueryables == null || supportedIsoQueryables.Values == null || supportedIsoQueryables.Values.Count == 0)
              return;

          if (!_searchSemantics[SearchSemantic.CreationDate].Contains("CreationDate") && supportedIsoQueryables.Values.Contains("CreationDate"))
              AddFieldName(SearchSemantic.CreationDate, "CreationDate");

          if (!_searchSemantics[SearchSemantic.ModificationDate].Contains("RevisionDate") && supportedIsoQueryables.Values.Contains("RevisionDate"))
              AddFieldName(SearchSemantic.ModificationDate, "RevisionDate");

          if (!_searchSemantics[SearchSemantic.PublicationDate].Contains("PublicationDate") && supportedIsoQueryables.Values.Contains("PublicationDate"))
              AddFieldName(SearchSemantic.PublicationDate, "PublicationDate");

          if (!_searchSemantics[SearchSemantic.Title].Contains("AlternateTitle") && supportedIsoQueryables.Values.Contains("AlternateTitle"))
              AddFieldName(SearchSemantic.Title, "AlternateTitle");
      }
    }
}
