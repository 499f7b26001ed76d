namespace Horizon.Client.Services
{
    [global::System.Text.Json.Serialization.JsonSourceGenerationOptionsAttribute(WriteIndented = false, DefaultIgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull, NumberHandling = global::System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString)]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Horizon.Client.Services.AuthenticationEndpointState))]
    [global::System.Text.Json.Serialization.JsonConverterAttribute(typeof(int))]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "10.0.15.2326")]
    internal partial class AuthenticationEndpointStateContext : global::System.Text.Json.Serialization.JsonSerializerContext
    {
    }
}
