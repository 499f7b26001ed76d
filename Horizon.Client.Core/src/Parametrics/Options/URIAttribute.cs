/*
 * Marks a property with its launch-URI query key and an optional converter for the value.
 */
using System;

namespace Horizon.Client.Parametrics.Options;

internal class URIAttribute : Attribute
{
    public string Name { get; private set; }
    public UriQueryConverters Converter { get; set; }

    public URIAttribute(string name)
    {
        Name = name;
    }
}
