/*
 * An exception whose Message property returns exactly the string given to its constructor,
 * including null.
 */
using System;

namespace TeltaTro.MelsaNex.Mws
{
    internal class MWSXmlException :Exception
    {
        readonly string m_errormessage;
        public MWSXmlException(string message)
        {
            m_errormessage = message;
        }

        public override string Message
        {
            get { return m_errormessage; }
        }
    }
}
