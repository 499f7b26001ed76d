namespace Horizon.Client.Contracts;

using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Horizon.Client.SDK;

/// <summary>
/// Server connection.
/// </summary>
public class ServerConnection
{
  /// <summary>
  /// Gets or sets a value indicating whether this instance is from URI.
  /// </summary>
  public bool IsFromURI { get; set; }

  /// <summary>
  /// Gets or sets the server address to connect to.
  /// </summary>
  public Uri ServerAddress { get; set; } = null!;

  /// <summary>
  /// Gets or sets the primary server for the connection.
  /// May be different from <see cref="ServerAddress"/> for single-server connections.
  /// </summary>
  public Uri PrimaryServer { get; set; } = null!;

  /// <summary>
  /// Gets or sets the MID. MID/TicketId lets you lookup a saved connection/entitlements
  /// </summary>
  public string? Mid { get; set; }

  /// <summary>
  /// Gets or sets the user name.
  /// </summary>
  public string? UserName { get; set; }

  /// <summary>
  /// Gets or sets the domain name.
  /// </summary>
  public string? DomainName { get; set; }

  /// <summary>
  /// Gets or sets the horizon unique session Id.
  /// </summary>
  public string? HorizonId { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether this is unattended (running with service account and launching into a pre-selected entitlement).
  /// </summary>
  public bool Unattended { get; set; }

  /// <summary>
  /// Gets or sets the unauthenticated Access Account.
  /// </summary>
  public string? UnauthenticatedAccessAccount { get; set; }

  /// <summary>
  /// Gets or sets RSA user name for SecurID authentication
  /// </summary>
  public string? RsaUserName { get; set; }

  /// <summary>
  /// Writes the connection as indented JSON for display or logging.
  /// </summary>
  public override string ToString()
  {
    // The Web defaults give camelCase property names. A new options instance is built on every
    // call rather than cached.
    var jsonOption = new JsonSerializerOptions(JsonSerializerDefaults.Web)
    {
      WriteIndented = true,
      DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };
    // Null properties are left out, so unset optional fields and a still-null ServerAddress or
    // PrimaryServer do not appear. The bools are always written, including false.
    return JsonSerializer.Serialize(this, jsonOption);
  }
}
