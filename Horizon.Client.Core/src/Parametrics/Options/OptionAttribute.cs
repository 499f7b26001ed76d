/*
 * Attribute types that carry option flags; UriResolver reads OptionAttribute's IsCredential and
 * IsSensitiveData to mask logged query values.
 */
using System;

namespace Horizon.Client.Parametrics.Options;

internal class CLIAttribute : Attribute
{
    public bool Required { get; set; } = false;
    public bool IsHidden { get; set; } = false;
    public bool IsCaseInsensitive { get; set; } = true;
}

internal class OptionAttribute : Attribute
{
    public bool IsSensitiveData { get; set; } = false;
    public bool IsCredential { get; set; } = false;
}
