/*
 * Keeps a preference file as a single XML element tree, loaded lazily through RootElement and
 * written back whole from it.
 */
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Preferences;

public class PreferenceXmlFile : PreferenceFile
{
    private XElement? rootElement;

    protected string RootElementName { get; init; }
    
    public XElement RootElement
    {
        get
        {
            if (rootElement is null)
            {
                Load();
            }

            // When Load leaves the field null, a new empty element named RootElementName is
            // created and kept.
            return rootElement ?? (rootElement = new XElement(RootElementName));
        }
    }

    public PreferenceXmlFile(string filePath, string rootElementName, ILoggerFactory loggerFactory) : base(filePath, loggerFactory)
    {
        RootElementName = rootElementName;
    }

    protected override async Task ReadFromStream(Stream stream)
    {
        rootElement = await XElement.LoadAsync(stream, LoadOptions.None, default).ConfigureAwait(false);
    }

    protected override Task WriteToStream(Stream stream)
    {
        // Because this goes through RootElement, saving before any read first tries Load.
        return RootElement.SaveAsync(stream, SaveOptions.None, default);
    }
}
