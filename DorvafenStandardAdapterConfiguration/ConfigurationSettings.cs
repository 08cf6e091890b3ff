/*
 * Rewrites a service provider section of an XmlDocument: RemoveChildren empties a node, and
 * AddUser appends one add element per provider without checking for an existing entityID. Calling
 * RemoveChildren before the AddUser calls therefore rebuilds the list without duplicates.
 */
using System.Xml;

namespace Dorvafen.StandardAdapter.Configuration.UI
{
    /// <summary>
    /// Edits the service provider entries of the adapter's config, in the attributes
    /// ServiceProviderIdentityElement reads.
    /// </summary>
    internal static class ConfigurationSettings
    {
        internal static void RemoveChildren(XmlNode node)
        {
            // Removes the first child until none remain, which drops every child node, comments
            // and whitespace included.
            while (node.HasChildNodes)
            {
                node.RemoveChild(node.FirstChild);
            }
        }

        internal static void AddUser(XmlNode providersNode, XmlDocument doc, string entityId, string isDefault, string thumbprint, string healthIdCode, string supportedHealthIdCodes)
        {
            XmlElement provider = doc.CreateElement("add");
            provider.SetAttribute("entityID", entityId);
            provider.SetAttribute("certificateThumbprint", thumbprint);
            provider.SetAttribute("isDefault", isDefault);
            provider.SetAttribute("healthIdentityCode", healthIdCode);
            provider.SetAttribute("supportedHealthIdentityCodes", supportedHealthIdCodes);
            providersNode.AppendChild(provider);
        }
    }
}
