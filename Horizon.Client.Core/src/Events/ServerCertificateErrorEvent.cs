/*
 * Prism event reporting a certificate problem for a server URL. It carries the error code and
 * text, the certificate collection and a secondary connection. Every property is settable, so one
 * args instance can be filled step by step.
 */
using System.Security.Cryptography.X509Certificates;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Prism.Events;

namespace Horizon.Client.Events;

public class ServerCertificateErrorEvent : PubSubEvent<ServerCertificateErrorEventArgs>;

public class ServerCertificateErrorEventArgs
{
    public IServer Server { get; set; }
    public string Url { get; set; }
    public HorizonCertificateErrorCode ErrorCode { get; set; }
    public string Error { get; set; }
    public X509Certificate2Collection Certificates { get; set; }
    public ISecondaryConnection SecondaryConnection { get; set; }
}
