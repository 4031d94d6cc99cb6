/*
 * Holds one metadata record for a table and converts it to and from an XML document whose elements
 * use the mimd prefix and namespace. WriteXML writes the fields in a fixed element order, and
 * ReadXML finds each one by name with XPath. Table types are mapped by list position between
 * localized display names and fixed XML tokens. Setters for the required text fields record
 * validation errors and raise change notifications, but those notifications are dropped until
 * CompletedLoading is set, so a load through ReadXML stays quiet. Dirty and valid state combine
 * the record's own flags with those of its coordinate system, bounding box, keyword list and
 * category list, and BeginEdit, CancelEdit and EndEdit keep, restore and discard a snapshot held
 * in a second instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Globalization;
using System.ComponentModel;
using System.Linq;


namespace MimdSchemaProvider
{
    /// <summary>
    /// IEditableObject is served by a private snapshot instance of this same class, and IDisposable
    /// only drops the record-changed delegate.
    /// </summary>
    public class MimdSchema : MimdSchemaBase, IEditableObject, IDisposable
    {
        /// <summary>
        /// The notifying setters, the child RecordChanged events and list changes all end up here.
        /// The call reaches the base only once CompletedLoading is true. Until then the
        /// notification is dropped, not queued, so nothing raised during construction or a ReadXML
        /// load is delivered later.
        /// </summary>
        internal override void OnRecordChanged(object sender, EventArgs e)
        {
            if (_completedLoading)
                base.OnRecordChanged(sender, e);
        }

        /// <summary>
        /// Starts false and changes only through CompletedLoading.
        /// </summary>
        private bool _completedLoading = false;

        /// <summary>
        /// Setting this back to false silences change notifications again. It has no effect on
        /// dirty flags or validation errors, which the setters keep updating either way.
        /// </summary>
        public bool CompletedLoading
        {
            get
            {
                return _completedLoading;
            }
            set
            {
                _completedLoading = value;
            }
        }

        #region Constructor and Destructor

        /// <summary>
        /// Reading CoordinateSystem, BoundingBox, Keywords and Categories here creates each of them
        /// through its lazy getter. So after construction _coordinateSystem and _boundingBox are
        /// non-null, which WriteXML needs because it reads those fields directly.
        /// </summary>
        public MimdSchema()
        {
            PopulateTableTypeXMLList();
            //Event Handler Setup
            CoordinateSystem.RecordChanged += OnRecordChanged;
            // The handlers are attached to the instances created just now. An instance assigned
            // later through the BoundingBox, CoordinateSystem, Keywords or Categories setter gets
            // no handler from this class.
            BoundingBox.RecordChanged += OnRecordChanged;
            Keywords.CollectionChangedEvent += OnStringObjectsChanged;
            Categories.CollectionChangedEvent += OnStringObjectsChanged;
        }

        /// <summary>
        /// An added, changed or deleted keyword or category makes the record dirty. A deleted
        /// entry leaves no dirty item behind, so the record itself carries the flag.
        /// </summary>
        private void OnStringObjectsChanged(object sender, EventArgs e)
        {
            // Sets the base flag directly rather than through the override, then notifies through
            // the gated OnRecordChanged.
            base.IsDirty = true;
            OnRecordChanged(sender, e);
        }

        /// <summary>
        /// Fills the XML tokens in the same order in which TableTypes fills its localized names, 19
        /// entries each. SwitchStringValues pairs the two lists by index, so an entry added to one
        /// belongs at the same position in the other. For example, Wms is the tenth entry here and
        /// WMS_TABLE_TYPE_UI is the tenth in TableTypes, so both sit at index 9.
        /// </summary>
        private void PopulateTableTypeXMLList()
        {
            _tableTypesXML = new List<string>();
            _tableTypesXML.Add(NATIVE_TABLE_TYPE);
            _tableTypesXML.Add(DBASE_TABLE_TYPE);
            _tableTypesXML.Add(ASCII_TABLE_TYPE);
            _tableTypesXML.Add(SHAPEFILE_TABLE_TYPE);
            _tableTypesXML.Add(ACCESS_TABLE_TYPE);
            _tableTypesXML.Add(SERVER_TABLE_TYPE);
            _tableTypesXML.Add(VIEW_TABLE_TYPE);
            _tableTypesXML.Add(SEAMLESS_TABLE_TYPE);
            _tableTypesXML.Add(RASTER_TABLE_TYPE);
            _tableTypesXML.Add(WMS_TABLE_TYPE);
            _tableTypesXML.Add(WFS_TABLE_TYPE);
            _tableTypesXML.Add(FME_TABLE_TYPE);
            _tableTypesXML.Add(GRID_TABLE_TYPE);
            _tableTypesXML.Add(DRILLDOWN_TABLE_TYPE);
            _tableTypesXML.Add(ADONET_TABLE_TYPE);
            _tableTypesXML.Add(EXTENSION_TABLE_TYPE);
            _tableTypesXML.Add(MEMTABLE_TABLE_TYPE);
            _tableTypesXML.Add(RESULTSET_TABLE_TYPE);
            _tableTypesXML.Add(TILESERVER_TABLE_TYPE); 
        }

        /// <summary>
        /// Finds searchString in searchList and returns the entry at the same index in switchList.
        /// The scan stops at the first match, and with no match the input comes back unchanged. For
        /// example, searching for WFS in the token list matches Wfs at index 10 and returns
        /// TableTypes[10], the localized name. The index is used on switchList, so that list needs
        /// at least as many entries as searchList.
        /// </summary>
        private string SwitchStringValues(List<string> searchList, List<string> switchList, string searchString)
        {
            int index = 0;
            string returnString = searchString;
            foreach (var s in searchList)
            {
                // Ordinal comparison that ignores case, so wms, WMS and Wms all match the token
                // Wms, and no culture-specific casing rules apply.
                if (string.Compare(s, searchString, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    returnString= switchList[index];
                    break;
                }
                index++;
            }
            return returnString;
        }

        #region WriteXML
        /// <summary>
        /// Serializes the record into an indented XML string with no declaration. Identifier,
        /// title, description and file path are written even when empty. Each list produces one
        /// repeated element per non-empty entry with no wrapper, and most optional fields appear
        /// only when they hold a value. Dates are written as yyyy-MM-dd in the invariant culture,
        /// so an unset DateTime appears as 0001-01-01. ReadXML finds each element by name, so it
        /// does not depend on this order.
        /// </summary>
        public string WriteXML()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            // Entitize writes line breaks inside text values as character references. Multi-line
            // notes or descriptions therefore keep their exact line endings when parsed back,
            // instead of being normalized by the XML reader.
            settings.NewLineHandling = NewLineHandling.Entitize;
            settings.Indent = true;
            settings.IndentChars = "   ";
            // With the declaration omitted, WriteStartDocument below writes nothing, and the
            // string starts at the root element.
            settings.OmitXmlDeclaration = true;

            StringBuilder sb = new StringBuilder();
            XmlWriter mdWriter = XmlWriter.Create(sb, settings);

            //Write XML Document
            mdWriter.WriteStartDocument();
            // Root element Metadata. Every child below is written with the same prefix and
            // namespace, which ReadXML queries through the mimd prefix of the caller's namespace
            // manager.
            mdWriter.WriteStartElement(MIMD_PREFIX, METADATA_ELEMENT_XML, MIMD_NAMESPACE);
            // Passing the xmlns prefix with a null namespace makes XmlWriter emit namespace
            // declarations such as xmlns:gco on the root.
            mdWriter.WriteAttributeString(XMLNS_PREFIX, GCO_PREFIX, null, GCO_NAMESPACE);
            mdWriter.WriteAttributeString(XMLNS_PREFIX, GMD_PREFIX, null, GMD_NAMESPACE);
            mdWriter.WriteAttributeString(XMLNS_PREFIX, XS_PREFIX, null, XS_NAMESPACE);

            // identifier Element
            mdWriter.WriteElementString(MIMD_PREFIX, IDENTIFIER_ELEMENT_XML, MIMD_NAMESPACE, _identifier);

            // title Element
            mdWriter.WriteElementString(MIMD_PREFIX, TITLE_ELEMENT_XML, MIMD_NAMESPACE, _title);

            // description Element
            mdWriter.WriteElementString(MIMD_PREFIX, DESCRIPTION_ELEMENT_XML, MIMD_NAMESPACE, _description);

            // keyword(s) Element
            if (_keywords != null && _keywords.Count > 0)
            {
                // Entries whose Value is null or empty are skipped. A list of three with one blank
                // entry therefore writes two keyword elements, and reading back yields two
                // entries.
                foreach (StringObject tempKeyword in _keywords)
                {
                    if (!string.IsNullOrEmpty(tempKeyword.Value))
                        mdWriter.WriteElementString(MIMD_PREFIX, KEYWORD_ELEMENT_XML, MIMD_NAMESPACE, tempKeyword.Value);
                }
            }

            // category Element
            if (_categories != null && _categories.Count > 0)
            {
                foreach (StringObject tempCategory in _categories)
                {
                    if (!string.IsNullOrEmpty(tempCategory.Value))
                        mdWriter.WriteElementString(MIMD_PREFIX, CATEGORY_ELEMENT_XML, MIMD_NAMESPACE, tempCategory.Value);
                }
            }

            // filePath Element
            mdWriter.WriteElementString(MIMD_PREFIX, FILEPATH_ELEMENT_XML, MIMD_NAMESPACE, _filepath);

            // modifiedDateStamp Element
            mdWriter.WriteElementString(MIMD_PREFIX, MODIFIEDDATESTAMP_ELEMENT_XML, MIMD_NAMESPACE, _modifiedDateStamp.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));

            // createdDateStamp Element
            mdWriter.WriteElementString(MIMD_PREFIX, CREATEDDATESTAMP_ELEMENT_XML, MIMD_NAMESPACE, _createdDateStamp.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));

            // tableType Element
            if (!string.IsNullOrEmpty(_tableType))
            {
                // TableType holds the localized display name, and it is mapped to the fixed token
                // by position. For example, the display name at index 3 of TableTypes is written
                // as Shapefile. A value not found in TableTypes is written unchanged.
                mdWriter.WriteElementString(MIMD_PREFIX, TABLETYPE_ELEMENT_XML, MIMD_NAMESPACE, SwitchStringValues(TableTypes, _tableTypesXML, _tableType));
            }

            // coordinateSystem Element
            if (_coordinateSystem.Code != null && _coordinateSystem.CodeSpace != null)
            {
                // Written only when both Code and CodeSpace are non-null. An empty string counts
                // as present and produces an empty child element.
                mdWriter.WriteStartElement(MIMD_PREFIX, COORDINATE_SYSTEM_ELEMENT_XML, MIMD_NAMESPACE);
                mdWriter.WriteElementString(MIMD_PREFIX, CODE_ELEMENT_XML, MIMD_NAMESPACE, _coordinateSystem.Code);
                mdWriter.WriteElementString(MIMD_PREFIX, CODESPACE_ELEMENT_XML, MIMD_NAMESPACE, _coordinateSystem.CodeSpace);
                mdWriter.WriteEndElement();
            }

            // boundingBox Element
            if (_boundingBox != null)
            {
                // The constructor creates the bounding box, so unless null is assigned later this
                // element is written even for an untouched box, with zeros. Each decimal uses the
                // invariant culture, so 12.5 is written as 12.5 on any machine, matching the
                // invariant parse in ReadXML.
                mdWriter.WriteStartElement(MIMD_PREFIX, BOUNDINGBOX_ELEMENT_XML, MIMD_NAMESPACE);
                mdWriter.WriteElementString(MIMD_PREFIX, WESTBOUNDLONGITUDE_ELEMENT_XML, MIMD_NAMESPACE, BoundingBox.WestBoundLongitude.ToString(CultureInfo.InvariantCulture));
                mdWriter.WriteElementString(MIMD_PREFIX, SOUTHBOUNDLATITUDE_ELEMENT_XML, MIMD_NAMESPACE, BoundingBox.SouthBoundLatitude.ToString(CultureInfo.InvariantCulture));
                mdWriter.WriteElementString(MIMD_PREFIX, EASTBOUNDLONGITUDE_ELEMENT_XML, MIMD_NAMESPACE, BoundingBox.EastBoundLongitude.ToString(CultureInfo.InvariantCulture));
                mdWriter.WriteElementString(MIMD_PREFIX, NORTHBOUNDLATITUDE_ELEMENT_XML, MIMD_NAMESPACE, BoundingBox.NorthBoundLatitude.ToString(CultureInfo.InvariantCulture));
                mdWriter.WriteEndElement();
            }

            // vendor Element
            if (!string.IsNullOrEmpty(_vendor))
            {
                mdWriter.WriteElementString(MIMD_PREFIX, VENDOR_ELEMENT_XML, MIMD_NAMESPACE, _vendor);
            }

            // mappable Element
            if (_mappable != null)
            {
                // ToString on the nullable bool gives True or False, and lowercasing yields true
                // or false, which ReadXML's Convert.ToBoolean accepts. Null leaves the element
                // out.
                mdWriter.WriteElementString(MIMD_PREFIX, MAPPABLE_ELEMENT_XML, MIMD_NAMESPACE, _mappable.ToString().ToLower());
            }

            // thumbnail Element
            if (!string.IsNullOrEmpty(_thumbnail))
            {
                mdWriter.WriteElementString(MIMD_PREFIX, THUMBNAIL_ELEMENT_XML, MIMD_NAMESPACE, _thumbnail);
            }

            // notes Element
            if (!string.IsNullOrEmpty(_notes))
            {
                mdWriter.WriteElementString(MIMD_PREFIX, NOTES_ELEMENT_XML, MIMD_NAMESPACE, _notes);
            }

            // Closes the root element, and WriteEndDocument then closes anything still open.
            mdWriter.WriteEndElement();
            mdWriter.WriteEndDocument();
            mdWriter.Flush();
            // The StringBuilder outlives the writer, so its text is read after Close.
            mdWriter.Close();
            mdWriter = null;
            return sb.ToString();
        }
        #endregion

        #region ReadXML
        /// <summary>
        /// Fills this record from a document whose root holds mimd elements. xnm must map the
        /// prefix mimd to the namespace the elements use, and the document must have a root
        /// element. A missing element leaves its property as it was, and a missing required element
        /// adds no validation error because its setter is never called. Keywords and categories are
        /// appended to the current lists, so reading twice duplicates entries. Bad date, coordinate
        /// or mappable text throws FormatException and stops the read part way, keeping the fields
        /// already set.
        /// </summary>
        public void ReadXML(XmlDocument xmlDoc, XmlNamespaceManager xnm)
        {
            #region Variables
            // Utility Variables
            XmlNode metadataNode = null;
            XmlNodeList metadataNodeList = null;
            #endregion

            #region identifier
            // A relative path from the root searches only its direct children and returns the
            // first match, so later duplicates are ignored.
            metadataNode = xmlDoc.DocumentElement.SelectSingleNode("mimd:" + IDENTIFIER_ELEMENT_XML, xnm);
            if (metadataNode != null)
            {
                // Identifier has a plain setter, so this records no error and raises no
                // notification.
                Identifier = metadataNode.InnerText;
            }
            #endregion identifier

            #region title
            metadataNode = xmlDoc.DocumentElement.SelectSingleNode("mimd:" + TITLE_ELEMENT_XML, xnm);
            if (metadataNode != null)
            {
                // An empty title element reaches the setter as empty text and adds the Title
                // validation error.
                Title = metadataNode.InnerText;
            }
            #endregion title

            #region description
            metadataNode = xmlDoc.DocumentElement.SelectSingleNode("mimd:" + DESCRIPTION_ELEMENT_XML, xnm);
            if (metadataNode != null)
            {
                Description = metadataNode.InnerText;
            }
            #endregion description

            #region keyword(s)
            // SelectNodes returns the matching children of the root in document order, so the
            // keyword order in the file is kept.
            metadataNodeList = xmlDoc.DocumentElement.SelectNodes("mimd:" + KEYWORD_ELEMENT_XML, xnm);
            if (metadataNodeList != null)
            {
                foreach (XmlNode keyword in metadataNodeList)
                {
                    if (keyword != null)
                    {
                        Keywords.Add(new StringObject(keyword.InnerText));
                    }
                }
            }
            #endregion keyword

            #region category
            metadataNodeList = xmlDoc.DocumentElement.SelectNodes("mimd:" + CATEGORY_ELEMENT_XML, xnm);
            if (metadataNodeList != null)
            {
                foreach (XmlNode category in metadataNodeList)
                {
                    // An empty category element still adds an entry with an empty value, which
                    // WriteXML later skips.
                    Categories.Add(new StringObject(category.InnerText));
                }
            }
            #endregion category

            #region filePath
            metadataNode = xmlDoc.DocumentElement.SelectSingleNode("mimd:" + FILEPATH_ELEMENT_XML, xnm);
            if (metadataNode != null)
            {
                // An empty filePath element sets an empty path, which the setter records as a
                // FilePath validation error.
                FilePath = metadataNode.InnerText;
            }
            #endregion filePath

            #region modifiedDateStamp
            metadataNode = xmlDoc.DocumentElement.SelectSingleNode("mimd:" + MODIFIEDDATESTAMP_ELEMENT_XML, xnm);
            if (metadataNode != null && !string.IsNullOrEmpty(metadataNode.InnerText))
            {
                // Empty text is skipped above. Other text is parsed with the invariant culture and
                // its Gregorian calendar, which reads the yyyy-MM-dd form that WriteXML produces
                // on any machine. Text that does not parse throws FormatException. .Date drops any
                // time of day.
                ModifiedDateStamp = Convert.ToDateTime(metadataNode.InnerText, CultureInfo.InvariantCulture).Date;
            }
            #endregion modifiedDateStamp

            #region createdDateStamp
            metadataNode = xmlDoc.DocumentElement.SelectSingleNode("mimd:" + CREATEDDATESTAMP_ELEMENT_XML, xnm);
            if (metadataNode != null && !string.IsNullOrEmpty(metadataNode.InnerText))
            {
                // Same parse rules as the modified date above. The plain setter records no error
                // and raises no notification.
                CreatedDateStamp = Convert.ToDateTime(metadataNode.InnerText, CultureInfo.InvariantCulture).Date;
            }
            #endregion createdDateStamp

            #region tableType
            metadataNode = xmlDoc.DocumentElement.SelectSingleNode("mimd:" + TABLETYPE_ELEMENT_XML, xnm);
            if (metadataNode != null)
            {
                // The reverse mapping: the token from the file is looked up in the token list and
                // replaced by the localized name at the same index. For example, Raster is at
                // index 8, so TableType becomes TableTypes[8]. An unknown token is kept as read,
                // and empty text makes the setter record a TableType error.
                TableType = SwitchStringValues(_tableTypesXML, TableTypes, metadataNode.InnerText);
            }
            #endregion tableType

            #region coordinateSystem
            metadataNode = xmlDoc.DocumentElement.SelectSingleNode("mimd:" + COORDINATE_SYSTEM_ELEMENT_XML, xnm);
            if (metadataNode != null)
            {
                // ChildNodes includes non-element nodes too. Nodes such as text or comments have
                // names starting with # that match neither test, so they are skipped.
                foreach (XmlNode childnode in metadataNode.ChildNodes)
                {
                    if (childnode != null && childnode.Name != null && childnode.InnerText != null)
                    {
                        // Name includes any prefix, for example mimd:codeSpace, and is matched
                        // with Contains after lowercasing. codeSpace is tested first because its
                        // lowercased name also contains code. In the other order, the codeSpace
                        // text would be stored in Code.
                        if (childnode.Name.ToLower().Contains("codespace"))
                        {
                            this.CoordinateSystem.CodeSpace = childnode.InnerText;
                        }
                        else if (childnode.Name.ToLower().Contains(CODE_ELEMENT_XML))
                        {
                            this.CoordinateSystem.Code = childnode.InnerText;
                        }

                    }
                }
            }

            #endregion coordinateSystem

            #region boundingBox
            metadataNode = xmlDoc.DocumentElement.SelectSingleNode("mimd:" + BOUNDINGBOX_ELEMENT_XML, xnm);
            if (metadataNode != null)
            {
                // Children are matched by lowercased name, so the four values may appear in any
                // order. A missing one leaves that coordinate unchanged, and an unmatched child is
                // ignored.
                foreach (XmlNode childnode in metadataNode.ChildNodes)
                {
                    if (childnode != null && childnode.Name != null && childnode.InnerText != null)
                    {
                        if (childnode.Name.ToLower().Contains("westboundlongitude"))
                        {
                            // NumberStyles.Float allows surrounding white space, a leading sign, a
                            // decimal point and an exponent, so -1.5E1 parses to -15. Thousands
                            // separators are not allowed, and empty or other text throws
                            // FormatException.
                            this.BoundingBox.WestBoundLongitude = Decimal.Parse(childnode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture);
                        }
                        else if (childnode.Name.ToLower().Contains("southboundlatitude"))
                        {
                            this.BoundingBox.SouthBoundLatitude = Decimal.Parse(childnode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture);
                        }
                        else if (childnode.Name.ToLower().Contains("eastboundlongitude"))
                        {
                            this.BoundingBox.EastBoundLongitude = Decimal.Parse(childnode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture);
                        }
                        else if (childnode.Name.ToLower().Contains("northboundlatitude"))
                        {
                            this.BoundingBox.NorthBoundLatitude = Decimal.Parse(childnode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture);
                        }
                    }
                }
            }
            #endregion boundingBox

            #region vendor
            metadataNode = xmlDoc.DocumentElement.SelectSingleNode("mimd:" + VENDOR_ELEMENT_XML, xnm);
            if (metadataNode != null)
            {
                Vendor = metadataNode.InnerText;
            }
            #endregion vendor

            #region mappable
            metadataNode = xmlDoc.DocumentElement.SelectSingleNode("mimd:" + MAPPABLE_ELEMENT_XML, xnm);
            if (metadataNode != null)
            {
                // Accepts true or false in any casing, with surrounding white space. Text such as
                // 1, 0, yes or an empty string throws FormatException.
                Mappable = Convert.ToBoolean(metadataNode.InnerText);
            }
            #endregion mappable

            #region thumbnail
            metadataNode = xmlDoc.DocumentElement.SelectSingleNode("mimd:" + THUMBNAIL_ELEMENT_XML, xnm);
            if (metadataNode != null)
            {
                Thumbnail = metadataNode.InnerText;
            }
            #endregion thumbnail

            #region notes
            metadataNode = xmlDoc.DocumentElement.SelectSingleNode("mimd:" + NOTES_ELEMENT_XML, xnm);
            if (metadataNode != null)
            {
                Notes = metadataNode.InnerText;
            }
            #endregion notes
        }
        #endregion

        #endregion

        #region Record Collection Data

        /// <summary>
        /// Namespace URIs and prefixes used by WriteXML. MIMD_NAMESPACE is internal, so other
        /// classes in the assembly can refer to it.
        /// </summary>
        internal const string MIMD_NAMESPACE = "http://www.lanvario.com/teltatro/metadata/1.0";
        private const string CSW_NAMESPACE = "http://opengis.net/cat/cs/2.0.2";
        private const string GCO_NAMESPACE = "http://isotc211.org/2005/gco";
        private const string GMD_NAMESPACE = "http://isotc211.org/2005/gmd";
        private const string GML_NAMESPACE = "http://opengis.net/gml";
        private const string XSI_NAMESPACE = "http://www.w3.org/2001/XMLSchema-instance";
        private const string XS_NAMESPACE = "http://www.w3.org/2001/XMLSchema";
        private const string CSW_PREFIX = "csw";
        private const string GCO_PREFIX = "gco";
        private const string GMD_PREFIX = "gmd";
        private const string GML_PREFIX = "gml";
        private const string XSI_PREFIX = "xsi";
        private const string XS_PREFIX = "xs";
        private const string MIMD_PREFIX = "mimd";
        private const string XMLNS_PREFIX = "xmlns";
        private const string METADATA_ELEMENT_XML = "Metadata";
        /// <summary>
        /// Written as the child element name and also matched with Contains in ReadXML. Any child
        /// whose lowercased name contains code but not codespace is read as the code.
        /// </summary>
        private const string CODE_ELEMENT_XML = "code";
        private const string CODESPACE_ELEMENT_XML = "codeSpace";
        private const string IDENTIFIER_ELEMENT_XML = "identifier";
        private const string TITLE_ELEMENT_XML = "title";
        private const string DESCRIPTION_ELEMENT_XML = "description";
        private const string KEYWORD_ELEMENT_XML = "keyword";
        private const string CATEGORY_ELEMENT_XML = "category";
        private const string FILEPATH_ELEMENT_XML = "filePath";
        private const string MODIFIEDDATESTAMP_ELEMENT_XML = "modifiedDateStamp";
        private const string CREATEDDATESTAMP_ELEMENT_XML = "createdDateStamp";
        private const string TABLETYPE_ELEMENT_XML = "tableType";
        private const string BOUNDINGBOX_ELEMENT_XML = "boundingBox";
        private const string WESTBOUNDLONGITUDE_ELEMENT_XML = "westBoundLongitude";
        private const string EASTBOUNDLONGITUDE_ELEMENT_XML = "eastBoundLongitude";
        private const string SOUTHBOUNDLATITUDE_ELEMENT_XML = "southBoundLatitude";
        private const string NORTHBOUNDLATITUDE_ELEMENT_XML = "northBoundLatitude";
        private const string DECIMAL_ELEMENT_XML = "decimal";
        private const string VENDOR_ELEMENT_XML = "vendor";
        private const string MAPPABLE_ELEMENT_XML = "mappable";
        private const string THUMBNAIL_ELEMENT_XML = "thumbnail";
        private const string NOTES_ELEMENT_XML = "notes";
        private const string COORDINATE_SYSTEM_ELEMENT_XML = "coordinateSystem";

        #endregion

        #region Data Validation Messages
        /// <summary>
        /// These are resource keys, not message text. The setters pass them to
        /// ResourceManager.GetString to get the text stored with each validation error.
        /// </summary>
        private static readonly string TITLE_INVALID = "MimdSchema.MessageBox.Message.TitleInValid";
        private static readonly string DESCRIPTION_INVALID = "MimdSchema.MessageBox.Message.DescriptionInValid";
        private static readonly string TABLETYPE_INVALID = "MimdSchema.MessageBox.Message.TableTypeInValid";
        private static readonly string FILEPATH_INVALID = "MimdSchema.MessageBox.Message.FilePathInValid";
        #endregion

        #region Record Collection Properties

        /// <summary>
        /// Reports dirty when the record's own flag is set or when any of the coordinate system,
        /// bounding box, keyword list or category list reports dirty.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool isDirty = false;
                if (base.IsDirty || CoordinateSystem.IsDirty
                    || BoundingBox.IsDirty || Keywords.GetIsDirty() || Categories.GetIsDirty())
                    isDirty = true;
                return isDirty;
            }

            set
            {
                // Clearing resets all four children first and then the base flag, so the getter
                // reads false afterwards. Setting true touches only the base flag, which is enough
                // for the getter to report true.
                if (!value)
                {
                    Keywords.ClearIsDirty();
                    Categories.ClearIsDirty();
                    this.BoundingBox.IsDirty = false;
                    this.CoordinateSystem.IsDirty = false;
                }

                base.IsDirty = value;
            }
        }

        /// <summary>
        /// Returns if any properties are invalid
        /// </summary>
        /// <returns></returns>
        public bool GetIsValid()
        {
            // Valid only when the record's own IsValid and all four children are valid. Any one
            // failing gives false.
            bool isValid = false;
            if (IsValid
                && this.CoordinateSystem.IsValid && this.BoundingBox.IsValid && Keywords.GetIsValid() && Categories.GetIsValid())
                isValid = true;
            return isValid;
        }

        #region identifier
        private string _identifier;

        /// <summary>
        /// [Required]
        /// Allow string
        /// </summary>
        public string Identifier
        {
            get
            {
                return _identifier;
            }
            set
            {
                // Plain assignment: no validation, no OnDataChanged and no notification, although
                // the field is marked required.
                _identifier = value;
            }
        }
        #endregion identifier

        #region title
        private string _title;

        /// <summary>
        /// [Required]
        /// Allow string
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                // Validation Error
                if (string.IsNullOrEmpty(value))
                {
                    // The error is keyed by the property name, and the next non-empty value
                    // removes it with the same key. Validation does not block the assignment:
                    // OnDataChanged below runs whether or not an error was added.
                    AddError("Title", ResourceManager.GetString(TITLE_INVALID));
                }
                else
                {
                    RemoveError("Title");
                }

                // OnDataChanged gets the property name and the field by reference, and it runs
                // before the gated notification.
                OnDataChanged("Title", ref _title, ref value);
                // Throws datachanged event of calling code's event
                OnRecordChanged(this, null);
            }
        }
        #endregion title

        #region description
        private string _description;

        /// <summary>
        /// [Required]
        /// Allow string
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                // Validation Error
                if (string.IsNullOrEmpty(value))
                {
                    AddError("Description", ResourceManager.GetString(DESCRIPTION_INVALID));
                }
                else
                {
                    RemoveError("Description");
                }

                OnDataChanged("Description", ref _description, ref value);
                // Throws datachanged event of calling code's event
                OnRecordChanged(this, null);
            }
        }
        #endregion description

        #region keyword
        /// <summary>
        /// Created on first read, so the getter returns null only if null was assigned.
        /// </summary>
        private StringObjects _keywords;

        /// <summary>
        /// [Required*]
        /// [List]
        /// Allow string
        /// </summary>
        public StringObjects Keywords
        {
            get
            {
                if (_keywords == null)
                {
                    _keywords = new StringObjects();
                }
                return _keywords;
            }
            set
            {
                // CopyFrom refills the existing list in place rather than assigning here, which
                // keeps the subscription the constructor made.
                _keywords = value;
            }
        }
        #endregion keyword
        #region category
        private StringObjects _categories;
        /// <summary>
        /// [Required*]
        /// [List]
        /// </summary>
        public StringObjects Categories
        {
            get
            {
                if (_categories == null)
                {
                    _categories = new StringObjects();
                }
                return _categories;
            }
            set
            {
                _categories = value;
            }
        }
        #endregion category

        #region tableType
        private List<string> _tableTypes;

        /// <summary>
        /// Not saved to file
        /// </summary>
        public List<string> TableTypes
        {
            // Localized display names, built once on first read through ResourceManager and then
            // cached. The order must match _tableTypesXML, because mapping in both directions goes
            // by index.
            get
            {
                if (_tableTypes == null)
                {
                    _tableTypes = new List<string>();
                    _tableTypes.Add(ResourceManager.GetString(NATIVE_TABLE_TYPE_UI));
                    _tableTypes.Add(ResourceManager.GetString(DBASE_TABLE_TYPE_UI));
                    _tableTypes.Add(ResourceManager.GetString(ASCII_TABLE_TYPE_UI));
                    _tableTypes.Add(ResourceManager.GetString(SHAPEFILE_TABLE_TYPE_UI));
                    _tableTypes.Add(ResourceManager.GetString(ACCESS_TABLE_TYPE_UI));
                    _tableTypes.Add(ResourceManager.GetString(SERVER_TABLE_TYPE_UI));
                    _tableTypes.Add(ResourceManager.GetString(VIEW_TABLE_TYPE_UI));
                    _tableTypes.Add(ResourceManager.GetString(SEAMLESS_TABLE_TYPE_UI));
                    _tableTypes.Add(ResourceManager.GetString(RASTER_TABLE_TYPE_UI));
                    _tableTypes.Add(ResourceManager.GetString(WMS_TABLE_TYPE_UI));
                    _tableTypes.Add(ResourceManager.GetString(WFS_TABLE_TYPE_UI));
                    _tableTypes.Add(ResourceManager.GetString(FME_TABLE_TYPE_UI));
                    _tableTypes.Add(ResourceManager.GetString(GRID_TABLE_TYPE_UI));
                    _tableTypes.Add(ResourceManager.GetString(DRILLDOWN_TABLE_TYPE_UI));
                    _tableTypes.Add(ResourceManager.GetString(ADONET_TABLE_TYPE_UI));
                    _tableTypes.Add(ResourceManager.GetString(EXTENSION_TABLE_TYPE_UI));
                    _tableTypes.Add(ResourceManager.GetString(MEMTABLE_TABLE_TYPE_UI));
                    _tableTypes.Add(ResourceManager.GetString(RESULTSET_TABLE_TYPE_UI));
                    _tableTypes.Add(ResourceManager.GetString(TILESERVER_TABLE_TYPE_UI));             
                }
                return _tableTypes;
            }
            set
            {
                // Replacing the list changes the TableType value that each token maps to on write
                // and read. A list in another order pairs names with different tokens.
                _tableTypes = value;
            }
        }

        /// <summary>
        /// Resource keys for the display names, one for each XML token below, in the same order.
        /// </summary>
        public const string NATIVE_TABLE_TYPE_UI = "MimdSchema.Editor.TableTypes.Native";
        public const string DBASE_TABLE_TYPE_UI = "MimdSchema.Editor.TableTypes.dBase";
        public const string ASCII_TABLE_TYPE_UI = "MimdSchema.Editor.TableTypes.Ascii";
        public const string SHAPEFILE_TABLE_TYPE_UI = "MimdSchema.Editor.TableTypes.Shapefile";
        public const string ACCESS_TABLE_TYPE_UI = "MimdSchema.Editor.TableTypes.Access";
        public const string SERVER_TABLE_TYPE_UI = "MimdSchema.Editor.TableTypes.Server";
        public const string VIEW_TABLE_TYPE_UI = "MimdSchema.Editor.TableTypes.View";
        public const string SEAMLESS_TABLE_TYPE_UI = "MimdSchema.Editor.TableTypes.Seamless";
        public const string RASTER_TABLE_TYPE_UI = "MimdSchema.Editor.TableTypes.Raster";
        public const string WMS_TABLE_TYPE_UI = "MimdSchema.Editor.TableTypes.Wms";
        public const string WFS_TABLE_TYPE_UI = "MimdSchema.Editor.TableTypes.Wfs";
        public const string FME_TABLE_TYPE_UI = "MimdSchema.Editor.TableTypes.Fme";
        public const string GRID_TABLE_TYPE_UI = "MimdSchema.Editor.TableTypes.Grid";
        public const string DRILLDOWN_TABLE_TYPE_UI = "MimdSchema.Editor.TableTypes.Drilldown";
        public const string ADONET_TABLE_TYPE_UI = "MimdSchema.Editor.TableTypes.AdoNet";
        public const string EXTENSION_TABLE_TYPE_UI = "MimdSchema.Editor.TableTypes.Extensive";
        public const string MEMTABLE_TABLE_TYPE_UI = "MimdSchema.Editor.TableTypes.MemTable";
        public const string RESULTSET_TABLE_TYPE_UI = "MimdSchema.Editor.TableTypes.ResultSet";
        public const string TILESERVER_TABLE_TYPE_UI = "MimdSchema.Editor.TableTypes.TileServer";

        /// <summary>
        /// Fixed tokens written to and read from the tableType element, independent of culture.
        /// </summary>
        public const string NATIVE_TABLE_TYPE = "Native";
        public const string DBASE_TABLE_TYPE = "dBase";
        public const string ASCII_TABLE_TYPE = "Ascii";
        public const string SHAPEFILE_TABLE_TYPE = "Shapefile";
        public const string ACCESS_TABLE_TYPE = "Access";
        public const string SERVER_TABLE_TYPE = "Server";
        public const string VIEW_TABLE_TYPE = "View";
        public const string SEAMLESS_TABLE_TYPE = "Seamless";
        public const string RASTER_TABLE_TYPE = "Raster";
        public const string WMS_TABLE_TYPE = "Wms";
        public const string WFS_TABLE_TYPE = "Wfs";
        public const string FME_TABLE_TYPE = "Fme";
        public const string GRID_TABLE_TYPE = "Grid";
        public const string DRILLDOWN_TABLE_TYPE = "Drilldown";
        public const string ADONET_TABLE_TYPE = "AdoNet";
        public const string EXTENSION_TABLE_TYPE = "Extensive";
        public const string MEMTABLE_TABLE_TYPE = "MemTable";
        public const string RESULTSET_TABLE_TYPE = "ResultSet";
        public const string TILESERVER_TABLE_TYPE = "TileServer";

        /// <summary>
        /// The constructor builds this token list, and every instance builds its own, including the
        /// edit snapshot.
        /// </summary>
        private List<string> _tableTypesXML;
        /// <summary>
        /// Holds the display name, not the token.
        /// </summary>
        private string _tableType;

        /// <summary>
        /// [Required]
        /// </summary>
        public string TableType
        {
            get
            {
                return _tableType;
            }
            // Same pattern as Title: empty input records a TableType error, the value goes to
            // OnDataChanged either way, and the gated notification follows.
            set
            {
                // Validation Error
                if (string.IsNullOrEmpty(value))
                {
                    AddError("TableType", ResourceManager.GetString(TABLETYPE_INVALID));
                }
                else
                {
                    RemoveError("TableType");
                }

                OnDataChanged("TableType", ref _tableType, ref value);
                // Throws datachanged event of calling code's event
                OnRecordChanged(this, null);
            }
        }
        #endregion tableType

        #region filePath
        private string _filepath;

        /// <summary>
        /// [Required*]
        /// Allow string
        /// </summary>
        public string FilePath
        {
            get
            {
                return _filepath;
            }
            set
            {
                // Validation Error
                if (string.IsNullOrEmpty(value))
                {
                    AddError("FilePath", ResourceManager.GetString(FILEPATH_INVALID));
                }
                else
                {
                    RemoveError("FilePath");
                }

                OnDataChanged("FilePath", ref _filepath, ref value);
                // Throws datachanged event of calling code's event
                OnRecordChanged(this, null);
            }
        }
        #endregion filePath

        #region modifiedDateStamp
        /// <summary>
        /// Both ReadXML and WriteXML keep only the date part, so any time of day is lost on a round
        /// trip. The value is DateTime.MinValue until set.
        /// </summary>
        private DateTime _modifiedDateStamp;

        /// <summary>
        /// [Optional]
        /// Section 8.3.4 of ISO 19115-1:2014 - ISO 8601
        /// </summary>
        public DateTime ModifiedDateStamp
        {
            get
            {
                return _modifiedDateStamp;
            }
            set
            {
                // Plain assignment, unlike the text setters: no dirty flag, no validation and no
                // notification.
                _modifiedDateStamp = value;
            }
        }
        #endregion modifiedDateStamp

        #region createdDateStamp
        private DateTime _createdDateStamp;

        /// <summary>
        /// [Optional]
        /// Section 8.3.4 of ISO 19115-1:2014 - ISO 8601
        /// </summary>
        public DateTime CreatedDateStamp
        {
            get
            {
                return _createdDateStamp;
            }
            set
            {
                _createdDateStamp = value;
            }
        }
        #endregion createdDateStamp

        #region coordinateSystem
        /// <summary>
        /// The constructor creates this through the getter, and WriteXML reads the field directly.
        /// </summary>
        private CoordinateSystem _coordinateSystem;

        /// <summary>
        /// [Optional]
        /// [Choice]
        /// </summary>
        public CoordinateSystem CoordinateSystem
        {
            get
            {
                if (_coordinateSystem == null)
                {
                    _coordinateSystem = new CoordinateSystem();
                }
                return _coordinateSystem;
            }
            set
            {
                _coordinateSystem = value;
            }
        }
        #endregion coordinateSystem

        #region BoundingBox
        private BoundingBox _boundingBox;

        /// <summary>
        /// [Optional]
        /// </summary>
        public BoundingBox BoundingBox
        {
            get
            {
                if (_boundingBox == null)
                {
                    _boundingBox = new BoundingBox();
                }
                return _boundingBox;
            }
            set
            {
                _boundingBox = value;
            }
        }
        #endregion BoundingBox

        #region vendor
        private string _vendor;

        /// <summary>
        /// [Optional]
        /// </summary>
        public string Vendor
        {
            get
            {
                return _vendor;
            }
            set
            {
                OnDataChanged("Vendor", ref _vendor, ref value);
                // Throws datachanged event of calling code's event
                OnRecordChanged(this, null);
            }
        }
        #endregion vendor

        #region mappable
        /// <summary>
        /// Three states: null leaves the mappable element out of WriteXML, and true and false are
        /// written as true and false.
        /// </summary>
        private Nullable<bool> _mappable;

        /// <summary>
        /// [Optional]
        /// Section 6.3.1.19 of OGC 07-110r3
        /// </summary>
        public Nullable<bool> Mappable
        {
            get
            {
                return _mappable;
            }
            set
            {
                OnDataChanged("Mappable", ref _mappable, ref value);
                // Throws datachanged event of calling code's event
                OnRecordChanged(this, null);
            }
        }
        #endregion mappable

        #region thumbnail
        private string _thumbnail;

        /// <summary>
        /// [Optional]
        /// Section 7.3.4.3 of OGC 140-1 v.1.0.0
        /// </summary>
        public string Thumbnail
        {
            get
            {
                return _thumbnail;
            }
            set
            {
                OnDataChanged("Thumbnail", ref _thumbnail, ref value);
                // Throws datachanged event of calling code's event
                OnRecordChanged(this, null);
            }
        }
        #endregion thumbnail

        #region notes
        private string _notes;

        /// <summary>
        /// [Optional]
        /// Section 6.3.1.19 of OGC 07-110r3
        /// </summary>
        public string Notes
        {
            get
            {
                return _notes;
            }
            set
            {
                OnDataChanged("Notes", ref _notes, ref value);
                // Throws datachanged event of calling code's event
                OnRecordChanged(this, null);
            }
        }

        #endregion notes

        #endregion Record Collection Properties

        #region IDisposable Members

        /// <summary>
        /// Only drops the delegate held in _RecordChanged. The handlers this record attached to its
        /// children stay attached.
        /// </summary>
        public void Dispose()
        {
            _RecordChanged = null;
        }
        #endregion IDisposable Members

        #region IEditableObject Members
        /// <summary>
        /// Snapshot for IEditableObject: BeginEdit sets it, CancelEdit reads it and EndEdit clears
        /// it.
        /// </summary>
        MimdSchema copy = null;

        /// <summary>
        /// Each call takes a fresh snapshot of the current values. After two BeginEdit calls,
        /// CancelEdit returns to the second point, not the first.
        /// </summary>
        public void BeginEdit()
        {
            CopyTo();
        }

        private void CopyTo()
        {
            // The snapshot instance is created once and reused by later BeginEdit calls until
            // EndEdit clears it. Being a full MimdSchema, it runs the constructor and builds its
            // own token list and handlers.
            if (copy == null)
                copy = new MimdSchema();
            // The bounding box and coordinate system are copied by value, and both lists go
            // through Clone, so later edits leave the snapshot as it was.
            copy._boundingBox = new BoundingBox(BoundingBox.WestBoundLongitude, BoundingBox.SouthBoundLatitude,
                                                BoundingBox.EastBoundLongitude, BoundingBox.NorthBoundLatitude);
            copy._coordinateSystem = new CoordinateSystem { Code = CoordinateSystem.Code, CodeSpace = CoordinateSystem.CodeSpace };
            copy._categories = (StringObjects)Categories.Clone();
            copy._keywords = (StringObjects)Keywords.Clone();
            // Fields are written directly, so the snapshot runs no validation, raises no events
            // and keeps the error and dirty state it was constructed with.
            copy._createdDateStamp = CreatedDateStamp;
            copy._description = Description;
            copy._filepath = FilePath;
            copy._identifier = Identifier;
            copy._mappable = Mappable;
            copy._modifiedDateStamp = ModifiedDateStamp;
            copy._notes = Notes;
            copy._tableType = TableType;
            copy._thumbnail = Thumbnail;
            copy._title = Title;
            copy._vendor = Vendor;


        }

        /// <summary>
        /// Restores through the setters, so validation errors are worked out again and change
        /// events are raised, as long as loading is complete. The bounding box, coordinate system
        /// and lists are refilled in place, so they keep their change handlers and bindings.
        /// </summary>
        private void CopyFrom(MimdSchema mimdSchema)
        {
            BoundingBox.WestBoundLongitude = mimdSchema.BoundingBox.WestBoundLongitude;
            BoundingBox.SouthBoundLatitude = mimdSchema.BoundingBox.SouthBoundLatitude;
            BoundingBox.EastBoundLongitude = mimdSchema.BoundingBox.EastBoundLongitude;
            BoundingBox.NorthBoundLatitude = mimdSchema.BoundingBox.NorthBoundLatitude;
            CoordinateSystem.Code = mimdSchema.CoordinateSystem.Code;
            CoordinateSystem.CodeSpace = mimdSchema.CoordinateSystem.CodeSpace;
            // The snapshot's entries are cloned again, so the live list shares no entry objects
            // with the snapshot and the same snapshot can serve a second CancelEdit.
            Categories.Clear();
            foreach (StringObject category in mimdSchema.Categories)
                Categories.Add((StringObject)category.Clone());
            Keywords.Clear();
            foreach (StringObject keyword in mimdSchema.Keywords)
                Keywords.Add((StringObject)keyword.Clone());
            // Identifier and the two dates use plain setters, so restoring them raises no
            // notification. The other text fields validate and notify.
            CreatedDateStamp = mimdSchema.CreatedDateStamp;
            Description = mimdSchema.Description;
            FilePath = mimdSchema.FilePath;
            Identifier = mimdSchema.Identifier;
            Mappable = mimdSchema.Mappable;
            ModifiedDateStamp = mimdSchema.ModifiedDateStamp;
            Notes = mimdSchema.Notes;
            TableType = mimdSchema.TableType;
            Thumbnail = mimdSchema.Thumbnail;
            Title = mimdSchema.Title;
            Vendor = mimdSchema.Vendor;
        }


        /// <summary>
        /// Without a prior BeginEdit, or after EndEdit, there is no snapshot and the call is
        /// ignored. The snapshot is kept, so cancelling twice restores the same values.
        /// </summary>
        public void CancelEdit()
        {
            if (copy != null)
                CopyFrom(copy);
        }

        /// <summary>
        /// Commits by dropping the snapshot and clearing the dirty flags, including those of all
        /// four children. A CancelEdit that follows does nothing.
        /// </summary>
        public void EndEdit()
        {
            copy = null;
            IsDirty = false;
        }

        #endregion IEditableObject Members
    }
}
