/*
 * Caches product expiry items by integer key, persists each one as a PlayerPrefs string under its
 * key, and broadcasts items on a Subject. On construction it loads cached items for the four known
 * keys. UpdateProducts takes a check result, replaces the cache, persists it, emits each product,
 * and emits expired placeholders for keys that dropped out. Touch re-emits the current state of
 * one key, because the Subject does not replay values to late subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Torsatra.AmemberProduct
{
    public class AmemberStore
    {
        private static AmemberStore instance;
        /// <summary>
        /// Only these keys are loaded at startup and handled by RemoveAmemberSubscriptions and
        /// Repeat.
        /// </summary>
        private readonly string[] items = { "444", "445", "446", "447" };

        private readonly Subject<AMemberItem> productStream = new Subject<AMemberItem>();
        private IDictionary<int, AMemberItem> subscriptions = new Dictionary<int, AMemberItem>();

        private AmemberStore()
        {
            foreach (var item in items)
            {
                // A key missing from PlayerPrefs is skipped, so Touch later reports that product
                // as expired.
                if (!PlayerPrefs.HasKey(item)) continue;
                subscriptions.Add(int.Parse(item),
                                  new AMemberItem(item, DateTime.Parse(PlayerPrefs.GetString(item))));
            }
        }

        /// <summary>
        /// Синглтон
        /// </summary>
        public static AmemberStore Singleton => instance ?? (instance = new AmemberStore());

        public IObservable<AMemberItem> ProductAsObservable()
        {
            return productStream;
        }

        /// <summary>
        /// ToList waits for the whole stream to complete before the cache is replaced. The second
        /// subscription below forwards each product to listeners as soon as it arrives.
        /// </summary>
        public void UpdateProducts(IObservable<AMemberItem> observable)
        {
            observable
                .ToList()
                .Subscribe(
                    itemList =>
                    {
                        // Example: with cached keys 444 and 446 and a result containing only 446,
                        // key 444 is deleted from PlayerPrefs and emitted with DateTime.MinValue,
                        // so listeners see it as expired.
                        var oldSubscriptions = subscriptions;
                        subscriptions = itemList.ToDictionary(pair => pair.Key);
                        SetAmemberSubscriptions(itemList);
                        oldSubscriptions.ToObservable()
                                        .Where(item => !itemList.Any(product => product.Key.Equals(item.Key)))
                                        .Subscribe(
                                            item =>
                                            {
                                                PlayerPrefs.DeleteKey(item.Key.ToString());
                                                productStream.OnNext(new AMemberItem(item.Key, DateTime.MinValue));
                                            },
                                            PlayerPrefs.Save
                                        );
                    },
                    () => { }
                );

            observable.Subscribe(product => { productStream.OnNext(product); });
        }

        private static void SetAmemberSubscriptions(IEnumerable<AMemberItem> subscriptions)
        {
            foreach (var subscription in subscriptions)
            {
                PlayerPrefs.SetString(subscription.KeyString, subscription.Value.ToString());
            }

            PlayerPrefs.Save();
        }

        /// <summary>
        /// Emits the cached item for the key, or a DateTime.MinValue item (always expired) when the
        /// key is not cached, so every call produces exactly one emission.
        /// </summary>
        private void Touch(int productId)
        {
            subscriptions
                .Where(element => element.Key == productId)
                .Select(element => element.Value)
                .ToObservable()
                .Subscribe(product =>
                           {
                               productStream.OnNext(product);
                           });
            if (subscriptions.All(element => element.Key != productId))
            {
                productStream.OnNext(new AMemberItem(productId, DateTime.MinValue));
            }
        }

        public void Touch(string productId)
        {
            // Throws FormatException for ids that are not numeric.
            Touch(int.Parse(productId));
        }

        /// <summary>
        /// Every known key is emitted as expired, whether or not it was cached.
        /// </summary>
        public void RemoveAmemberSubscriptions()
        {
            subscriptions.Clear();
            foreach (var item in items)
            {
                PlayerPrefs.DeleteKey(item);
                productStream.OnNext(new AMemberItem(item, DateTime.MinValue));
            }

            PlayerPrefs.Save();
        }

        /// <summary>
        /// Re-emits the state of all four known keys.
        /// </summary>
        public void Repeat()
        {
            foreach (var item in items)
            {
                Touch(item);
            }
        }
    }
}
