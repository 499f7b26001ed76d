using System;

namespace EvteTo.Horizon.Client.Parametric
{
    /// <summary>
    /// A command line option.
    /// </summary>
    /// <remarks>
    /// The option must be defined in an entity class.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
    internal class OptionAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OptionAttribute"/> class.
        /// </summary>
        /// <param name="name">The name of the option.</param>
        public OptionAttribute(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// Gets the name of the option.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets or sets the description of the option.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is sensitive data
        /// </summary>
        public bool IsSensitiveData { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is credential data, such as userName, password etc.
        /// </summary>
        public bool IsCredential { get; set; }
    }
}
