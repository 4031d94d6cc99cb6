/*
 * Opens a WMS GetMap URL as a table: it reads the map request's parameters, writes an XML WMS
 * definition file beside a .tab path and registers the table through InteropHelper. CanHandle and
 * Handle share one parsed URL cached in _webUrl. GetWebServiceUrl ignores its argument once the
 * cache is filled, so Cleanup must run before a different record is checked. WmsParams resolves
 * the coordinate system, prompting the user if needed; when none is chosen, Handle only opens an
 * http or https URL with Process.Start. Handle returns a one-item list naming the .tab file and
 * its display alias, or null when nothing is to be opened.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;
using System.Xml;
using LANVARIO.MelsaNex;
using LANVARIO.Ogc.Csw;
using LANVARIO.Ogc.Ows;
using SchemaProviderDefinitions;
using MessageBox=System.Windows.Forms.MessageBox;

namespace LANVARIO.MelsaNex
{
	public class WmsDistributionInfoHandler : IDistributionInfoHandler
	{
		WebServiceUrl _webUrl;

		#region IDistributionInfoHandler Members

		public bool CanHandle(IDistributionInfo info)
		{
            // A URL qualifies only when its request parameter equals GetMap, compared without
            // regard to case.
            WebServiceUrl webUrl = GetWebServiceUrl(info.Url);
            return (webUrl != null) && webUrl.HasParamWithValueIgnoreCase("request", "GetMap");
		}

		public List<FileLaunchInfo> Handle(IDistributionInfo info)
		{
			WebServiceUrl webUrl = GetWebServiceUrl(info.Url);
            // May show a coordinate system dialog before returning.
            WmsParams wmsParams = new WmsParams(webUrl);

            if (String.IsNullOrEmpty(wmsParams.MapBasicCoordSys))
            {
                // Cannot work out coordsys, so just launch the URL
                // the way it came from the XML doc.               
                Uri launchUri;
                // Only absolute http or https URLs are passed to Process.Start; anything else is
                // dropped and null is returned.
                if (Uri.TryCreate(info.Url, UriKind.Absolute, out launchUri) &&
                    (launchUri.Scheme == Uri.UriSchemeHttp || launchUri.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(info.Url);
                }
                return null;
            }
	
			string regPath = InteropHelper.GetPreferencePath(13);
            // Replaces characters Windows forbids in file names, e.g. "Roads: A/B" becomes "Roads_
            // A_B".
            string baseName = Regex.Replace(info.Name, @"[\\\/:\*\?""<>|]", "_");
            // E.g. a 100-character regPath leaves 260 - 100 - 4 - 1 = 155 characters for the name,
            // so the joined path stays within 259 characters.
            int baseNameLength = 260 - regPath.Length - 4 - 1; // 4 for the file extension, 1 for separator
            if (baseNameLength < baseName.Length)
            {
                baseName = baseName.Substring(0, baseNameLength);
            }
            // The name is joined straight onto regPath with no separator added.
            string tablePath = String.Format("{0}{1}{2}", regPath, baseName, ".tab");
            string wmsFilePath = null;

			// An existing table gives three outcomes. Yes rewrites its XML and registers it again
			// at the same path. No asks for a new .tab path through a save dialog. Cancelling that
			// dialog returns null with nothing written.
			if (File.Exists(tablePath))
			{
                if (MessageBox.Show(String.Format(ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.MessageBox.IsFileExists"), tablePath),
                    ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.MessageBox.FileAlreadyExists"),
					MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
				{
					// The XML sits beside the table.
					wmsFilePath = Path.ChangeExtension(tablePath, ".xml");
					WriteWmsFile(wmsFilePath, webUrl, wmsParams);
                    InteropHelper.RegisterWMSTable(wmsFilePath, wmsParams.MapBasicCoordSys, tablePath);
				}
                else
                {
                    SaveFileDialog saveFileDlg = new SaveFileDialog();
                    saveFileDlg.DefaultExt = ".Tab";
                    saveFileDlg.InitialDirectory = regPath;
                    saveFileDlg.Filter = ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.Dialog.Filter.TabFile");

                    if(saveFileDlg.ShowDialog() == DialogResult.OK)
                    {
                        tablePath = saveFileDlg.FileName;
                        wmsFilePath = Path.ChangeExtension(tablePath, ".xml");
                        WriteWmsFile(wmsFilePath, webUrl, wmsParams);
                        InteropHelper.RegisterWMSTable(wmsFilePath, wmsParams.MapBasicCoordSys, tablePath);
                    }
                    else
                    {
                        return null;
                    } 
                }				
			}
			else
			{
				wmsFilePath = Path.ChangeExtension(tablePath, ".xml");
				WriteWmsFile(wmsFilePath, webUrl, wmsParams);
				InteropHelper.RegisterWMSTable(wmsFilePath, wmsParams.MapBasicCoordSys, tablePath);
			}

			List<FileLaunchInfo> launchInfoList = new List<FileLaunchInfo>();
			FileLaunchInfo launchInfo = new FileLaunchInfo(new FileInfo(tablePath));
			// The alias is the record's name as given, before file-name characters were replaced
			// or it was shortened.
			launchInfo.AddParam("TableAlias", info.Name);
			launchInfoList.Add(launchInfo);

			return launchInfoList;
		}

		public void Cleanup()
		{
			// Clearing the cache lets the next CanHandle parse a new URL.
			_webUrl = null;
		}

		#endregion

		WebServiceUrl GetWebServiceUrl(string url)
		{
			if (_webUrl == null)
			{
				_webUrl = WebServiceUrl.Create(url);
			}
			return _webUrl;
		}

		void WriteWmsFile(string xmlFilePath, WebServiceUrl webUrl, WmsParams wmsParams)
		{
			// Overwrites any existing file at this path, and closes it even if writing fails.
			using (FileStream fileStream = new FileStream(xmlFilePath, FileMode.Create))
			using (XmlTextWriter writer = new XmlTextWriter(fileStream, Encoding.UTF8))
			{
				WriteWmsDefinition(writer, webUrl, wmsParams);
			}
		}

		/// <summary>
		/// Writes one MI_WMS_DEFINITION element holding the server URLs, the exception and image
		/// formats, and a Layer with both bounding boxes and the SRS.
		/// </summary>
		void WriteWmsDefinition(XmlTextWriter writer, WebServiceUrl webUrl, WmsParams wmsParams)
		{
			writer.Formatting = Formatting.Indented;
			writer.WriteStartDocument();
			writer.WriteStartElement("MI_WMS_DEFINITION");
			writer.WriteStartAttribute("version");
			writer.WriteString("1.0");
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("wms_version");
			writer.WriteString(wmsParams.Version);
			writer.WriteEndAttribute();
			writer.WriteStartElement("HTTP");
			writer.WriteStartAttribute("GetCapabilities");
			writer.WriteString(webUrl.BaseUrl);
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("GetMap");
			// The GetMap address differs from GetCapabilities only by a trailing ?.
			writer.WriteString(webUrl.BaseUrl + "?");
			writer.WriteEndAttribute();
			writer.WriteEndElement();
			writer.WriteStartElement("Exception");
			writer.WriteStartAttribute("format");
			writer.WriteString("application/vnd.ogc.se_xml");
			writer.WriteEndAttribute();
			writer.WriteEndElement();
			writer.WriteStartElement("Image");
			writer.WriteStartAttribute("bgcolor");
			writer.WriteString("16777215");
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("transparent");
			writer.WriteString("true");
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("format");
			writer.WriteString(wmsParams.Format);
			writer.WriteEndAttribute();
			writer.WriteEndElement();
			writer.WriteStartElement("Layer");
			writer.WriteStartElement("Name");
			writer.WriteString(wmsParams.Layers);
			writer.WriteEndElement();
			writer.WriteStartElement("Style");
			writer.WriteEndElement();
			// LatLonBoundingBox is always the whole world; only BoundingBox below uses the
			// request's bbox.
			BoundingBox bb = new BoundingBox(-180, -90, 180, 90); // Fall back Whole world default
			writer.WriteStartElement("LatLonBoundingBox");
			writer.WriteStartAttribute("minx");
			// Invariant culture keeps . as the decimal separator, e.g. 12.5 rather than 12,5 on a
			// German system.
			writer.WriteString(bb.LowerCornerXY.X.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("SRS");
			writer.WriteString(wmsParams.Srs);
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("miny");
			writer.WriteString(bb.LowerCornerXY.Y.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("maxx");
			writer.WriteString(bb.UpperCornerXY.X.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("maxy");
			writer.WriteString(bb.UpperCornerXY.Y.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndAttribute();
			writer.WriteEndElement();
			bb = wmsParams.Bbox;
			writer.WriteStartElement("BoundingBox");
			writer.WriteStartAttribute("minx");
			writer.WriteString(bb.LowerCornerXY.X.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("SRS");
			writer.WriteString(wmsParams.Srs);
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("miny");
			writer.WriteString(bb.LowerCornerXY.Y.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("maxx");
			writer.WriteString(bb.UpperCornerXY.X.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndAttribute();
			writer.WriteStartAttribute("maxy");
			writer.WriteString(bb.UpperCornerXY.Y.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndAttribute();
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteStartElement("SRS");
			writer.WriteString(wmsParams.Srs);
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Flush();
		}
	}

	/// <summary>
	/// Reads srs, version, format, layers and bbox from the GetMap URL, filling defaults where
	/// values are missing or cannot be parsed.
	/// </summary>
	internal class WmsParams
	{
		const string DEFAULT_FORMAT = "image/png";
		const string DEFAULT_VERSION = "1.1.1";

		string _srs;
		string _mapbasicCoordSys;
		string _version;
		string _format;
		string _layers;
		BoundingBox _bbox;

		public WmsParams(WebServiceUrl webUrl)
		{
            // srs is tried first; crs is read only when srs is missing or empty.
            _srs = webUrl.GetParam("srs");
            if (String.IsNullOrEmpty(_srs))
            {
                _srs = webUrl.GetParam("crs");
            }
            // Only a value with an epsg: prefix, matched without regard to case, is converted
            // directly to a coordinate system string.
            if (!String.IsNullOrEmpty(_srs) && _srs.ToLowerInvariant().StartsWith("epsg:"))
            {
                _mapbasicCoordSys = InteropHelper.GetCoordSysFromEPSG(_srs);
            }
            if (String.IsNullOrEmpty(_mapbasicCoordSys))
            {
                // Allow user to specify how to handle a missing or non-EPSG CRS/SRS (e.g. CRS:84)
                string epsgCode = "-1";
                // Repeats the dialog until the chosen system maps to an EPSG code, because _srs is
                // rebuilt from that code. GetEPSGFromCoordSys returning null or "-1" counts as no
                // code.
                do
                {              
                    _mapbasicCoordSys = InteropHelper.SelectCoordinateSystem();
                    if (String.IsNullOrEmpty(_mapbasicCoordSys))
                    {
                        // User has hit Cancel on the Coordinate selection dialog
                        return;
                    }
                    epsgCode = InteropHelper.GetEPSGFromCoordSys(_mapbasicCoordSys);
                } while (epsgCode == null || epsgCode == "-1");
                _srs = String.Format("epsg:{0}", epsgCode);
            }
			

			// Reached only when a coordinate system was found. After a cancel, version, format,
			// layers and the bounding box stay null, which Handle never reads because it stops on
			// the empty coordinate system. Missing or empty version and format fall back to 1.1.1
			// and image/png.
			_version = webUrl.GetParamUseDefaultIfNullOrEmpty("version", DEFAULT_VERSION);
			_format = webUrl.GetParamUseDefaultIfNullOrEmpty("format", DEFAULT_FORMAT);
			_layers = webUrl.GetParam("layers");
			string bboxString = webUrl.GetParam("bbox");
			if (!String.IsNullOrEmpty(bboxString))
			{
				String[] coordinates = bboxString.Split(new char[] { ',' });
				// Needs at least four comma-separated values; any after the fourth are ignored.
				// E.g. "-10.5,35,5,45" gives minx -10.5, miny 35, maxx 5 and maxy 45.
				if (coordinates.Length > 3)
				{
					// Extract bounding box
					double minlong = -180;
					double minlat = -90;
					double maxlong = 180;
					double maxlat = 90;
					try
					{
						minlong = Double.Parse(coordinates[0],
							System.Globalization.NumberStyles.Float,
							System.Globalization.CultureInfo.InvariantCulture);
						minlat = Double.Parse(coordinates[1],
							System.Globalization.NumberStyles.Float,
							System.Globalization.CultureInfo.InvariantCulture);
						maxlong = Double.Parse(coordinates[2],
							System.Globalization.NumberStyles.Float,
							System.Globalization.CultureInfo.InvariantCulture);
						maxlat = Double.Parse(coordinates[3],
							System.Globalization.NumberStyles.Float,
							System.Globalization.CultureInfo.InvariantCulture);
						// Assigned only after all four parses succeed, so one bad number discards
						// the rest and the whole-world box below is used.
						_bbox = new BoundingBox(minlong, minlat, maxlong, maxlat);
					}
					catch
					{
					}
				}
			}
			if (_bbox == null)
			{
				// Fall back Whole world default
				_bbox = new BoundingBox(-180, -90, 180, 90);
			}
		}

		public string Srs
		{
			get { return _srs; }
		}

		public string MapBasicCoordSys
		{
			get { return _mapbasicCoordSys; }
		}

		public string Version
		{
			get { return _version; }
		}

		public string Format
		{
			get { return _format; }
		}

		public string Layers
		{
			get { return _layers; }
		}

		public BoundingBox Bbox
		{
			get { return _bbox; }
		}
	}
}
