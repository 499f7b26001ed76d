/*
 * Implements IUserDefaults on an NSUserDefaults suite named by domainName. With an empty path, a
 * key maps straight to a top-level defaults entry. With a path, the first element names a
 * top-level dictionary, each later element names a nested dictionary, and the key lives in the
 * innermost one. A nested write copies each level along the path, changes the innermost copy,
 * rebuilds the chain outward with SetSubDirectory, and writes the rebuilt top dictionary back.
 * Getters call Exists first, so a missing key yields null or an empty list. A null or empty path
 * element makes reads miss and writes do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Foundation;

using Horizon.Client.Platforms.Macos.Contracts;

namespace Horizon.Client.Platforms.Macos.Preferences
{
    public partial class UserDefaults : IUserDefaults
    {
        private readonly string domainName;

        /// <summary>
        /// Each access builds a new NSUserDefaults for the suite and stores it in nsUserDefaults.
        /// </summary>
        private NSUserDefaults userDefaultsHelper => this.nsUserDefaults = new NSUserDefaults(this.domainName, NSUserDefaultsType.SuiteName);

        private NSUserDefaults nsUserDefaults;

        public UserDefaults()
        {
            // Suite name used when no name is passed to the constructor.
            this.domainName = "com.renvivan.horizon.client.mac.plist";
        }

        public UserDefaults(string domainName)
        {
            this.domainName = domainName;
        }

        /// <summary>
        /// Returns a mutable copy of the dictionary reached by following path. It returns null when
        /// the path is empty, contains a null or empty element, or any level is missing or is not a
        /// dictionary.
        /// </summary>
        private NSMutableDictionary GetSubDirectory(params string[] path)
        {
            if (path.Length == 0) {
                return null;
            }

            if (path.Any(pathKey => string.IsNullOrEmpty(pathKey))) {
                return null;
            }

            if (this.userDefaultsHelper.DictionaryForKey(path[0]) == null) {
                return null;
            }

            // Each level is copied into an NSMutableDictionary, so callers can change it without
            // affecting the stored value until they write it back.
            var dict = NSMutableDictionary.FromDictionary(this.userDefaultsHelper.DictionaryForKey(path[0]));
            // path[1..] skips the top-level name already resolved. For example, path [a, b] looks
            // for a dictionary under key b inside dictionary a.
            foreach (var p in path[1..]) {
                if (dict == null || !dict.ContainsKey(new NSString(p)) || !(dict[p] is NSDictionary)) {
                    return null;
                }

                dict = NSMutableDictionary.FromDictionary(dict[p] as NSDictionary);
            }

            return dict;
        }

        private void SetValue(NSObject value, string key, params string[] path)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            // An empty path writes the key straight into the top level.
            if (path.Length == 0)
            {
                this.userDefaultsHelper[key] = value;
                return;
            }

            if (path.Any(pathKey => string.IsNullOrEmpty(pathKey)))
            {
                return;
            }

            // A missing innermost dictionary starts empty. An intermediate level that is missing
            // or not a dictionary is likewise replaced by a new one, which creates the path.
            var currentDir = GetSubDirectory(path) ?? new NSMutableDictionary();
            currentDir[key] = value;
            // path[..^1] is the path without its last element. For [a, b], the innermost copy is
            // stored as b inside a copy of a, and that rebuilt a is returned.
            var parentDir = SetSubDirectory(currentDir, path.Last(), path[..^1]);
            // Only the top-level entry is written, so the whole tree under path[0] is replaced by
            // the rebuilt copy.
            this.userDefaultsHelper[path[0]] = parentDir;
        }

        /// Store NSObject data in a subdirectory, and set a key refrence automatically by path name
        private NSMutableDictionary SetSubDirectory(NSMutableDictionary dict, string key, params string[] path)
        {
            // The recursion ends when no enclosing levels remain, returning the outermost
            // dictionary built so far.
            if (path.Length == 0) {
                return dict;
            }

            if (string.IsNullOrEmpty(key)) {
                return null;
            }

            if (path.Any(pathKey => string.IsNullOrEmpty(pathKey))) {
                return null;
            }

            // Each step re-reads that level from the store, so its other keys are kept while the
            // child stored under key is replaced.
            var currentDir = GetSubDirectory(path) ?? new NSMutableDictionary();
            currentDir[key] = dict;
            return SetSubDirectory(currentDir, path.Last(), path[..^1]);
        }

        public bool Exists(string key, params string[] path)
        {
            if (string.IsNullOrEmpty(key)) {
                return false;
            }

            if (path.Length == 0) {
                // A key exists when its value is non-null, whatever the value's type.
                return this.userDefaultsHelper[key] != null;
            }

            // A missing subdirectory gives null through ?. and therefore false.
            return GetSubDirectory(path)?[key] != null;
        }

        public bool? GetBool(string key, params string[] path)
        {
            if (!Exists(key, path)) {
                return null;
            }

            if (path.Length == 0) {
                // Return raw bool values
                return this.userDefaultsHelper.BoolForKey(key);
            }

            var dataDict = GetSubDirectory(path);
            // Inside nested dictionaries only NSNumber values count as booleans, and a value of
            // another type reads as null rather than false.
            if (dataDict?[key] is not NSNumber) {
                return null;
            }

            // Return JSON bool values converted to NSNumber
            return (dataDict[key] as NSNumber)?.BoolValue;
        }

        public void SetBool(bool value, string key, params string[] path)
        {
            SetValue(NSNumber.FromBoolean(value), key, path);
        }

        public void SetInteger(long value, string key, params string[] path)
        {
            SetValue(NSNumber.FromInt64(value), key, path);
        }

        public string GetString(string key, params string[] path)
        {
            if (!Exists(key, path)) {
                return null;
            }

            if (path.Length == 0) {
                // Return raw string values
                return this.userDefaultsHelper.StringForKey(key);
            }

            var dataDict = GetSubDirectory(path);
            // Inside nested dictionaries a value that is not an NSString reads as null.
            if (dataDict?[key] is not NSString) {
                return null;
            }

            // Return JSON string values converted to NSString
            return (dataDict[key] as NSString)?.ToString();
        }

        public void SetString(string value, string key, params string[] path)
        {
            // A null or empty string deletes the entry instead of storing it, so a later GetString
            // returns null.
            if (string.IsNullOrEmpty(value)) {
                Remove(key, path);
                return;
            }

            SetValue(new NSString(value), key, path);
        }

        public List<string> GetListString(string key, params string[] path)
        {
            var ret = new List<string>();
            if (!Exists(key, path)) {
                return ret;
            }

            NSArray array = null;

            if (path.Length == 0) {
                array = NSArray.FromNSObjects(this.userDefaultsHelper.ArrayForKey(key));
            } else {
                // There's extra conversion for JSON arrays
                if (GetSubDirectory(path)?[key] is NSArray jsonData) {
                    array = jsonData;
                }
            }

            if (array == null) {
                return ret;
            }

            // Every element is turned into text through ToString, so numbers in the array come
            // back as their text.
            foreach (var item in array) {
                ret.Add(item.ToString());
            }

            return ret;
        }

        public List<int> GetListInterger(string key, params string[] path)
        {
            var ret = new List<int>();
            if (!Exists(key, path))
            {
                return ret;
            }

            NSArray array = null;

            if (path.Length == 0)
            {
                array = NSArray.FromNSObjects(this.userDefaultsHelper.ArrayForKey(key));
            }
            else
            {
                // There's extra conversion for JSON arrays
                if (GetSubDirectory(path)?[key] is NSArray jsonData)
                {
                    array = jsonData;
                }
            }

            if (array == null)
            {
                return ret;
            }

            foreach (var item in array)
            {
                // Each element's text is parsed with Convert.ToInt32, so a non-numeric element
                // makes the call throw.
                ret.Add(Convert.ToInt32(item.ToString()));
            }

            return ret;
        }

        public NSObject GetObject(string key, params string[] path)
        {
            if (!Exists(key, path))
            {
                return null;
            }

            if (path.Length == 0)
            {
                // A top-level lookup returns the stored object whatever its type.
                return this.userDefaultsHelper[key];
            }

            var dataDict = GetSubDirectory(path);
            if (dataDict == null)
            {
                return null;
            }
            return (dataDict[key] as NSObject);
        }

        public void SetObject(NSObject obj, string key, params string[] path)
        {
            SetValue(obj, key, path);
        }

        public void Remove(string key, params string[] path)
        {
            if (!Exists(key, path)) {
                return;
            }

            if (path.Length == 0) {
                this.userDefaultsHelper.RemoveObject(key);
                return;
            }

            // Exists has already found the key inside this subdirectory, so currentDir is not null
            // here.
            var currentDir = GetSubDirectory(path);
            currentDir.Remove(new NSString(key));

            // After the key is removed, the chain is rebuilt and written back as in SetValue. A
            // dictionary left empty stays in place instead of being deleted.
            var parentDir = SetSubDirectory(currentDir, path.Last(), path[..^1]);
            this.userDefaultsHelper[path[0]] = parentDir;
        }

        public void Synchronize()
        {
            this.userDefaultsHelper.Synchronize();
        }
    }
}
