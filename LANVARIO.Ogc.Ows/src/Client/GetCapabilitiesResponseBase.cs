/*
 * Reads an OWS GetCapabilities document into ServiceIdentification, ServiceProvider and
 * OperationsMetadata objects held in properties. ParseResults runs the base parsing first. Then,
 * for each of the three sections FindChild locates, it creates the target object and calls the
 * matching Parse method, which fills that object in place. Those Parse methods therefore rely on
 * the field being set beforehand. Provider parsing descends into ServiceContact and ContactInfo.
 * Operations parsing walks each Operation's DCP/HTTP links, reads Parameter and Constraint lists
 * at three levels through one shared helper, and ends with the extended capabilities block.
 * Unexpected element names in several places raise OwsException.
 */
using System.Xml.XPath;

namespace LANVARIO.Ogc.Ows.Client
{
    /// <summary>
    /// On a freshly built instance, each section field stays null until ParseResults finds that
    /// section, so callers must null-check the section properties after parsing.
    /// </summary>
    public class GetCapabilitiesResponseBase : AbstractResponse
    {
        #region Private fields.

        private ServiceIdentification _serviceIdentification;
        private ServiceProvider _serviceProvider;
        private OperationsMetadata _operationsMetadata;
        private string _contents;
         
        #endregion

        #region Constructor

        /// <summary>
        /// Lets subclasses build an instance without a web response.
        /// </summary>
        protected GetCapabilitiesResponseBase() {}
      
        /// <summary>
        /// The section properties are filled by ParseResults, not by this constructor itself.
        /// </summary>
        public GetCapabilitiesResponseBase(System.Net.WebResponse webResponse)
            :
                base(webResponse) {}

        #endregion

        #region Public Properties

        /// <summary>
        /// The public setters let callers replace whatever ParseResults stored.
        /// </summary>
        public ServiceIdentification ServiceIdentification
        {
            get { return _serviceIdentification; }
            set { _serviceIdentification = value; }
        }
        public ServiceProvider ServiceProvider
        {
            get { return _serviceProvider; }
            set { _serviceProvider = value; }
        }
        public OperationsMetadata OperationsMetadata
        {
            get { return _operationsMetadata; }
            set { _operationsMetadata = value; }
        }
        public string Contents
        {
            get { return _contents; }
            set { _contents = value; }
        }

        #endregion

        #region Protected Parsing Methods
        /// <summary>
        /// Each section object is created before its Parse method runs, because those methods write
        /// into the field rather than return a value. A section that FindChild does not find leaves
        /// its property as it was.
        /// </summary>
        protected override void ParseResults(IXPathNavigable element)
        {
            base.ParseResults(element);

            #region ServiceIdentification

            IXPathNavigable npathServiceIdentification = FindChild(element, "ows:ServiceIdentification");

            if (npathServiceIdentification != null)
            {
                // Must come before ParseServiceIdentification, which dereferences
                // _serviceIdentification directly.
                _serviceIdentification = new ServiceIdentification();
                ParseServiceIdentification(npathServiceIdentification);
            }

            #endregion

            #region ServiceProvider

            IXPathNavigable npathServiceProvider = FindChild(element, "ows:ServiceProvider");

            if (npathServiceProvider != null)
            {
                // ParseServiceProvider, and ParseServiceContact through it, write into this
                // instance and its Contact.
                _serviceProvider = new ServiceProvider();
                ParseServiceProvider(npathServiceProvider);
            }

            #endregion

            #region Operations Metadata

            IXPathNavigable npathOperationsMetadata = FindChild(element, "ows:OperationsMetadata");

            if (npathOperationsMetadata != null)
            {
                // ParseOperationsMetadata adds operations and lists to this instance and may
                // attach extended capabilities to it.
                _operationsMetadata = new OperationsMetadata();
                ParseOperationsMetadata(npathOperationsMetadata);
            }

            #endregion
        }

