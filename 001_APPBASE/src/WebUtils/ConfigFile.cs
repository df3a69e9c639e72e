/*
 * Declares the contract for XML configuration files: a parameterless event delegate, the load
 * modes, and an interface for XPath queries and a stored data object.
 */
using System.Xml;
using GalviRen;

namespace Bet.WebUtils
{
    public delegate void ConfigEventHandler();

    public enum ConfigFileMode
    {
        Mandatory = 0,
        Optional = 1,
        NoLoad = 2,
        /// <summary>
        /// ReadOnly and ReadWrite are aliases with the same values as Mandatory and Optional, so a
        /// switch cannot give them separate cases.
        /// </summary>
        ReadOnly = Mandatory,
        ReadWrite = Optional
    }

    public interface IConfigFile
    {
        XmlDocument configXml
        {
            get;
        }
        object dataObject
        {
            get;
        }
        void SetDataObject(object prefs);
        XmlNodeList GetNodes(string xPath, params object[] args);
        XmlNodeList GetNodes(string xPath);
        XmlNode GetNode(string xPath, params object[] args);
        XmlNode GetNode(string xPath);
        string GetNodeValue(string xPath, params object[] args);
        string GetNodeValue(string xPath);
        bool IsNodeExists(string xPath, params object[] args);
        bool IsNodeExists(string xPath);
    }
}
