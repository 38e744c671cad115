/*
 * An observable list of news view models with a staging dictionary of NewsModel keyed by news id.
 * Services place fetched items in the staging dictionary through Cache. Flush then merges in the
 * items already shown, sorts them newest first, rewrites the visible list in place while reusing
 * existing view models, and empties the dictionary. Reads of OlderCache are counted against a
 * limit of five, which SearchExpired reports; Flush resets the count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fentevan.Model;
using Fentevan.Service;

namespace Fentevan.ViewModel
{
    public class NewsCollection : ObservableCollection<NewsViewModel>
    {
        const int maxSearchTime = 5;

        /// <summary>
        /// Keyed by news id; Cache keeps the first entry for an id and ignores later ones.
        /// </summary>
        public Dictionary<long, NewsModel> cachedNews = new Dictionary<long, NewsModel>();
        private int searchTime = 0;

        public bool SearchExpired
        {
            get
            {
                bool expired = false;
                // Becomes true after five reads of OlderCache since the last Flush.
                if (searchTime >= maxSearchTime)
                {
                    expired = true;
                }
                return expired;
            }
        }

        public bool IsEmpty
        {
            get
            {
                if (Count == 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool OlderCache
        {
            get
            {
                // Reading this property counts toward SearchExpired.
                searchTime++;
                if (cachedNews.Count > 0 && Count > 0)
                {
                    // True when the dictionary holds an item older than the oldest item shown.
                    return cachedNews.Min(item => item.Value.UpdateTime) <
                        this.Min(item => item.News.UpdateTime);
                }
                return false;
            }
        }

        public void ClearCache()
        {
            cachedNews.Clear();
        }

        /// <summary>
        /// Flush cached news to View
        /// </summary>
        public void Flush(RequestType requestType)
        {
            // The number of freshly fetched items, counted before the shown items are merged in.
            int oldCount = cachedNews.Count;

            // Shown items whose id is already in the dictionary are skipped, so the newly fetched
            // version wins.
            foreach (var news in this)
            {
                Cache(news.News);
            }

            var newsList = cachedNews.Values
                .OrderByDescending(news => news.UpdateTime).ToList();

            if (requestType == RequestType.GetNew)
            {
                // For GetNew with no id overlap, the dictionary grew by the full shown count. Only
                // the newest oldCount items are kept; for example, 10 shown plus 5 fetched gives
                // 15 entries, trimmed to 5.
                if (cachedNews.Count >= oldCount + Count)
                {
                    newsList = newsList.Take(oldCount).ToList();
                }
            }
            
            // Existing view models get new News values, and extra items are appended.
            for (int i = 0; i < newsList.Count(); i++)
            {
                if (i < Count)
                {
                    this[i].News = newsList[i];
                }
                else
                {
                    Add(new NewsViewModel(newsList[i]));
                }
            }

            // Removes surplus items from the end; index newsList.Count always points at the next
            // one to drop.
            if (newsList.Count < this.Count)
            {
                int clearCount = this.Count - newsList.Count;
                for (int i = 0; i < clearCount; i++)
                {
                    this.RemoveAt(newsList.Count);
                }
            }

            // Empties the dictionary and resets the search counter for the next round.
            ClearCache();
            searchTime = 0;
        }

        public void Cache(NewsModel news)
        {
            // Duplicate ids are ignored, and the first item stored for an id is kept.
            if (!cachedNews.ContainsKey(news.Id))
            {
                cachedNews.Add(news.Id, news);
            }
        }
    }
}
