/*
 * Keeps the RecentServer elements under a Root document and turns them into IServerPreference
 * objects. Servers wraps each element through EnsureServerExists and drops those that fail to wrap
 * or are hidden; lookups run it under the base class's locker. Edits go through the base Save
 * call, and SaveServer removes any element with the same Uri before inserting the new one first,
 * so the most recently saved server leads the list.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Preferences;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Horizon.Client.Platforms.Linux.Preferences
{
    public class ServersPreference : PreferenceXmlFile
    {
        private readonly ILogger logger;

        public ServersPreference(string file, ILoggerFactory loggerFactory) : base(file, "Root", loggerFactory)
        {
        }

        public IServerPreference LoadServer(Uri uri)
        {
            // Matches on Uri equality; when nothing matches, the returned preference is new and is
            // not stored until SaveServer is called.
            lock(locker)
                return Servers.FirstOrDefault(s => uri == s.Uri) ?? new ServerPreference(uri);
        }

        public IEnumerable<IServerPreference> Servers
            => RootElement.Elements("RecentServer").Select(s => EnsureServerExists(s)).Where(s => s?.Hidden == false).OrEmpty();

        /// <summary>
        /// Searches the stored servers for a server by its URI
        /// </summary>
        /// <param name="server">The configured secondary server, the actual url to the server or the server guid</param>
        /// <returns>An IServerPreference if one is found, or null if there is no such match.</returns>
        public IServerPreference FindServer(Uri server)
        {
            lock (locker)
                return Servers.FirstOrDefault(s => s.Uri.IsSameHostAndPort(server));
        }

        public IServerPreference FindServer(Func<IServerPreference, bool> filter)
        {
            lock(locker)
                return Servers.FirstOrDefault(filter);
        }

        public void SaveServer(IServerPreference server)
        {
            // Only a ServerPreference has an element to insert, so any other implementation is
            // ignored.
            if (server is ServerPreference sp)
                Save(() =>
                {
                    RemoveServerElement(sp.Uri);
                    RootElement.AddFirst(sp.Preference);
                });
        }

        public void RemoveServer(Uri uri)
        {
            Save(() => RemoveServerElement(uri));
        }

        private void RemoveServerElement(Uri uri)
        {
            lock(locker)
            {
                // Scans every RecentServer, hidden ones included; an element that fails to wrap
                // counts as no match, and only the first match is removed.
                var preference = RootElement.Elements("RecentServer").FirstOrDefault(
                    elem =>
                    {
                        try { return uri.Equals(new ServerPreference(elem).Uri); }
                        catch { return false; }
                    }
                );
                preference?.Remove();
            }
        }

        internal static IServerPreference EnsureServerExists(XElement s)
        {
            try { return new ServerPreference(s); }
            catch { return null; }
        }
    }
}
