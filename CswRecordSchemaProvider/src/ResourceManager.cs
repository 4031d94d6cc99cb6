/*
 * Looks up strings in a resource dictionary loaded from this assembly's
 * CSWRecordResourceDictionary.xaml. The dictionary is built on first access and kept in a static
 * field. GetString reads a key from it, formats it when arguments are given, and returns an error
 * text instead of throwing.
 */
using System;
using System.Windows;
using System.Reflection;
using System.Diagnostics;

namespace CswRecordSchemaProvider
{
    public static class ResourceManager
    {
        private static ResourceDictionary _dictionary = null;

        static ResourceDictionary ResourceDictionary
        {
            get
            {
                if (_dictionary == null)
                {
                    _dictionary = new ResourceDictionary();
                    // For an assembly named Foo this gives
                    // "/Foo;component/CSWRecordResourceDictionary.xaml", used first inside a pack
                    // URI and then as a relative URI.
                    String xamlPath = "/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/CSWRecordResourceDictionary.xaml";
                    try
                    {
                        _dictionary.Source = new Uri("pack://application:,,," + xamlPath, UriKind.RelativeOrAbsolute);
                    }
                    catch (System.Exception)
                    {
                        // Clearing the field makes the LoadComponent fallback below run instead.
                        _dictionary = null;
                    }

                    try
                    {
                        if (_dictionary == null)
                        {
                            _dictionary = (ResourceDictionary)Application.LoadComponent(
                                                                    new Uri(xamlPath,
                                                                    System.UriKind.Relative));
                        }
                    }
                    catch (Exception ex)
                    {
                        // If both loads fail the field stays null, so the next access tries again,
                        // and GetString reports the key as not found.
                        Debug.WriteLine(ex.Message);
                    }
                }
                return _dictionary;
            }
        }

        /// <summary>
        /// Get the string in the resource dictionary. 
        /// You can format the string using '{0}' notation
        /// followed by the values in the args
        /// </summary>
        /// <param name="key">The resource string</param>
        /// <param name="args">optional args</param>
        /// <returns>the formatted string</returns>
        public static string GetString(string key, params object[] args)
        {
            String theResult = "";
            try
            {
                theResult = ResourceDictionary[key].ToString();
                // A missing key makes the indexer return null and ToString throw, which lands in
                // the catch. Formatting runs only when arguments are given, so braces in a string
                // are returned as is otherwise.
                if (args != null && args.Length > 0)
                {
                    theResult = String.Format(theResult, args);
                }
            }
            catch (Exception)
            {
                // Set the result to display the error
                theResult = "Error: string '" + key + "' not found in ResourceDictionary";
            }
            return theResult;
        }
    }
}
