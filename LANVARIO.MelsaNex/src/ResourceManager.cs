using System;
using System.Linq;
using System.Windows;
using System.Reflection;

namespace LANVARIO.MelsaNex
{
    /// <summary>
    /// This class allows for string resources to be fetched from the 
    /// alternate language resource files
    /// </summary>
    public static class ResourceManager
    {

        // Typed object so that the class loads on a runtime without WPF.
        static object _dictionary = null;
        static ResourceDictionary ResourceDictionary
        {
            get
            {
                // A null dictionary is retried on the next access, so a failed load is attempted
                // again each time.
                if (_dictionary == null)
                {
                    _dictionary = new ResourceDictionary();
                    string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                    string resourcePath = "/" + assemblyName + ";component/ResourceDictionary.xaml";
                    try
                    {
                        ((ResourceDictionary)_dictionary).Source = new Uri("pack://application:,,," + resourcePath, UriKind.RelativeOrAbsolute);
                    }
                    catch (Exception)
                    {
                        _dictionary = null;
                    }
                    //If the pack URI fails, load the resource dictionary as a component instead
                    try
                    {
                        // Reached with null only when the pack URI assignment threw.
                        if (_dictionary == null)
                        {
                            _dictionary = Application.LoadComponent(new Uri(resourcePath, UriKind.Relative)) as ResourceDictionary;
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine(ex.Message);
                    }
                }
                return (ResourceDictionary)_dictionary;
            }
        }

        /// <summary>
        /// Retrieve a string from a specified resource dictionary
        /// </summary>
        /// <param name="key">The key to the resource</param>
        /// <param name="args">Arguments to use when formatting the string</param>
        /// <returns>string</returns>
        public static string GetString(string key, params object[] args)
        {
            string value = "";
            try
            {
                // A missing key, a dictionary that failed to load, or a bad format string all end
                // in the catch and return the same error text.
                value = ResourceDictionary[key].ToString();
                
                // With no args the raw string is returned, so any braces in it stay literal.
                if (args != null && args.Length > 0   )
                {
                    value = String.Format(value, args);
                }
            }
            catch (Exception)
            {
                return "Error: string '" + key + "' not found in ResourceDictionary";

            }
            return value;

        }
    }
}