        /// <summary>
        /// Fills the already created _serviceIdentification from the ows children of node, and
        /// returns quietly when node is null. Title and Abstract are each added once. Keywords come
        /// from every ows:Keyword under ows:Keywords, added in document order.
        /// </summary>
        protected void ParseServiceIdentification(IXPathNavigable node)
        {
            if (node == null) return;

            XPathNavigator npath = node.CreateNavigator();
            _serviceIdentification.AddTitle(XmlUtilities.GetChildString(npath, "Title", "http://www.opengis.net/ows"));
            _serviceIdentification.AddAbstract(XmlUtilities.GetChildString(npath, "Abstract", "http://www.opengis.net/ows"));

            // Supplies the namespace resolver for the ows: prefix in the XPath below; without it,
            // Select could not resolve that prefix.
            Common owsNamespaces = new Common();

            foreach (XPathNavigator npathKeyword in npath.Select("ows:Keywords/ows:Keyword", owsNamespaces.Namespaces))
            {
                _serviceIdentification.AddKeyword(npathKeyword.Value);
            }

            _serviceIdentification.ServiceType = XmlUtilities.GetChildString(npath, "ServiceType", "http://www.opengis.net/ows");
            _serviceIdentification.AddServiceTypeVersionRange(XmlUtilities.GetChildStrings(npath, "ServiceTypeVersion", "http://www.opengis.net/ows", true, true));
            _serviceIdentification.Fees = XmlUtilities.GetChildString(npath, "Fees", "http://www.opengis.net/ows");
            _serviceIdentification.AccessConstraints = XmlUtilities.GetChildString(npath, "AccessConstraints", "http://www.opengis.net/ows");
        }

        /// <summary>
        /// Fills _serviceProvider, so that field must be set before this runs. Only the first
        /// ows:ServiceContact child is parsed; later ones are ignored.
        /// </summary>
        protected void ParseServiceProvider(IXPathNavigable node)
        {
            if (node == null) return;

            XPathNavigator npath = node.CreateNavigator();
            _serviceProvider.Name = XmlUtilities.GetChildString(npath, "ProviderName", "http://www.opengis.net/ows");

            // Only the first ProviderSite is read; the site is its xlink:href.
            XPathNodeIterator nodes = npath.SelectChildren("ProviderSite", "http://www.opengis.net/ows");
            if (nodes.MoveNext())
            {
                XPathNavigator npathWeb = nodes.Current;
                // An href outside the XLink namespace, or no href at all, leaves Site unchanged.
                if (npathWeb.MoveToAttribute("href", "http://www.w3.org/1999/xlink"))
                {
                    _serviceProvider.Site = npathWeb.Value;
                }
            }

            nodes = npath.SelectChildren("ServiceContact", "http://www.opengis.net/ows");
            if (nodes.MoveNext())
            {
                ParseServiceContact(nodes.Current);
            }
        }

        /// <summary>
        /// For each ows:Operation, reads its name, its HTTP links and its own Parameter and
        /// Constraint lists, then adds it to _operationsMetadata. After the loop, the same helper
        /// reads the Parameter and Constraint children that sit directly under OperationsMetadata.
        /// The extended capabilities are read last.
        /// </summary>
        protected void ParseOperationsMetadata(IXPathNavigable node)
        {
            if (node == null) return;

            XPathNavigator npath = node.CreateNavigator();

            Common owsNamespaces = new Common();
            foreach (XPathNavigator xpop in npath.Select("ows:Operation", owsNamespaces.Namespaces))
            {
                Operation op = new Operation();
                op.Name = XmlUtilities.GetAttributeString(xpop, "name");

                // The loop's own navigator is cloned. Moving it would disturb the Select iteration
                // and the later ParseConstraintsAndParameters call on xpop.
                XPathNavigator xdcp = xpop.Clone();
                // The Operation's first child must be a DCP element, and the DCP's first child
                // must be an HTTP element; otherwise OwsException is thrown. Only local names are
                // checked, and only that first DCP is ever read.
                if (!xdcp.MoveToFirstChild() || xdcp.LocalName != "DCP")
                {
                    throw new OwsException("ows:DCP");
                }

                if (!xdcp.MoveToFirstChild() || xdcp.LocalName != "HTTP")
                {
                    throw new OwsException("ows:HTTP");
                }

                // Each element under HTTP is one link. Its href is matched by local name only, in
                // any namespace, and the first match wins. An element with no attributes, or with
                // no href, is skipped silently.
                foreach (XPathNavigator xhttp in xdcp.SelectChildren(XPathNodeType.Element))
                {
                    XPathNavigator xattr = xhttp.Clone();
                    HttpRequest request = null;
                    if (xattr.MoveToFirstAttribute())
                    {
                        string url = null;

                        do
                        {
                            if (string.Compare(xattr.LocalName, "href", System.StringComparison.Ordinal) == 0)
                            {
                                url = xattr.Value;
                                break;
                            }
                        } while (xattr.MoveToNextAttribute());

                        if (url != null)
                        {
                            // Only Get and Post are accepted. Any other element that carries an
                            // href, such as an Options element, throws OwsException and aborts the
                            // whole parse.
                            switch (xhttp.LocalName)
                            {
                                case "Get":
                                    request = op.Http.AddGet(url);
                                    break;
                                case "Post":
                                    request = op.Http.AddPost(url);
                                    break;
                                default:
                                    {
                                        throw new OwsException();
                                    }
                            }

                            // Parameter and Constraint children of the Get or Post element go into
                            // that request's own lists, kept apart from the operation's lists.
                            ParseConstraintsAndParameters(xhttp, request.ConstraintsInternal, request.ParametersInternal);
                        }
                    }
                }

                // Only direct children of the Operation are read here, so lists nested inside Get
                // or Post stay with their request.
                ParseConstraintsAndParameters(xpop, op.ConstraintsInternal, op.ParametersInternal);

                _operationsMetadata.AddOperation(op);
            }

            // Reads only the direct children of OperationsMetadata. Lists inside operations are
            // not seen again, because SelectChildren looks just one level down.
            ParseConstraintsAndParameters(node, _operationsMetadata.ConstraintsInternal, _operationsMetadata.ParametersInternal);

            ParseExtendedCapabilities(node, _operationsMetadata);
        }

