using System;
using System.Reflection;
using System.Windows;
using System.Diagnostics;

namespace MimdSchemaProvider
{
	public static class ResourceManager
	{

        // Typed object so that the class loads on a runtime without WPF.
        private static object _dictionary = null;
        /// <summary>
        /// Loaded once on first use; if both loading attempts fail the field stays null and a later
        /// access tries again.
        /// </summary>
        private static ResourceDictionary ResourceDictionary
        {
            get
            {
                if (_dictionary == null)
                {
                    _dictionary = new ResourceDictionary();

                    string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                    string uri = string.Format("/{0};component/MimdSchemaResourceDictionary.xaml", assemblyName);

                    // Try using "pack://" form
                    try
                    {
                        // Setting Source throws when the pack URI cannot be resolved, which
                        // triggers the relative fallback below.
                        ((ResourceDictionary)_dictionary).Source = new Uri("pack://application:,,," + uri, UriKind.RelativeOrAbsolute);
                    }
                    catch (Exception)
                    {
                        _dictionary = null;
                    }

                    // Couldn't find the RD using the absolute, try relative uri.
                    try
                    {
                        if (_dictionary == null)
                        {
                            // Only runs when the pack form failed; its failure is written to debug
                            // output and null is returned.
                            _dictionary = (ResourceDictionary)Application.LoadComponent(new Uri(uri, UriKind.Relative));
                        }
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Debug.WriteLine(e.Message);
                    }
                }
                return (ResourceDictionary)_dictionary;
            }
        }

		/// <summary> Gets the value of the resource associated with the key.
		///
		/// </summary>
		/// <param name="">key
		/// </param>
		/// <returns> string corresponding to the value in message bundle.
		/// </returns>
		public static string GetString(string key, params object[] args)
		{
			// A missing key, a failed load or a bad format string all yield an error text naming
			// the key rather than throwing.
			string retval = "";
			try
			{
				retval = Lookup(key);
				// Formatting is applied only when arguments are given, so braces in unformatted
				// strings are left as they are.
				if ((args != null) && args.Length > 0)
				{
					retval = string.Format(retval, args);
				}
			}
			catch (Exception)
			{
				return "Error: string '" + key + "' not found in ResourceDictionary";
			}
			return retval;
		}

		/// <summary>
		/// Kept apart from GetString so that a runtime without WPF fails here, inside GetString's
		/// try, and gets the error text.
		/// </summary>
		private static string Lookup(string key)
		{
			return ResourceDictionary[key].ToString();
		}
	}
}
