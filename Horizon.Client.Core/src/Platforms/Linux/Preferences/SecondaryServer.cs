using System.Xml.Linq;
using Horizon.Client.Extensions;

namespace Horizon.Client.Platforms.Linux.Preferences;

/// <summary>
/// Secondary server that is stored into the preference file
/// </summary>
internal class SecondaryServer
{
    public const string ElementName = nameof(SecondaryServer);

    /// <summary>
    /// Instantiate an object parsing an XML element
    /// </summary>
    public SecondaryServer(XElement element)
    {
        // Only the authority of the built https URI is kept, so a path in the stored name is lost.
        Uri = element.GetAttributeValue<string>("name", null).BuildHttpsUri().Authority();
    }

    /// <summary>
    /// Instantiate an object with URI
    /// </summary>
    public SecondaryServer(Uri uri)
    {
        Uri = uri;
    }

    public XElement Preference
    {
        get
        {
            // Writes the URI back into the same "name" attribute that the XElement constructor
            // reads.
            return new XElement(ElementName,
                new XAttribute("name", Uri)
            );
        }
    }

    /// <summary>
    /// URI of the server
    /// </summary>
    public Uri Uri
    {
        get;
        private set;
    }
}
