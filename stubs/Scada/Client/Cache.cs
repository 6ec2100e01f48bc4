// Stand-in for the SCADA host library's cache: values kept by key until they are outdated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Scada.Client
{
    /// <summary>
    /// Items leave only through RemoveOutdatedItems, and a null from create is not stored, so the
    /// next call creates it again.
    /// </summary>
    public class Cache<TKey, TValue>
    {
        private readonly Dictionary<TKey, Tuple<TValue, DateTime>> items = new Dictionary<TKey, Tuple<TValue, DateTime>>();

        public Cache(TimeSpan storePeriod)
        {
            StorePeriod = storePeriod;
        }

        public TimeSpan StorePeriod { get; private set; }

        public TValue GetOrAdd(TKey key, Func<TKey, TValue> create)
        {
            lock (items)
            {
                if (items.TryGetValue(key, out Tuple<TValue, DateTime> item))
                    return item.Item1;

                TValue value = create(key);
                if (value != null)
                    items[key] = Tuple.Create(value, DateTime.UtcNow);
                return value;
            }
        }

        public void RemoveOutdatedItems(DateTime utcNow)
        {
            lock (items)
            {
                foreach (TKey key in items.Where(pair => utcNow - pair.Value.Item2 > StorePeriod).Select(pair => pair.Key).ToList())
                    items.Remove(key);
            }
        }
    }
}
