/*
 * Loads plug-in assemblies named in the executing assembly's config file in a static constructor,
 * and fills two shared static lists with record-viewer providers and search-semantics providers
 * through each plug-in type named Register. The public static methods then ask the providers in
 * load order: the first non-null viewer or editor is returned, and CanEditMetadataRecord is true
 * if any provider agrees. Search semantics from every provider and key are merged into one
 * dictionary. When no provider yields a viewer, a fallback viewer shows the raw record,
 * re-indented if it parses as XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Windows;
using SchemaProviderDefinitions;
using SchemaProviderCommon;

namespace CatalogServicesUI
{
    public class SchemaViewerFactory
    {
        /// <summary>
        /// Viewer providers in load order; this order decides which provider wins in
        /// GetViewerForRecord and GetEditorForRecord.
        /// </summary>
        private static List<ISchemaViewerProvider> _list;
        /// <summary>
        /// Search-semantics providers, appended by any Register.AddProviders overload that accepts
        /// this list type.
        /// </summary>
        private static List<ISearchSemanticsProvider> _searchProviders = new List<ISearchSemanticsProvider>();

        static SchemaViewerFactory()
        {
            // Load the schema providers listed in this assembly's config file
            _list = new List<ISchemaViewerProvider>();

            // The config path is the assembly path plus ".config", so Foo.dll reads
            // Foo.dll.config.
            string configFile = System.Reflection.Assembly.GetExecutingAssembly().Location + ".config";
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(configFile);

                // Selects the value attribute of every appSettings/add element whose key is
                // SchemaProvider; each value is combined with the assembly's folder, and
                // Path.Combine returns the value unchanged when it is already rooted.
                foreach (XmlNode node in doc.DocumentElement.SelectNodes("appSettings/add/@value[../@key='SchemaProvider']"))
                {
                    LoadProvider(System.IO.Path.Combine( System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), node.Value), false);
                }
            }
            catch (Exception ex)
            {
                // A missing or unparsable config shows one message and is not rethrown, so the
                // type still initializes with whatever providers were loaded before the failure.
                MessageBox.Show(CatalogServicesUI.Properties.Resources.SVF_ERRORLOADINGSCHEMA);
            }
        }

        public static System.Collections.ObjectModel.Collection<ISchemaViewerProvider> SchemaProviders
        {
            get
            {
                // Collection<T> wraps the list it is given rather than copying it, so adding
                // through the returned collection changes the shared provider list.
                return new System.Collections.ObjectModel.Collection<ISchemaViewerProvider>(_list);
            }
        }

        /// <summary>
        /// The search semantics that the loaded providers give for any of the keys (record type
        /// names such as csw:Record, or a server type), merged in provider order.
        /// </summary>
        public static ISearchSemanticsDictionary GetSearchSemantics(IEnumerable<string> providerSupportKeys, LANVARIO.Ogc.Ows.Client.NamedWithValues supportedIsoQueryables)
        {
            SearchSemanticsDictionary semantics = new SearchSemanticsDictionary();
            // Loops over providers first and keys second, so definitions are applied provider by
            // provider into the same dictionary; if no provider knows any key, the result is
            // empty.
            foreach (ISearchSemanticsProvider provider in _searchProviders)
            {
                foreach (string key in providerSupportKeys)
                {
                    ISearchSemanticsDefinition definition = provider.GetSearchSemantics(key);
                    if (definition != null)
                    {
                        definition.GetSearchSemantics(semantics, supportedIsoQueryables);
                    }
                }
            }
            return semantics;
        }

        /// <summary>
        /// A null record returns null without asking any provider; otherwise providers are asked in
        /// order and the first non-null viewer is returned.
        /// </summary>
        public static IRecordViewer GetViewerForRecord(String viewName, string xmlRecord, ISchemaInfo ISchemaInfo)
        {
            if (xmlRecord == null)
            {
                return null;
            }

            foreach (ISchemaViewerProvider provider in _list)
            {
                if (provider != null)
                {
                    IRecordViewer ret = provider.GetViewerForRecord(viewName, xmlRecord, ISchemaInfo);
                    if (ret != null)
                    {
                        // We always want to pass on our schema info
                        if (ISchemaInfo != null)
                            ret.SchemaInfo = ISchemaInfo;

                        return ret;
                    }
                }
            }

            // We could just not return a default here and pass on a null, but this gives a nice friendly default display for records 
            // that we have no schema providers for
            SchemaViewer defaultViewer = new SchemaViewer();
            // The fallback viewer keeps the unchanged record string whether or not it parses.
            defaultViewer.RawValue = xmlRecord;

            // See whether it's well-formed
            XmlDocument doc = new XmlDocument();
            bool hasError = false, wellFormed = false;
            try
            {
                // Only XmlException is caught, marking the record as not well-formed; any other
                // exception reaches the caller.
                doc.LoadXml(xmlRecord);

                wellFormed = true;
            }
            catch (XmlException ex)
            {
                wellFormed = false;
            }

            if (!hasError)
            {
                DefaultViewerUserControl defaultUserControl = new DefaultViewerUserControl();
                defaultViewer.UserControl = defaultUserControl;
                defaultViewer.ViewName = viewName;

                // View names are compared case-insensitively; "brief" caps the height at 75 and
                // "summary" at 175, and other names leave MaxHeight unchanged.
                if (viewName.ToLower() == "brief")
                {
                    defaultUserControl.MaxHeight = 75.0;
                }

                if (viewName.ToLower() == "summary")
                {
                    defaultUserControl.MaxHeight = 175.0;
                }

                // ok wellformed is a true statement, but it doesn't mean our benign record was actually valid markup!

                if (wellFormed)
                {
                    // Re-serializes the parsed document with indented formatting, which by default
                    // uses two spaces, so "<a><b/></a>" is shown as "<a>", "  <b />", "</a>" on
                    // three lines.
                    StringWriter stringWriter = new System.IO.StringWriter();
                    XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);
                    xmlWriter.Formatting = Formatting.Indented;

                    doc.WriteTo(xmlWriter);

                    defaultUserControl.textBlock.Text = stringWriter.ToString();
                }
                else
                {
                    // Text that does not parse is shown exactly as received.
                    defaultUserControl.textBlock.Text = xmlRecord;
                }
            }

            return defaultViewer;
        }

        /// <summary>
        /// Builds the same fallback display as GetViewerForRecord but skips the providers, sets no
        /// view name and applies no height limit.
        /// </summary>
        public static IRecordViewer GetDefaultViewerForRecord(string xmlRecord)
        {
            if (xmlRecord == null)
            {
                return null;
            }
            SchemaViewer defaultViewer = new SchemaViewer();
            defaultViewer.RawValue = xmlRecord;

            // See whether it's well-formed
            XmlDocument doc = new XmlDocument();
            bool hasError = false, wellFormed = false;
            try
            {
                doc.LoadXml(xmlRecord);

                wellFormed = true;
            }
            catch (XmlException )
            {
                wellFormed = false;
            }

            if (!hasError)
            {
                DefaultViewerUserControl defaultUserControl = new DefaultViewerUserControl();
                defaultViewer.UserControl = defaultUserControl;

                // ok wellformed is a true statement, but it doesn't mean our benign record was actually valid markup!

                if (wellFormed)
                {
                    StringWriter stringWriter = new System.IO.StringWriter();
                    XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);
                    xmlWriter.Formatting = Formatting.Indented;

                    doc.WriteTo(xmlWriter);

                    defaultUserControl.textBlock.Text = stringWriter.ToString();
                }
                else
                {
                    defaultUserControl.textBlock.Text = xmlRecord;
                }
            }

            return defaultViewer;
        }

        /// <summary>
        /// Returns the first non-null editor in provider order, or null when no provider offers
        /// one; unlike GetViewerForRecord, the schema info is not assigned onto the result.
        /// </summary>
        public static IRecordViewer GetEditorForRecord(IRecordViewer inputRecord, ISchemaInfo ISchemaInfo)
        {
            foreach (ISchemaViewerProvider provider in _list)
            {
                if (provider != null)
                {
                    IRecordViewer ret = provider.GetEditorForRecord(inputRecord, ISchemaInfo);
                    if (ret != null)
                        return ret;
                }
            }

            return null;
        }

        /// <summary>
        /// Stops at the first provider that can edit, so later providers are not asked.
        /// </summary>
        public static bool CanEditMetadataRecord(IRecordViewer inputRecord, ISchemaInfo ISchemaInfo)
        {
            foreach (ISchemaViewerProvider provider in _list)
            {
                if (provider != null && provider.CanEditMetadataRecord(inputRecord, ISchemaInfo))
                {
                    return true;
                }
            }

            return false;
        }

        private static void LoadProvider(string file, bool ignoreFailures)
        {
            try
            {
                // Failures to load one assembly are written to Trace and swallowed here, so the
                // remaining config entries are still loaded.
                LoadProviders(Assembly.LoadFrom(file), false);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Error loading assembly " + file + ":" + ex.ToString());
            }
        }

        private static void LoadProviders(Assembly ar, bool ignoreFailures)
        {
            try
            {
                // If GetTypes throws, the outer catch ends the scan of this assembly, so no
                // Register type in it is invoked.
                foreach (Type t in ar.GetTypes())
                {
                    // Matches by simple type name in any namespace; every "Register" type gets
                    // AddProviders invoked with each shared list (viewer providers, search
                    // semantics providers) it has an overload for, and is expected to append to it.
                    if (t.Name == "Register")
                    {
                        foreach (object list in new object[] { _list, _searchProviders })
                        {
                            // Each list is passed as the single argument, so the binder chooses
                            // the AddProviders overload that matches the list's runtime type.
                            object[] objs = new object[] { list };

                            try
                            {
                                System.Diagnostics.Trace.WriteLine($"About to call AddProviders() on provider {t.Name} [{ar.FullName}] from {ar.Location}");
                                // Static and non-public flags with a null target allow a private
                                // static AddProviders; a Register type lacking an overload for one
                                // list throws here, and the exception is logged as a failed load
                                // for that list only.
                                t.InvokeMember("AddProviders", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, objs);
                                System.Diagnostics.Trace.WriteLine("Load successful.");
                            }
                            catch (Exception ex)
                            {
                                System.Diagnostics.Trace.WriteLine("Load failed.: " + ex.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (!ignoreFailures)
                {
                    System.Diagnostics.Trace.WriteLine("LoadProviders error: " + ex.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Concrete viewer that adds nothing to SchemaViewerBase; the fallback paths create it to hold
    /// the raw record and the default user control.
    /// </summary>
    class SchemaViewer : SchemaViewerBase
    {

    }
}
