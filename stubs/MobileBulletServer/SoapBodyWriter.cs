// Stand-in for the app's real back end: writes the body of a SOAP reply.
using System;
using System.ServiceModel.Channels;
using System.Xml;

namespace MobileBulletServer
{
    /// <summary>
    /// A message body written by a delegate, for the wrapped replies and the faults.
    /// </summary>
    public class SoapBodyWriter : BodyWriter
    {
        private readonly Action<XmlDictionaryWriter> m_Write;

        public SoapBodyWriter(Action<XmlDictionaryWriter> write) : base(true)
        {
            m_Write = write;
        }

        protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
        {
            m_Write(writer);
        }
    }
}
