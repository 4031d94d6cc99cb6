/*
 * Looks up localized strings in a WPF resource dictionary that is loaded on first use and cached
 * in a static field, then formats them with optional arguments. GetString turns any failure,
 * whether no dictionary, a missing key or a bad format, into an error text naming the key instead
 * of throwing.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Reflection;

namespace LANVARIO.Ogc.Filter
{
    public static class ResourceManager
    {
        static ResourceDictionary _dictionary = null;

        private static ResourceDictionary ResourceDictionary
        {
            get
            {

                // Loading first sets a pack URI as Source and falls back to
                // Application.LoadComponent. If both fail, the field stays null, so the next call
                // tries again.
                if (null == _dictionary)
                {
                    _dictionary = new ResourceDictionary();
                    string resourcePath = "/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/FilterResourceDictionary.xaml";
                    try
                    {
                        _dictionary.Source = new Uri("pack://application:,,," + resourcePath, UriKind.RelativeOrAbsolute);
                    }
                    catch (Exception)
                    {
                        _dictionary = null;
                    }

                    try
                    {
                        if (null == _dictionary)
                        {
                            _dictionary = (ResourceDictionary)Application.LoadComponent(new Uri(resourcePath, UriKind.Relative));
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine(ex.Message);
                    }
                }

                return _dictionary;
            }
        }

        public static string GetString(string key, params object[] args)
        {
            string ret = "";

            try
            {
                ret = ResourceDictionary[key].ToString();

                // With a value of "Count {0}" and an argument of 5 the result is "Count 5".
                // Without arguments the value is returned unformatted, so any braces in it are
                // left alone.
                if (null != args && args.Length > 0)
                {
                    ret = string.Format(ret, args);
                }

            }
            catch (Exception)
            {
                return "Error: string '" + key + "' not found in ResourceDictionary";
            }

            return ret;

        }
    }
}
