/*
 * Looks up strings from the assembly's ResourceDictionary.xaml and can format them with optional
 * arguments. The dictionary is loaded lazily on first use and then cached. Any lookup failure
 * returns an error text instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;

namespace CatalogServicesUI
{
	public static class ResourceManager
    {
        private static ResourceDictionary _dictionary = null;

        private static ResourceDictionary ResourceDictionary
        {
            get
            {
                // A failed load leaves the cache null, so the next access retries.
                if (_dictionary != null) { return _dictionary; }
                _dictionary = new ResourceDictionary();
                var uriString = "/" + Assembly.GetExecutingAssembly().GetName().Name +
                                ";component/ResourceDictionary.xaml";

                try
                {
                    _dictionary.Source = new Uri("pack://application:,,," + uriString, UriKind.RelativeOrAbsolute);
                }
                catch (Exception)
                {
                    // Clearing the cache makes the relative LoadComponent fallback below run.
                    _dictionary = null;
                }

                try
                {
                    if (_dictionary == null)
                    {
                        _dictionary = (ResourceDictionary)Application.LoadComponent(new Uri(
                            uriString,
                            UriKind.Relative));
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                }

                // Null if both loading attempts failed.
                return _dictionary;
            }
        }

        public static string GetString(string key, params object[] args)
        {
            string str = "";

            try
            {
                // A missing key gives null here, so ToString throws and the catch returns the
                // error text.
                str = ResourceDictionary[key].ToString();
                if (args != null && args.Length > 0)
                {
                    // Formatting only when arguments are given keeps braces in plain strings from
                    // throwing.
                    str = string.Format(str, args);
                }
            }
            catch (Exception)
            {
                return "Error: string '" + key + "' not found in ResourceDictionary";
            }

            return str;
        }
    }
}
