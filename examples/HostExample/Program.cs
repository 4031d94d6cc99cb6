/*
 * Drives MetadataManager from a console. It writes a one-server list into a temporary folder, then
 * fills the host object's Answers table with replies keyed by call text such as "FrontWindow()".
 * Next it runs the entry points one after another while a shown Form supplies the parent window
 * handle. Call wraps each entry so that a throw is printed and the next entry still runs. Call
 * also prints only the host commands appended during that one entry.
 */
using System;
using System.IO;
using System.Windows.Forms;
using LANVARIO.MelsaNex;
using TeltaTro.MelsaNex.Interop;

namespace HostExample
{
    /// <summary>
    /// Does the host's part and no more: a plain main window stands for the host's frame window,
    /// the host stand-in is given its answers, a server list points at the catalog server on
    /// 127.0.0.1, and MetadataManager's entry points are called in the order the host's MapBasic
    /// application calls them. Each call prints what it returns, or the error it raises, and the
    /// host commands it sent.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The one host object shared by Main, which fills its Answers, and Call, which reads its
        /// Commands.
        /// </summary>
        private static readonly TeltaTroApplication _host = InteropServices.TeltaTroApplication;

        [STAThread]
        static void Main(string[] args)
        {
            // An optional first argument replaces the catalog URL, for example the BaseUrl that
            // CswServer prints when started with port 0.
            string catalogUrl = args.Length > 0 ? args[0] : "http://127.0.0.1:8080/";
            string userFolder = Path.Combine(Path.GetTempPath(), "HostExample");
            // CreateDirectory does nothing when the folder already exists, and it must run before
            // WriteAllText, which fails on a missing folder.
            Directory.CreateDirectory(userFolder);
            string serverList = Path.Combine(userFolder, "MICSWServers.xml");
            // The list is rewritten on every run, with one Server element whose Url is catalogUrl.
            File.WriteAllText(serverList, "<Servers><Server Alias=\"Local catalog\" Url=\"" + catalogUrl + "\" /></Servers>");
            // Only this path is handed out in the answers; the file itself is not created here.
            string table = Path.Combine(userFolder, "Roads.tab");

            // The host's answers: user folder, one map window and its bounds, coordinate systems,
            // preference paths and the table the metadata calls are about.
            _host.Answers["GetFolderPath$(" + (int)FolderPathCode.TeltaTroUserData + ")"] = userFolder;
            _host.Answers["FrontWindow()"] = "7";
            _host.Answers["NumWindows()"] = "1";
            _host.Answers["WindowId(1)"] = "7";
            // Answers are strings, so the window type code goes in as its number in text.
            _host.Answers["WindowInfo(7," + (int)WindowInquireCode.WinInfoWindowType + ")"] = ((int)WindowTypeCode.MapWindowType).ToString();
            _host.Answers["WindowInfo(7," + (int)WindowInquireCode.WinInfoWindowName + ")"] = "Roads Map";
            _host.Answers["SessionInfo(" + InteropServices.SessionAttributes.CoordSysClause + ")"] = "Earth Projection 1, 104";
            string[] bounds = { "-10.5", "35.25", "30", "60.75" };
            // BoundsXLow gets -10.5 and the three codes after it get 35.25, 30 and 60.75 in turn.
            for (int i = 0; i < 4; i++)
            {
                _host.Answers["MapperInfo(7, " + (InteropServices.MapperInfoType.BoundsXLow + i) + ")"] = bounds[i];
            }
            // There are 14 keys, for preference codes 0 through 13, and each one answers with the
            // user folder.
            for (int preference = 0; preference <= 13; preference++)
            {
                _host.Answers["GetPreferencePath$(" + preference + ")"] = userFolder;
            }
            // Table number 1 answers "Roads", and the next key turns "Roads" into the table file
            // path, so LocateMetadataForTable(…, 1, …) can reach the file.
            _host.Answers["TableInfo(1, " + InteropServices.TableAttributes.TableName + ")"] = "Roads";
            _host.Answers["TableInfo(Roads, " + (int)TableInquireCode.TableInfoFile + ")"] = table;
            _host.Answers["libraryserviceinfo(1)"] = "0";
            _host.MBApplications.Add(new TeltaTro.MapBasicApplication("CatalogBrowser.mbx"));

            // The using block keeps the frame window alive through every call, Dispose included,
            // and closes it afterwards.
            using (Form frame = new Form())
            {
                frame.Text = "Host frame window";
                frame.Show();
                int hMainWnd = frame.Handle.ToInt32();

                // Entries that return nothing are wrapped to return null, which Call prints as
                // "(no value)".
                Call("RegisterApplicationName", () => { MetadataManager.RegisterApplicationName("CatalogBrowser.mbx"); return null; });
                Call("GetResItemStr", () => MetadataManager.GetResItemStr("MBX.TAB_METADATA_KEY"));
                Call("GetConfigPropertyAsBool", () => MetadataManager.GetConfigPropertyAsBool("Debug"));
                Call("GetOptionPropertyAsBool", () => MetadataManager.GetOptionPropertyAsBool("showlayercontrolmenuoptions"));
                Call("HasEditableServers", () => MetadataManager.HasEditableServers(serverList));
                Call("SearchCatalogs", () => { MetadataManager.SearchCatalogs(hMainWnd, serverList, null); return null; });
                Call("MapperChanged", () => { MetadataManager.MapperChanged(); return null; });
                Call("SelectionChanged", () => { MetadataManager.SelectionChanged("Roads"); return null; });
                Call("MapperClosed", () => { MetadataManager.MapperClosed(7, "Roads Map"); return null; });
                Call("MaintainCatalogServers", () => { MetadataManager.MaintainCatalogServers(hMainWnd, serverList); return null; });
                Call("LocateMetadataForTable", () => MetadataManager.LocateMetadataForTable(hMainWnd, 1, serverList));
                Call("CreateViewMetadata", () => MetadataManager.CreateViewMetadata(hMainWnd, "", table, serverList, catalogUrl, ""));
                Call("ViewMetadataByUID", () => MetadataManager.ViewMetadataByUID(hMainWnd, "rec-001", table, serverList, catalogUrl, ""));
                Call("FireErrorRaised", () => { MetadataManager.FireErrorRaised(1, "Example error", "Main"); return null; });
                // Dispose comes last, after every other entry point has had its turn.
                Call("Dispose", () => { MetadataManager.Dispose(); return null; });
            }
        }

        private static void Call(string entry, Func<object> call)
        {
            // Taking the count first means the loop below prints only this entry's commands; for
            // example, 3 commands before and 5 after prints indices 3 and 4.
            int sent = _host.Commands.Count;
            try
            {
                object result = call();
                Console.WriteLine("{0} -> {1}", entry, result ?? "(no value)");
            }
            catch (Exception ex)
            {
                // Every exception is caught here, so one failing entry does not stop the entries
                // after it.
                Console.WriteLine("{0} raised {1}: {2}", entry, ex.GetType().Name, ex.Message);
            }
            for (int i = sent; i < _host.Commands.Count; i++)
            {
                Console.WriteLine("    host command: {0}", _host.Commands[i]);
            }
        }
    }
}
