// Stand-in for XML-RPC.NET (CookComputing.XmlRpc): XmlRpcFaultException, answered to the caller as an XML-RPC <fault>.
using System;

namespace CookComputing.XmlRpc
{
    public class XmlRpcFaultException : Exception
    {
        private int _faultcode;
        private string _faultstring;

        public XmlRpcFaultException(int faultCode, string faultString)
            : base(faultString)
        {
            _faultcode = faultCode;
            _faultstring = faultString;
        }

        public int FaultCode
        {
            get { return _faultcode; }
        }

        public string FaultString
        {
            get { return _faultstring; }
        }
    }
}
