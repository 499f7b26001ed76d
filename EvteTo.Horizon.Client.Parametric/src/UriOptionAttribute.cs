/*
 * An option attribute subtype that only forwards its name to OptionAttribute.
 */
using System.CommandLine;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Extensions;

namespace EvteTo.Horizon.Client.Parametric {
    class UriOptionAttribute : OptionAttribute {
        public UriOptionAttribute(string name) : base(name) {
        }
    }
}
