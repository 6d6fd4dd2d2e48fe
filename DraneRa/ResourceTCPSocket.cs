using System;
using NorroVio;

namespace DraneRa
{
    /// <summary>
    /// A TCP port that must accept a connection, and optionally answer with a text.
    /// </summary>
    [Serializable]
    public class ResourceTCPSocket : Resource
    {
        public enum FailType
        {
            UnableToConnect,
            ResponseTextNotFound,
        }

        public ResourceTCPSocket() : base(ResourceType.TCPSocket)
        {
            ResponseTimeout = 10000;
        }

        public ResourceTCPSocket(DALDataReader dr) : base(dr)
        {
        }

        public string Host
        {
            get { return _cVal1; }
            set { _cVal1 = value; }
        }

        public int Port
        {
            get { return _iVal1; }
            set { _iVal1 = value; }
        }

        public FailType FailIf
        {
            get { return (FailType)_iVal2; }
            set { _iVal2 = (int)value; }
        }

        /// <summary>
        /// How long to wait for the response text, in milliseconds.
        /// </summary>
        public int ResponseTimeout
        {
            get { return _iVal3; }
            set { _iVal3 = value; }
        }

        public string ResponseText
        {
            get { return _mVal1; }
            set { _mVal1 = value; }
        }

        public override ResourceTester GetTester()
        {
            return new Resources.TCPSocketTester(this);
        }
    }
}
