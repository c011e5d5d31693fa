/*
 * Reads and writes single nodes and attributes of an XML file chosen by XPath. Every call loads
 * the file again through Fun_Load, so reads see the latest saved state. Each write method loads,
 * edits and saves the whole file in one call.
 */
using System;
using System.Xml;

namespace vallaTro.Helper
{
    /// <summary>
    /// XML文件读写(按XPath)
    /// </summary>
    public static class XMLHelper
    {
        private static XmlDocument Fun_Load(string byFile)
        {
            XmlDocument vDoc = new XmlDocument();
            vDoc.Load(byFile);
            return vDoc;
        }

        #region 读取
        public static XmlNode GetXmlNodeByXpath(string byFile, string byXpath)
        {
            return Fun_Load(byFile).SelectSingleNode(byXpath);
        }

        public static XmlAttribute GetXmlAttribute(string byFile, string byXpath, string byAttributeName)
        {
            XmlNode vNode = GetXmlNodeByXpath(byFile, byXpath);
            // Returns null when the XPath matches nothing, the match has no attribute collection,
            // or the attribute is absent.
            return vNode == null || vNode.Attributes == null ? null : vNode.Attributes[byAttributeName];
        }
        #endregion

        #region 写入
        /// <summary>
        /// 父节点下的子节点不存在则创建 设置其InnerXml(可为CDATA)并保存
        /// </summary>
        public static bool CreateOrUpdateXmlNodeByXPath(string byFile, string byParentXpath, string byNodeName, string byInnerXml)
        {
            XmlDocument vDoc = Fun_Load(byFile);
            XmlNode vParent = vDoc.SelectSingleNode(byParentXpath);
            if (vParent == null)
            {
                return false;
            }
            // byNodeName is used both as a relative XPath here and as an element name below, so it
            // must be valid as both.
            XmlNode vNode = vParent.SelectSingleNode(byNodeName);
            if (vNode == null)
            {
                vNode = vParent.AppendChild(vDoc.CreateElement(byNodeName));
            }
            // An ill-formed byInnerXml makes this assignment throw before Save runs, so the file
            // is left untouched.
            vNode.InnerXml = byInnerXml;
            vDoc.Save(byFile);
            return true;
        }

        /// <summary>
        /// 节点的属性不存在则创建 设置其值并保存
        /// </summary>
        public static bool CreateOrUpdateXmlAttributeByXPath(string byFile, string byXpath, string byAttributeName, string byValue)
        {
            XmlDocument vDoc = Fun_Load(byFile);
            // A match that is not an element, such as an attribute or text node, becomes null and
            // the method returns false.
            XmlElement vNode = vDoc.SelectSingleNode(byXpath) as XmlElement;
            if (vNode == null)
            {
                return false;
            }
            vNode.SetAttribute(byAttributeName, byValue);
            vDoc.Save(byFile);
            return true;
        }
        #endregion
    }
}
