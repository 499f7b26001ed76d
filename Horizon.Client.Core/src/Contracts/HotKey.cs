/*
 * Value-type key chord that pairs a key code with a modifier code; equality compares both fields,
 * and the hash mixes them.
 */
using System;

namespace Horizon.Client.Contracts
{
    public struct HotKey : IEquatable<HotKey>
    {
        public uint Key;
        public uint Modifier;
        public HotKey(uint key, uint modifier) {
            Key = key;
            Modifier = modifier;
        }

        public bool Equals(uint key, uint modifier) {
            return Key == key && Modifier == modifier;
        }

        public override int GetHashCode()
        {
            // The cast and shift bind before XOR, so Key 65 with Modifier 2 hashes to (65<<2)^2 =
            // 262, and Key values above int.MaxValue wrap to negative ints before shifting.
            return (int)Key<<2 ^ (int)Modifier;
        }

        public bool Equals(HotKey other)
        {
            return Key == other.Key && Modifier == other.Modifier;
        }

        public override bool Equals(object obj) {
            return obj is HotKey other && Equals(other);
        }
    }
}
