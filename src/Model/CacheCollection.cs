/*
 * An observable collection with a side dictionary keyed by Id: UniqueAdd writes only to the
 * dictionary, and Flush rebuilds the visible list from it in descending key order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Fentevan.Model
{
    public class CacheCollection<T> : ObservableCollection<T> where T : IObjectIdentifier
    {
        Dictionary<Int64, T> dict = new Dictionary<Int64, T>();

        public void Flush<TKey>(Func<T, TKey> keySelector)
        {
            var order = dict.Values.OrderByDescending(keySelector);
            this.Clear();
            foreach (var o in order)
            {
                this.Add(o);
            }
        }

        public void NewAdd()
        {
        }

        /// <summary>
        /// A repeated Id replaces the stored item.
        /// </summary>
        public void UniqueAdd(T item)
        {
 	        if(dict.ContainsKey(item.Id))
            {
                dict.Remove(item.Id);
            }

            dict.Add(item.Id,item);
        }
    }
}
