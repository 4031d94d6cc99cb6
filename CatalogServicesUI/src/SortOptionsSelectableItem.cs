/*
 * Wraps a SortOptions value so it can be shown and selected in a list. ToString returns localized
 * text that is looked up from resources on first use and then cached. Equality and hashing depend
 * only on the wrapped option. An item also equals a string that matches its option's enum name,
 * ignoring case.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CatalogServicesUI
{
    public class SortOptionsSelectableItem
    {
        public SortOptionsSelectableItem(SortOptions sortOption)
        {
            _sortOption = sortOption;
            // Null makes DisplayableString do the resource lookup on first access.
            _displayableString = null;
        }

        internal SortOptionsSelectableItem()
        {

        }

        /// <summary>
        /// Built by the parameterless constructor, so it holds the default SortOptions value;
        /// DisplayableString gives CB_NONE for it unless that default is one of the four named
        /// cases.
        /// </summary>
        public static SortOptionsSelectableItem SortOptionsNone = new SortOptionsSelectableItem();
        public override string ToString()
        {
            return DisplayableString;
        }
        private SortOptions _sortOption;
        public SortOptions SortOption { get { return _sortOption; } }
        public string SortPropertyName { get { return _sortOption.ToString(); } }
        private string _displayableString;

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            var value = obj as SortOptionsSelectableItem;
            if (value != null)
                return _sortOption == value._sortOption;

            var strValue = obj as string;
            if (strValue != null)
                return String.Compare(SortPropertyName, strValue, StringComparison.OrdinalIgnoreCase) == 0;

            return false;
        }

        public override int GetHashCode()
        {
            // Consistent with item-to-item equality, since both use only the wrapped option.
            return _sortOption.GetHashCode();
        }

        public string DisplayableString
        {
            get
            {
                // Only a null or empty cache triggers a lookup, so an empty resource string is
                // looked up again on every read.
                if (String.IsNullOrEmpty(_displayableString))
                {
                    switch (_sortOption)
                    {
                        case SortOptions.Abstract:
                            _displayableString = Properties.Resources.SOSI_ABSTRACT;
                            break;

                        case SortOptions.Identifier:
                            _displayableString = Properties.Resources.SOSI_IDENTIFIER;
                            break;

                        case SortOptions.Modified:
                            _displayableString = Properties.Resources.SOSI_MODIFIED;
                            break;

                        case SortOptions.Title:
                            _displayableString = Properties.Resources.SOSI_TITLE;
                            break;

                        default:
                            _displayableString = Properties.Resources.CB_NONE;
                            break;
                    }
                }
                return _displayableString;
            }
        }
    }
}
