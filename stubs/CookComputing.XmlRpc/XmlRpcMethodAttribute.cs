// Stand-in for XML-RPC.NET (CookComputing.XmlRpc): XmlRpcMethodAttribute names the XML-RPC method a .NET method answers.
using System;

namespace CookComputing.XmlRpc
{
    [AttributeUsage(AttributeTargets.Method)]
    public class XmlRpcMethodAttribute : Attribute
    {
        private string _method;

        public XmlRpcMethodAttribute(string method)
        {
            _method = method;
        }

        public string Method
        {
            get { return _method; }
        }
    }
}
