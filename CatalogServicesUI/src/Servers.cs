using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;

namespace CatalogServicesUI
{
    /// <summary>
    /// The user's catalog server list. It is kept in an XML file (Constants.ServersXmlFileName) of
    /// the form &lt;Servers&gt;&lt;Server Alias=".." Url=".." .../&gt;&lt;/Servers&gt;; the catalogs that
    /// the library service reports are added on loading and never written.
    /// </summary>
    public class Servers : ObservableCollection<Server>
    {
        /// <summary>
        /// When set, Load adds a server for each catalog address that it reports.
        /// </summary>
        public ILibSrvcCSWURLAccessor CSWURLAccessor { get; set; }

        /// <summary>
        /// Replaces the list with the servers of the file (a folder stands for the file of that name
        /// in it), then adds the library service's catalogs. A file that does not exist yet gives an
        /// empty list; a file that cannot be read throws.
        /// </summary>
        public void Load(string xmlPath)
        {
            xmlPath = ServersFilePath(xmlPath);
            Clear();
            if (File.Exists(xmlPath))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(xmlPath);
                foreach (XmlElement node in doc.DocumentElement.SelectNodes("Server"))
                {
                    Server server = new Server();
                    server.Alias = node.GetAttribute("Alias");
                    server.Url = node.GetAttribute("Url");
                    server.Description = Attribute(node, "Description");
                    server.Type = Attribute(node, "Type");
                    server.Version = Attribute(node, "Version");
                    server.DefaultGetRecordsOutputSchema = Attribute(node, "DefaultGetRecordsOutputSchema");
                    server.DefaultGetRecordByIDOutputSchema = Attribute(node, "DefaultGetRecordByIDOutputSchema");
                    server.Browsable = node.GetAttribute("Browsable") != "false";
                    server.IsDataCatalog = node.GetAttribute("IsDataCatalog") == "true";
                    server.RequiresQueryNamespaces = node.GetAttribute("RequiresQueryNamespaces") == "true";
                    Add(server);
                }
            }

            if (CSWURLAccessor != null)
            {
                ObservableCollection<string> urls = new ObservableCollection<string>();
                CSWURLAccessor.GetCatalogURLS(urls);
                foreach (string url in urls)
                {
                    if (!String.IsNullOrEmpty(url) && FetchByURL(url) == null)
                    {
                        Server server = new Server();
                        server.Alias = url;
                        server.Url = url;
                        server.IsLibraryCatalog = true;
                        Add(server);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the user's servers, leaving out those of the library service.
        /// </summary>
        public void Write(string xmlPath)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(ServersFilePath(xmlPath), settings))
            {
                writer.WriteStartElement("Servers");
                foreach (Server server in this)
                {
                    if (server.IsLibraryCatalog)
                        continue;
                    writer.WriteStartElement("Server");
                    WriteAttribute(writer, "Alias", server.Alias ?? "");
                    WriteAttribute(writer, "Url", server.Url ?? "");
                    WriteAttribute(writer, "Description", server.Description);
                    WriteAttribute(writer, "Type", server.Type);
                    WriteAttribute(writer, "Version", server.Version);
                    WriteAttribute(writer, "DefaultGetRecordsOutputSchema", server.DefaultGetRecordsOutputSchema);
                    WriteAttribute(writer, "DefaultGetRecordByIDOutputSchema", server.DefaultGetRecordByIDOutputSchema);
                    WriteAttribute(writer, "Browsable", XmlConvert.ToString(server.Browsable));
                    WriteAttribute(writer, "IsDataCatalog", XmlConvert.ToString(server.IsDataCatalog));
                    WriteAttribute(writer, "RequiresQueryNamespaces", XmlConvert.ToString(server.RequiresQueryNamespaces));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// The server with this address, or null.
        /// </summary>
        public Server FetchByURL(string url)
        {
            foreach (Server server in this)
            {
                if (String.Equals(server.Url, url, StringComparison.OrdinalIgnoreCase))
                    return server;
            }
            return null;
        }

        private static string Attribute(XmlElement node, string name)
        {
            return node.HasAttribute(name) ? node.GetAttribute(name) : null;
        }

        private static void WriteAttribute(XmlWriter writer, string name, string value)
        {
            if (value != null)
                writer.WriteAttributeString(name, value);
        }

        private static string ServersFilePath(string path)
        {
            return Directory.Exists(path) ? Path.Combine(path, Constants.ServersXmlFileName) : path;
        }
    }
}
