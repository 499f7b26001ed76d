using System.CommandLine;
using System.Linq;

namespace EvteTo.Horizon.Client.Parametric
{
    /// <summary>
    /// Each property's name becomes three spellings, so "server" is accepted as -server, --server
    /// and /server; the entries in Alias get the same three prefixes.
    /// </summary>
    internal class CliOptionAttribute(string name) : OptionAttribute(name)
    {
        /// <summary>
        /// Gets or sets alias.
        /// </summary>
        public string[] Alias { get; set; }

        /// <summary>
        /// Gets or sets value to indicate whether is case insensitive.
        /// </summary>
        public bool IsCaseInsensitive { get; set; } = true;

        /// <summary>
        /// Gets or sets value to indicate whether the option is required.
        /// </summary>
        public bool Required { get; set; }

        /// <summary>
        /// Gets or sets value to indicate whether to hide in help/info outputs.
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// Get the top alias used by CommandLine parser.
        /// </summary>
        /// <returns>A string array contains the names and all aliases of the option.</returns>
        private string[] GetAlias()
        {
            // The primary name comes first, so the first of the returned spellings is always the
            // single-dash form of Name.
            var aliasList = new System.Collections.Generic.List<string>() { Name };
            if (Alias != null)
            {
                aliasList.AddRange(Alias);
            }

            // With Name "s" and Alias ["x"] this gives -s, -x, --s, --x, /s, /x, six entries in
            // total.
            return aliasList
                .Select(a => "-" + a)
                   .Concat(aliasList.Select(a => "--" + a))
                   .Concat(aliasList.Select(a => "/" + a)).ToArray();
        }

        /// <summary>
        /// Get the option instance used on the given property.
        /// </summary>
        /// <param name="paramType">The type of the property.</param>
        /// <returns>The option for the property.</returns>
        public System.CommandLine.Option GetOption(System.Type paramType)
        {
            // A nullable bool property is registered as a plain bool option, so the flag can be
            // given with no value.
            if (paramType == typeof(bool?))
            {
                paramType = typeof(bool);
            }

            // The option's value type follows the property type, so parsing and conversion come
            // from Option<T> for that exact type.
            var option = System.Activator.CreateInstance(typeof(Option<>).MakeGenericType(paramType), GetAlias(), Description) as System.CommandLine.Option;
            option.IsRequired = Required;
            // This is set on every call, so a flag changed on the attribute beforehand shows up in
            // every option built from it afterwards.
            option.IsHidden = IsHidden;

            return option;
        }
    }
}
