/*
 * Base for authentication screens that pair a server with an SDK authentication object. The status
 * members read the authentication through null-conditional access and yield null when there is
 * none. The dictionary-style members forward every read and write to the authentication's
 * Parameters collection.
 */
using System.Collections.Generic;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models
{
    abstract class AuthenticationScreen : IAuthenticationScreen
    {
        public abstract string Name { get; }

        // Generic parameters to the authentication
        private HorizonAuthenticationParameters Parameters => this.authentication.Parameters;

        public string Error => this.authentication?.Error;

        public IServer Server { get; private set; }

        public bool? IsReAuthentication => this.authentication?.IsReAuthentication;

        public bool? HasPartnerAppCredential => this.authentication?.HasPartnerAppCredential;

        #region Private
        private readonly IHorizonAuthentication authentication;
        #endregion Private

        public AuthenticationScreen(IServer server, IHorizonAuthentication authentication)
        {
            this.Server = server;
            this.authentication = authentication;
        }

        #region Parameters
        public object this [string key] => this.Parameters[key];

        public int Count => this.Parameters.Count;

        public IEnumerable<string> Keys => this.Parameters.Keys;

        public bool ContainsKey(string key)
        {
            return this.Parameters.ContainsKey(key);
        }

        /// <summary>
        /// The type argument is passed through to Parameters, so conversion and missing-key
        /// handling follow its rules.
        /// </summary>
        public T GetValue<T>(string key)
        {
            return this.Parameters.GetValue<T>(key);
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            return this.Parameters.TryGetValue(key, out value);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return this.Parameters.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator comes from Parameters.GetNonGenericEnumerator, not from the
        /// generic enumerator above.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.Parameters.GetNonGenericEnumerator();
        }

        public void Add(string key, object value)
        {
            this.Parameters.Add(key, value);
        }

        public bool Remove(string key)
        {
            return this.Parameters.Remove(key);
        }

        public void Clear()
        {
            this.Parameters.Clear();
        }
        #endregion Parameters
    }
}
