/*
 * Maps each search semantic to a list of field names by wrapping a Dictionary, and carries its own
 * namespace manager. The constructor creates an empty list for every semantic except None, which
 * maps to null. Initialize empties those lists in place and swaps in a fresh namespace manager, so
 * anyone holding one of the lists sees the cleared contents. The indexer and the interface members
 * delegate straight to the inner dictionary, so reading a missing key throws and Add throws on a
 * duplicate key.
 */
namespace SchemaProviderDefinitions
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;

    public class SearchSemanticsDictionary : ISearchSemanticsDictionary
    {
      private XmlNamespaceManager _namespaces;
      private Dictionary<SearchSemantic, List<string>> _dictionary = new Dictionary<SearchSemantic, List<string>>();

      public SearchSemanticsDictionary()
        :
        base()
      {
        this[SearchSemantic.Title] = new List<string>();
        this[SearchSemantic.Abstract] = new List<string>();
        this[SearchSemantic.Keyword] = new List<string>();
        // None is present as a key but has no list, so code that adds to or clears every entry
        // must skip it.
        this[SearchSemantic.None] = null;
        this[SearchSemantic.CreationDate] = new List<string>();
        this[SearchSemantic.ModificationDate] = new List<string>();
        this[SearchSemantic.PublicationDate] = new List<string>();
        this[SearchSemantic.GeneralDate] = new List<string>();
        _namespaces = new XmlNamespaceManager(new NameTable());
      }

      /// <summary>
      /// Leaves None untouched and keeps the same list objects, only emptying them.
      /// </summary>
      public void Initialize()
      {
        this[SearchSemantic.Title].Clear();
        this[SearchSemantic.Abstract].Clear();
        this[SearchSemantic.Keyword].Clear();
        this[SearchSemantic.CreationDate].Clear();
        this[SearchSemantic.ModificationDate].Clear();
        this[SearchSemantic.PublicationDate].Clear();
        this[SearchSemantic.GeneralDate].Clear();
        _namespaces = new XmlNamespaceManager(new NameTable());
      }

      /// <summary>
      /// Shared pair for "no semantic", matching the null entry the constructor stores under None.
      /// </summary>
      public static KeyValuePair<SearchSemantic, List<string>> SearchSemanticNone = new KeyValuePair<SearchSemantic, List<string>>(SearchSemantic.None, null);

      #region enumerators

      /// <summary>
      /// Builds a separate dictionary holding, for each value of DateSearchSemantic taken as a
      /// SearchSemantic, the same list object as this one, and enumerates that; Clear first drops
      /// the pre-created keys, and a value with no entry here makes the indexer throw.
      /// </summary>
      public IEnumerator DateSearchSemantics()
      {
        SearchSemanticsDictionary tempDictionary = new SearchSemanticsDictionary();
        tempDictionary.Clear();

        foreach ( SearchSemantic semantic in Enum.GetValues(typeof(DateSearchSemantic)))
          tempDictionary[semantic] = this[semantic];

        return tempDictionary.GetEnumerator();
      }

      public IEnumerator TextSearchSemantics()
      {
        SearchSemanticsDictionary tempDictionary = new SearchSemanticsDictionary();
        // The constructor pre-creates every key; only the text keys are kept.
        tempDictionary.Clear();
        // The lists are shared, not copied, so changes made through the enumerated pairs reach
        // this dictionary.
        tempDictionary.Add(SearchSemantic.Title, this[SearchSemantic.Title]);
        tempDictionary.Add(SearchSemantic.Abstract, this[SearchSemantic.Abstract]);
        tempDictionary.Add(SearchSemantic.Keyword, this[SearchSemantic.Keyword]);

        return tempDictionary.GetEnumerator();
      }

      #endregion

      #region ISearchSemanticsDictionary Members

      public XmlNamespaceManager Namespaces { get { return _namespaces; } }

      public void Add(SearchSemantic key, List<string> value)
      {
        _dictionary.Add(key, value);
      }

      public bool ContainsKey(SearchSemantic key)
      {
        return _dictionary.ContainsKey(key);
      }

      public ICollection<SearchSemantic> Keys
      {
        get { return _dictionary.Keys; }
      }

      public bool Remove(SearchSemantic key)
      {
        return _dictionary.Remove(key);
      }

      public bool TryGetValue(SearchSemantic key, out List<string> value)
      {
        return _dictionary.TryGetValue(key, out value);
      }

      public ICollection<List<string>> Values
      {
        get { return _dictionary.Values; }
      }

      public List<string> this[SearchSemantic key]
      {
        get
        {
          return _dictionary[key];
        }
        set
        {
          _dictionary[key] = value;
        }
      }

      public void Add(KeyValuePair<SearchSemantic, List<string>> item)
      {
        _dictionary.Add(item.Key, item.Value);
      }

      public void Clear()
      {
        _dictionary.Clear();
      }

      /// <summary>
      /// Compares the list by reference, not by contents; a missing key throws inside the try and
      /// yields false.
      /// </summary>
      public bool Contains(KeyValuePair<SearchSemantic, List<string>> item)
      {
        bool result = false;

        try
        {
          if (_dictionary[item.Key] == item.Value)
            result = true;
        }
        catch
        {
        }

        return result;
      }

      public void CopyTo(KeyValuePair<SearchSemantic, List<string>>[] array, int arrayIndex)
      {
        ((ICollection<KeyValuePair<SearchSemantic, List<string>>>)_dictionary).CopyTo(array, arrayIndex);
      }

      public int Count
      {
        get { return _dictionary.Count(); }
      }

      public bool IsReadOnly
      {
        get { return false; }
      }

      /// <summary>
      /// Removes the key only when it maps to that same list object.
      /// </summary>
      public bool Remove(KeyValuePair<SearchSemantic, List<string>> item)
      {
        return (Contains(item) && _dictionary.Remove(item.Key));
      }

      public IEnumerator<KeyValuePair<SearchSemantic, List<string>>> GetEnumerator()
      {
        return _dictionary.GetEnumerator();
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return _dictionary.GetEnumerator();
      }

      #endregion
    }
}
