/*
 * Immutable pair of an integer product key and an expiry time; an item counts as expired once that
 * time is earlier than the current UTC time.
 */
using System;

namespace Torsatra.AmemberProduct
{
    public class AMemberItem
    {
        public AMemberItem(string key, DateTime value)
        {
            // int.Parse throws for keys that are not integers.
            Key   = int.Parse(key);
            Value = value;
        }

        public AMemberItem(int key, DateTime value)
        {
            Key   = key;
            Value = value;
        }

        public int Key { get; }

        public string KeyString => Key.ToString();
        public DateTime Value { get; }
        /// <summary>
        /// DateTime.MinValue, which the store uses for products it has no data for, always reads as
        /// expired.
        /// </summary>
        public bool IsExpired => Value < DateTime.UtcNow;
    }
}
