/*
 * Field attributes that carry color strings: either a list of gradient colors, or a token with
 * light and dark values.
 */
using System;

namespace Horizon.Client.Toolkit.Themes;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class GradientColorAttribute(params string[] colors) : Attribute { }

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class VariableColorAttribute(string token, string light, string dark) : Attribute { }
