/*
 * Holds a provider's name and site, writable only within this assembly, plus one contact object.
 */
namespace LANVARIO.Ogc.Ows.Client
{
    public class ServiceProvider
    {
        #region Public Properties
        public string Name { get { return _name; } internal set { _name = value; } }
        public string Site { get { return _site; } internal set { _site = value; } }

        public ServiceContact Contact { get { return _contact; } }
        #endregion

        #region Private Declarations
        private string _name;
        private string _site;
        /// <summary>
        /// Created with each instance and never reassigned, so Contact is never null; callers edit
        /// its members instead.
        /// </summary>
        private ServiceContact _contact = new ServiceContact();
        #endregion
    }
}
