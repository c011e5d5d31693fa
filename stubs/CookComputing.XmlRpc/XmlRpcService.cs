// Stand-in for XML-RPC.NET (CookComputing.XmlRpc): XmlRpcService, an IHttpHandler that answers a POSTed XML-RPC
// methodCall with the method marked [XmlRpcMethod] on the service's interfaces, as a methodResponse or a fault.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Xml;

namespace CookComputing.XmlRpc
{
    public class XmlRpcService : IHttpHandler
    {
        private struct FaultInfo
        {
            public int faultCode;
            public string faultString;
        }

        public XmlRpcService()
        {
            // A fault thrown by a derived constructor comes before ProcessRequest: the application's Error event answers it.
            HttpContext vContext = HttpContext.Current;
            if (vContext != null && vContext.ApplicationInstance != null)
            {
                vContext.Items[typeof(XmlRpcService)] = true;
                vContext.ApplicationInstance.Error -= Fun_ApplicationError;
                vContext.ApplicationInstance.Error += Fun_ApplicationError;
            }
        }

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            // Any method other than POST gets a bare 405 here, whereas XML-RPC.NET answers GET
            // with an HTML page documenting the service's methods unless auto-documentation is
            // turned off.
            if (context.Request.HttpMethod != "POST")
            {
                context.Response.StatusCode = 405;
                return;
            }
            byte[] vOutput;
            try
            {
                XmlDocument vDoc = new XmlDocument();
                vDoc.PreserveWhitespace = true;
                vDoc.Load(context.Request.InputStream);
                XmlElement vNameNode = Fun_Child(vDoc.DocumentElement, "methodName");
                string vName = vNameNode == null ? "" : vNameNode.InnerText.Trim();
                // Only methods found by Fun_FindMethod can be called, so system.listMethods,
                // system.methodSignature and system.methodHelp, which XML-RPC.NET's XmlRpcService
                // answers itself, come back here as an unsupported-method fault.
                MethodInfo vMethod = Fun_FindMethod(vName);
                if (vMethod == null)
                {
                    throw new XmlRpcFaultException(0, "unsupported method called: " + vName);
                }
                List<XmlElement> vValues = new List<XmlElement>();
                XmlElement vParamsNode = Fun_Child(vDoc.DocumentElement, "params");
                if (vParamsNode != null)
                {
                    foreach (XmlElement vParam in Fun_Children(vParamsNode, "param"))
                    {
                        vValues.Add(Fun_Child(vParam, "value"));
                    }
                }
                ParameterInfo[] vParams = vMethod.GetParameters();
                if (vValues.Count != vParams.Length)
                {
                    throw new XmlRpcFaultException(0, vName + " takes " + vParams.Length + " params, the request holds " + vValues.Count);
                }
                object[] vArgs = new object[vParams.Length];
                for (int i = 0; i < vParams.Length; i++)
                {
                    vArgs[i] = Fun_ToType(Fun_ReadValue(vValues[i]), vParams[i].ParameterType);
                }
                vOutput = Fun_Response(vMethod.Invoke(this, vArgs), false);
            }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException && ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }
                XmlRpcFaultException vFault = ex as XmlRpcFaultException;
                vOutput = Fun_Response(vFault != null ? new FaultInfo { faultCode = vFault.FaultCode, faultString = vFault.FaultString } : new FaultInfo { faultCode = 0, faultString = ex.Message }, true);
            }
            Fun_Send(context.Response, vOutput);
        }

        #region 请求解析
        /// <summary>
        /// Searches only the interfaces the service implements, while XML-RPC.NET also picks up
        /// [XmlRpcMethod] methods declared on the service class itself; this stub never finds
        /// those.
        /// </summary>
        private MethodInfo Fun_FindMethod(string byName)
        {
            foreach (Type vType in GetType().GetInterfaces())
            {
                foreach (MethodInfo vMethod in vType.GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    XmlRpcMethodAttribute vAttr = (XmlRpcMethodAttribute)Attribute.GetCustomAttribute(vMethod, typeof(XmlRpcMethodAttribute));
                    if (vAttr != null && vAttr.Method == byName)
                    {
                        return vMethod;
                    }
                }
            }
            return null;
        }

        private static IEnumerable<XmlElement> Fun_Children(XmlElement byParent, string byName)
        {
            foreach (XmlNode vNode in byParent.ChildNodes)
            {
                if (vNode is XmlElement && (byName == null || vNode.LocalName == byName))
                {
                    yield return (XmlElement)vNode;
                }
            }
        }

        private static XmlElement Fun_Child(XmlElement byParent, string byName)
        {
            foreach (XmlElement vNode in Fun_Children(byParent, byName))
            {
                return vNode;
            }
            return null;
        }

        // XML-RPC <value> to its natural type: struct gives Dictionary<string, object>, array gives object[].
        private static object Fun_ReadValue(XmlElement byValue)
        {
            if (byValue == null)
            {
                throw new XmlRpcFaultException(0, "param without value");
            }
            XmlElement vTyped = Fun_Child(byValue, null);
            if (vTyped == null)
            {
                return byValue.InnerText;
            }
            string vText = vTyped.InnerText;
            // Only string, i4/int, boolean, dateTime.iso8601, base64, struct and array are read,
            // and a value with no type element counts as a string; a double, which XML-RPC.NET
            // deserializes, gets the unsupported-type fault here.
            switch (vTyped.LocalName)
            {
                case "string":
                    return vText;
                case "i4":
                case "int":
                    return int.Parse(vText.Trim(), CultureInfo.InvariantCulture);
                case "boolean":
                    return vText.Trim() == "1";
                case "dateTime.iso8601":
                    return DateTime.ParseExact(vText.Trim(), "yyyyMMdd'T'HH:mm:ss", CultureInfo.InvariantCulture);
                case "base64":
                    return Convert.FromBase64String(vText);
                case "struct":
                    Dictionary<string, object> vStruct = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    foreach (XmlElement vMember in Fun_Children(vTyped, "member"))
                    {
                        vStruct[Fun_Child(vMember, "name").InnerText.Trim()] = Fun_ReadValue(Fun_Child(vMember, "value"));
                    }
                    return vStruct;
                case "array":
                    List<object> vArray = new List<object>();
                    XmlElement vData = Fun_Child(vTyped, "data");
                    if (vData != null)
                    {
                        foreach (XmlElement vItem in Fun_Children(vData, "value"))
                        {
                            vArray.Add(Fun_ReadValue(vItem));
                        }
                    }
                    return vArray.ToArray();
            }
            throw new XmlRpcFaultException(0, "unsupported value type: " + vTyped.LocalName);
        }

        // Natural value to the parameter's type: arrays element by element, structs onto public fields by name (any case).
        private static object Fun_ToType(object byValue, Type byType)
        {
            if (byValue == null || byType == typeof(object) || byType.IsInstanceOfType(byValue))
            {
                return byValue;
            }
            object[] vArray = byValue as object[];
            if (vArray != null && byType.IsArray)
            {
                Type vElement = byType.GetElementType();
                Array vResult = Array.CreateInstance(vElement, vArray.Length);
                for (int i = 0; i < vArray.Length; i++)
                {
                    vResult.SetValue(Fun_ToType(vArray[i], vElement), i);
                }
                return vResult;
            }
            Dictionary<string, object> vStruct = byValue as Dictionary<string, object>;
            if (vStruct != null)
            {
                object vResult = Activator.CreateInstance(byType);
                foreach (KeyValuePair<string, object> vMember in vStruct)
                {
                    // Struct members go only into public fields of the parameter type, whereas
                    // XML-RPC.NET also sets public properties; a member with no matching field is
                    // dropped without error.
                    FieldInfo vField = byType.GetField(vMember.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (vField != null)
                    {
                        vField.SetValue(vResult, Fun_ToType(vMember.Value, vField.FieldType));
                    }
                }
                return vResult;
            }
            return Convert.ChangeType(byValue, byType, CultureInfo.InvariantCulture);
        }
        #endregion

        #region 响应输出
        private static byte[] Fun_Response(object byValue, bool byFault)
        {
            MemoryStream vStream = new MemoryStream();
            using (XmlWriter vWriter = XmlWriter.Create(vStream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                vWriter.WriteStartDocument();
                vWriter.WriteStartElement("methodResponse");
                if (byFault)
                {
                    vWriter.WriteStartElement("fault");
                }
                else
                {
                    vWriter.WriteStartElement("params");
                    vWriter.WriteStartElement("param");
                }
                Fun_WriteValue(vWriter, byValue);
                vWriter.WriteEndDocument();
            }
            return vStream.ToArray();
        }

        private static void Fun_WriteValue(XmlWriter byWriter, object byValue)
        {
            byWriter.WriteStartElement("value");
            // A double or any other type not listed below falls through to the struct branch and
            // is written as a struct of its public fields, whereas XML-RPC.NET writes a double as
            // a double element.
            if (byValue is string)
            {
                byWriter.WriteElementString("string", (string)byValue);
            }
            else if (byValue is int)
            {
                byWriter.WriteElementString("i4", ((int)byValue).ToString(CultureInfo.InvariantCulture));
            }
            else if (byValue is bool)
            {
                byWriter.WriteElementString("boolean", (bool)byValue ? "1" : "0");
            }
            else if (byValue is DateTime)
            {
                byWriter.WriteElementString("dateTime.iso8601", ((DateTime)byValue).ToString("yyyyMMdd'T'HH':'mm':'ss", CultureInfo.InvariantCulture));
            }
            else if (byValue is byte[])
            {
                byte[] vBytes = (byte[])byValue;
                byWriter.WriteStartElement("base64");
                byWriter.WriteBase64(vBytes, 0, vBytes.Length);
                byWriter.WriteEndElement();
            }
            else if (byValue is IEnumerable)
            {
                byWriter.WriteStartElement("array");
                byWriter.WriteStartElement("data");
                foreach (object vItem in (IEnumerable)byValue)
                {
                    Fun_WriteValue(byWriter, vItem);
                }
                byWriter.WriteEndElement();
                byWriter.WriteEndElement();
            }
            else
            {
                // Struct: every public field that holds a value (XML-RPC has no null member).
                byWriter.WriteStartElement("struct");
                // Maps public fields only, whereas XML-RPC.NET also serializes public properties,
                // so a return value that keeps its data in properties comes out here as an empty
                // struct.
                foreach (FieldInfo vField in byValue.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    object vMember = vField.GetValue(byValue);
                    if (vMember != null)
                    {
                        byWriter.WriteStartElement("member");
                        byWriter.WriteElementString("name", vField.Name);
                        Fun_WriteValue(byWriter, vMember);
                        byWriter.WriteEndElement();
                    }
                }
                byWriter.WriteEndElement();
            }
            byWriter.WriteEndElement();
        }

        private static void Fun_Send(HttpResponse byResponse, byte[] byOutput)
        {
            byResponse.ContentType = "text/xml";
            byResponse.Charset = "utf-8";
            byResponse.BinaryWrite(byOutput);
        }

        private static void Fun_ApplicationError(object sender, EventArgs e)
        {
            HttpContext vContext = ((HttpApplication)sender).Context;
            if (vContext.Items[typeof(XmlRpcService)] == null)
            {
                return;
            }
            Exception vError = vContext.Error;
            while (vError != null && !(vError is XmlRpcFaultException))
            {
                vError = vError.InnerException;
            }
            if (vError == null)
            {
                return;
            }
            XmlRpcFaultException vFault = (XmlRpcFaultException)vError;
            vContext.ClearError();
            vContext.Response.Clear();
            vContext.Response.StatusCode = 200;
            Fun_Send(vContext.Response, Fun_Response(new FaultInfo { faultCode = vFault.FaultCode, faultString = vFault.FaultString }, true));
        }
        #endregion
    }
}
