using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LANVARIO.Ogc.Ows.Client
{
    /// <summary>
    /// The ows:ServiceContact of a provider: the person or office and how to reach it.
    /// </summary>
    public class ServiceContact
    {
        private ResponsibleParty m_responsibleParty = new ResponsibleParty();
        private ContactInfo m_contactInfo;

        /// <summary>
        /// Never null.
        /// </summary>
        public ResponsibleParty ResponsibleParty { get { return m_responsibleParty; } }

        /// <summary>
        /// Null when the document gives no contact information.
        /// </summary>
        public ContactInfo ContactInfo { get { return m_contactInfo; } set { m_contactInfo = value; } }
    }

    /// <summary>
    /// Who the contact is (ows:IndividualName, ows:PositionName, ows:Role).
    /// </summary>
    public class ResponsibleParty
    {
        public string IndividualName { get; set; }
        public string PositionName { get; set; }
        public string Role { get; set; }
    }

    /// <summary>
    /// The ows:ContactInfo of a contact. Telephone and Address are never null.
    /// </summary>
    public class ContactInfo
    {
        private Telephone m_telephone = new Telephone();
        private Address m_address = new Address();

        public Telephone Telephone { get { return m_telephone; } }
        public Address Address { get { return m_address; } }
        public string HoursOfService { get; set; }
        public string ContactInstructions { get; set; }
    }

    /// <summary>
    /// The ows:Phone numbers of a contact.
    /// </summary>
    public class Telephone
    {
        private List<string> m_voice = new List<string>();
        private List<string> m_facsimile = new List<string>();

        public ReadOnlyCollection<string> Voice { get { return m_voice.AsReadOnly(); } }
        public ReadOnlyCollection<string> Facsimile { get { return m_facsimile.AsReadOnly(); } }

        public void AddVoice(string number) { m_voice.Add(number); }
        public void AddFacsimile(string number) { m_facsimile.Add(number); }
    }

    /// <summary>
    /// The ows:Address of a contact; the repeatable parts keep document order.
    /// </summary>
    public class Address
    {
        private List<string> m_deliveryPoints = new List<string>();
        private List<string> m_postalCodes = new List<string>();
        private List<string> m_countries = new List<string>();
        private List<string> m_electronicMailAddresses = new List<string>();

        public ReadOnlyCollection<string> DeliveryPoints { get { return m_deliveryPoints.AsReadOnly(); } }
        public string City { get; set; }
        public string AdministrativeArea { get; set; }
        public ReadOnlyCollection<string> PostalCodes { get { return m_postalCodes.AsReadOnly(); } }
        public ReadOnlyCollection<string> Countries { get { return m_countries.AsReadOnly(); } }
        public ReadOnlyCollection<string> ElectronicMailAddresses { get { return m_electronicMailAddresses.AsReadOnly(); } }

        public void AddDeliveryPoint(string deliveryPoint) { m_deliveryPoints.Add(deliveryPoint); }
        public void AddPostalCode(string postalCode) { m_postalCodes.Add(postalCode); }
        public void AddCountry(string country) { m_countries.Add(country); }
        public void AddElectronicMailAddress(string address) { m_electronicMailAddresses.Add(address); }
    }
}