        /// <summary>
        /// Builds a ContactInfo from children in the ows namespace, comparing the namespace
        /// case-insensitively and skipping all others. It returns null only when node has no child
        /// nodes at all; an element holding just text still yields an empty ContactInfo. Unknown
        /// ows children are ignored, but unknown children of Phone or Address throw OwsException.
        /// </summary>
        protected static ContactInfo ParseContactInfo(IXPathNavigable node)
        {
            XPathNavigator npath = node.CreateNavigator();
            if (npath.HasChildren)
            {
                ContactInfo contactInfo = new ContactInfo();
                foreach (XPathNavigator npathChild in npath.SelectChildren(XPathNodeType.Element))
                {
                    if (string.Compare(npathChild.NamespaceURI, "http://www.opengis.net/ows", System.StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        continue;
                    }

                    switch (npathChild.LocalName)
                    {
                        case "Phone":
                            if (npathChild.HasChildren)
                            {
                                foreach (XPathNavigator npathPhoneSub in npathChild.SelectChildren(XPathNodeType.Element))
                                {
                                    switch (npathPhoneSub.LocalName)
                                    {
                                        case "Voice":
                                            {
                                                string voice = npathPhoneSub.Value;
                                                if (voice != null)
                                                {
                                                    // A comma-separated value becomes several numbers,
                                                    // each trimmed, so "1, 2" yields "1" and "2".
                                                    if (voice.IndexOf(',') >= 0)
                                                    {
                                                        string[] parts = voice.Split(new []{','});
                                                        for (int i = 0; i < parts.Length; i++)
                                                        {
                                                            contactInfo.Telephone.AddVoice(parts[i].Trim());
                                                        }
                                                    }
                                                    else
                                                    {
                                                        contactInfo.Telephone.AddVoice(voice);
                                                    }
                                                }
                                                break;
                                            }
                                        // Follows the same comma rule as Voice: each trimmed part
                                        // is added as its own fax number.
                                        case "Facsimile":
                                            {
                                                string facsimile = npathPhoneSub.Value;
                                                if (facsimile != null)
                                                {
                                                    if (facsimile.IndexOf(',') >= 0)
                                                    {
                                                        string[] parts = facsimile.Split(new[]{','});
                                                        for (int i = 0; i < parts.Length; i++)
                                                        {
                                                            contactInfo.Telephone.AddFacsimile(parts[i].Trim());
                                                        }
                                                    }
                                                    else
                                                    {
                                                        contactInfo.Telephone.AddFacsimile(facsimile);
                                                    }
                                                }
                                                break;
                                            }
                                        // Any other element inside Phone aborts parsing with
                                        // OwsException.
                                        default:
                                            throw new OwsException();
                                    }
                                }
                            }
                            break;
                        case "Address":
                            if (npathChild.HasChildren)
                            {
                                foreach (XPathNavigator npathAddressSub in npathChild.SelectChildren(XPathNodeType.Element))
                                {
                                    switch (npathAddressSub.LocalName)
                                    {
                                        // DeliveryPoint is not split on commas; each DeliveryPoint
                                        // element adds one entry, in document order.
                                        case "DeliveryPoint":
                                            {
                                                string dp = npathAddressSub.Value;
                                                if (dp != null)
                                                {
                                                    contactInfo.Address.AddDeliveryPoint(dp);
                                                }
                                                break;
                                            }
                                        // City and AdministrativeArea hold single values, so a
                                        // later element of the same name overwrites an earlier
                                        // one.
                                        case "City":
                                            contactInfo.Address.City = npathAddressSub.Value;
                                            break;
                                        case "AdministrativeArea":
                                            contactInfo.Address.AdministrativeArea = npathAddressSub.Value;
                                            break;
                                        case "PostalCode":
                                            {
                                                string pc = npathAddressSub.Value;
                                                if (pc != null)
                                                {
                                                    // Split on commas like Voice, so "10115, 20095" adds
                                                    // the two trimmed codes 10115 and 20095.
                                                    if (pc.IndexOf(',') >= 0)
                                                    {
                                                        string[] parts = pc.Split(new[]{','});
                                                        for (int i = 0; i < parts.Length; i++)
                                                        {
                                                            contactInfo.Address.AddPostalCode(parts[i].Trim());
                                                        }
                                                    }
                                                    else
                                                    {
                                                        contactInfo.Address.AddPostalCode(pc);
                                                    }
                                                }
                                                break;
                                            }
                                        case "Country":
                                            {
                                                string countries = npathAddressSub.Value;
                                                if (countries != null)
                                                {
                                                    // Also split on commas, so "DE,AT" adds DE and AT as
                                                    // separate countries.
                                                    if (countries.IndexOf(',') >= 0)
                                                    {
                                                        string[] parts = countries.Split(new[]{','});
                                                        for (int i = 0; i < parts.Length; i++)
                                                        {
                                                            contactInfo.Address.AddCountry(parts[i].Trim());
                                                        }
                                                    }
                                                    else
                                                    {
                                                        contactInfo.Address.AddCountry(countries);
                                                    }
                                                }
                                                break;
                                            }
                                        case "ElectronicMailAddress":
                                            {
                                                string email = npathAddressSub.Value;
                                                if (email != null)
                                                {
                                                    // A comma-separated value adds one trimmed address
                                                    // per part.
                                                    if (email.IndexOf(',') >= 0)
                                                    {
                                                        string[] parts = email.Split(new[]{','});
                                                        for (int i = 0; i < parts.Length; i++)
                                                        {
                                                            contactInfo.Address.AddElectronicMailAddress(parts[i].Trim());
                                                        }
                                                    }
                                                    else
                                                    {
                                                        contactInfo.Address.AddElectronicMailAddress(email);
                                                    }
                                                }
                                                break;
                                            }
                                        // An unrecognised element inside Address throws
                                        // OwsException.
                                        default:
                                            throw new OwsException();
                                    }
                                }
                            }
                            break;
                        // HoursOfService and ContactInstructions take the element's full text
                        // value, and a repeated element overwrites the earlier one.
                        case "HoursOfService":
                            contactInfo.HoursOfService = npathChild.Value;
                            break;
                        case "ContactInstructions":
                            contactInfo.ContactInstructions = npathChild.Value;
                            break;
                    }
                }
                return contactInfo;
            }
            return null;
        }
        /// <summary>
        /// Fills the responsible party fields and contact info of _serviceProvider.Contact, so
        /// _serviceProvider must be set before this runs. Non-ows children and unknown names are
        /// skipped, and a later element of the same name overwrites an earlier one. A ContactInfo
        /// element with no child nodes sets ContactInfo to null.
        /// </summary>
        protected void ParseServiceContact(IXPathNavigable node)
        {
            ServiceContact serviceContact = _serviceProvider.Contact;
            XPathNavigator npath = node.CreateNavigator();
            if (npath.HasChildren)
            {
                foreach (XPathNavigator nav in npath.SelectChildren(XPathNodeType.Element))
                {
                    if (string.Compare(nav.NamespaceURI, "http://www.opengis.net/ows", System.StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        continue;
                    }

                    switch (nav.LocalName)
                    {
                        case "IndividualName":
                            serviceContact.ResponsibleParty.IndividualName = nav.Value;
                            break;
                        case "PositionName":
                            serviceContact.ResponsibleParty.PositionName = nav.Value;
                            break;
                        case "Role":
                            serviceContact.ResponsibleParty.Role = nav.Value;
                            break;
                        case "ContactInfo":
                            serviceContact.ContactInfo = ParseContactInfo(nav);
                            break;
                    }
                }
            }
        }

        #endregion

        #region Private Parsing Methods

        /// <summary>
        /// Collects the Parameter and Constraint children of parent into the given lists, matching
        /// local names only, in any namespace. Each becomes a NamedWithValues whose values are the
        /// text of every element child. For example, a Parameter named format with two Value
        /// children holding a and b yields values a and b. Other children are ignored, and entries
        /// are appended rather than merged, so a repeated name appears twice.
        /// </summary>
        private static void ParseConstraintsAndParameters(IXPathNavigable parent, System.Collections.Generic.List<NamedWithValues> constraints, System.Collections.Generic.List<NamedWithValues> parameters)
        {
            XPathNavigator npath = parent.CreateNavigator();
            NamedWithValues param;

            foreach (XPathNavigator nav in npath.SelectChildren(XPathNodeType.Element))
            {
                if (nav.LocalName == "Parameter")
                {
                    param = new NamedWithValues();

                    param.Name = XmlUtilities.GetAttributeString(nav, "name");

                    param.Name = nav.GetAttribute("name", string.Empty);

                    param.Name = nav.GetAttribute("name", nav.GetNamespace("name"));

                    foreach (XPathNavigator navVal in nav.SelectChildren(XPathNodeType.Element))
                    {
                        param.AddValue(navVal.Value);
                    }
                    parameters.Add(param);
                }
                else
                    if (nav.LocalName == "Constraint")
                    {
                        param = new NamedWithValues();
                        param.Name = XmlUtilities.GetAttributeString(nav, "name");

                        foreach (XPathNavigator navVal in nav.SelectChildren(XPathNodeType.Element))
                        {
                            param.AddValue(navVal.Value);
                        }
                        constraints.Add(param);
                    }
            }
        }

        /// <summary>
        /// Looks for an ows:ExtendedCapabilities child of parent and reads name/value pairs from
        /// its Value children, taking each pair's text from a nested ows Value element. Keys are
        /// compared case-sensitively against three names; unknown keys are ignored and a repeated
        /// key overwrites. The result is attached only when CheckValid returns true; otherwise
        /// operationsMetadata keeps its previous extended capabilities.
        /// </summary>
        private void ParseExtendedCapabilities(IXPathNavigable parent, OperationsMetadata operationsMetadata)
        {
            IXPathNavigable node = FindChild(parent, "ows:ExtendedCapabilities");
            if (node != null)
            {
                XPathNavigator npath = node.CreateNavigator();
                // IsEmptyElement is true only for the self-closing form. An empty element written
                // with start and end tags still goes on, finds no pairs and is then judged by
                // CheckValid.
                if (!npath.IsEmptyElement)
                {
                    LanvarioExtendedCapabilities lanvarioExtendedCapabilities = new LanvarioExtendedCapabilities();

                    foreach (XPathNavigator nav in npath.SelectChildren(XPathNodeType.Element))
                    {
                        if (nav.LocalName == "Value")
                        {
                            string key = XmlUtilities.GetAttributeString(nav, "name");
                            string val = XmlUtilities.GetChildString(nav, "Value", "http://www.opengis.net/ows");
                            if(key == "RepositoryURL")
                            {
                            	lanvarioExtendedCapabilities.RepositoryUrl = val;
                            }
                            else if(key == "TeltaTroManagerURL")
                            {
                                lanvarioExtendedCapabilities.TeltaTroManagerUrl = val;
                            }
                            else if(key == "TeltaTroManagerEditURL")
                            {
                                lanvarioExtendedCapabilities.EditUrl = val;
                            }
                        }
                    }

                    if(lanvarioExtendedCapabilities.CheckValid())
                    {
                        operationsMetadata.LanvarioExtendedCapabilities = lanvarioExtendedCapabilities;
                    }
                }
            }
        }

        #endregion
    }
}
