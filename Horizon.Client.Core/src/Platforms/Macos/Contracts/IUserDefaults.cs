/*
 * Contract for typed access to a key-value preference store, where each key can sit inside a chain
 * of nested dictionaries named by path. Value-type getters return nullable results, so a missing
 * key can be told apart from a stored false or zero. Synchronize asks the underlying store to
 * persist pending writes.
 */
using System;
using System.Collections.Generic;

using Foundation;

using Horizon.Client.SDK;

namespace Horizon.Client.Platforms.Macos.Contracts
{
    public interface IUserDefaults
    {
        /// <summary>
        /// The params path lists the enclosing dictionary names from the top level inward, and an
        /// empty path addresses a top-level key. For example, key "username" with path ["abc"] is
        /// the entry username inside the top-level dictionary abc.
        /// </summary>
        bool Exists(string key, params string[] path);

        bool? GetBool(string key, params string[] path);

        void SetBool(bool value, string key, params string[] path);

        long? GetInteger(string key, params string[] path);

        void SetInteger(long value, string key, params string[] path);

        TEnum? GetEnum<TEnum>(string key, int minValue, int maxValue, params string[] path) where TEnum : struct, Enum;

        string GetString(string key, params string[] path);

        void SetString(string value, string key, params string[] path);

        List<string> GetListString(string key, params string[] path);

        void SetListString(List<string> list, string key, params string[] path);

        List<int> GetListInterger(string key, params string[] path);

        void SetListInteger(List<int> list, string key, params string[] path);

        NSObject GetObject(string key, params string[] path);

        void SetObject(NSObject obj, string key, params string[] path);

        void Remove(string key, params string[] path);

        void Synchronize();
    }
}
