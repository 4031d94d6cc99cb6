/*
 * Loads pairs of coordinate-system names from an XML file into two dictionaries, one for each
 * direction, and translates a name either way. LoadTranslations is the only code that fills the
 * maps. A failed load is traced and still returns a translator, which may be empty or hold only
 * the entries read before the error. Both lookups return their input unchanged when no entry
 * exists, so unmapped names pass through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Diagnostics;

namespace LANVARIO.MelsaNex
{
    class CoordSysTranslator
    {

        private Dictionary<string, string> _teltaTroToExternal = new Dictionary<string,string>();
        private Dictionary<string, string> _externalToTeltaTro = new Dictionary<string, string>();


        public static CoordSysTranslator LoadTranslations(string file)
        {
            CoordSysTranslator rtn = new CoordSysTranslator();

            try
            {
                XmlDocument translationDoc = new XmlDocument();
                // With no resolver, Load does not fetch external DTDs or entities that the file
                // refers to.
                translationDoc.XmlResolver = null;
                translationDoc.Load(file);
                // The XPath is absolute, so a file with a different root element yields no nodes
                // and an empty translator.
                XmlNodeList nodes = translationDoc.DocumentElement.SelectNodes("/configuration/CrsTranslations/Translation");
                foreach (XmlNode node in nodes)
                {
                    // A repeated name takes the later translation, in both maps alike.
                    rtn._teltaTroToExternal[node.Attributes["TeltaTro"].Value] = node.Attributes["External"].Value;
                    rtn._externalToTeltaTro[node.Attributes["External"].Value] = node.Attributes["TeltaTro"].Value;
                }

            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("Error loading CoordSys Translations from file '{0}'. Error: {1}", file, ex.Message));
            }

            return rtn;
        }



        public string TeltaTroToExternal(string teltaTroCoordSys)
        {
            string val = "";
            // An unmapped name comes back as it is; for example, "X" with no entry returns "X".
            if (!_teltaTroToExternal.TryGetValue(teltaTroCoordSys, out val))
            {
                return teltaTroCoordSys;
            }

            return val;
        }

        public string ExternalToTeltaTro(string externalCoordSys)
        {
            string val = "";
            if (!_externalToTeltaTro.TryGetValue(externalCoordSys, out val))
            {
                return externalCoordSys;
            }

            return val;

        }
    }
}
