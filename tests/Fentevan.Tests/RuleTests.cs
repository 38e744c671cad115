/*
 * Checks the pure helpers without a server: the XML reading extensions, the friendly-time text,
 * and the caching and ordering rules of NewsCollection and CacheCollection. Each test builds its
 * own input, so none needs the base class or Pump.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Fentevan.Model;
using Fentevan.Service;
using Fentevan.ViewModel;
using Xunit;

namespace Fentevan.Tests
{
    /// <summary>
    /// The rules that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void GetTime_TakesServerTimeAsUtcPlus8()
        {
            var element = XElement.Parse("<post><time>2026-12-01 20:00:00</time></post>");

            // Server time is read as UTC+8: 20:00 becomes 12:00 UTC, then shifts by the local
            // offset, so the expectation holds in any time zone.
            Assert.Equal(new DateTime(2026, 12, 1, 12, 0, 0) + TimeZoneInfo.Local.GetUtcOffset(DateTime.Now),
                element.GetTime("time"));
        }

        [Fact]
        public void GetFriendlyTime_ShowsLargestUnit_AndUnknownForFuture()
        {
            // One day and 23 hours still reads as one day: only the largest whole unit is shown
            // and the rest is dropped.
            Assert.Equal("1天前", (DateTime.Now - new TimeSpan(1, 23, 0, 0)).GetFriendlyTime());
            Assert.Equal("3小时前", (DateTime.Now - new TimeSpan(3, 5, 0)).GetFriendlyTime());
            Assert.Equal("5分钟前", (DateTime.Now - new TimeSpan(0, 5, 30)).GetFriendlyTime());
            Assert.Equal("未知时间", DateTime.Now.AddMinutes(5).GetFriendlyTime());
        }

        [Fact]
        public void GetValue_MissingElementIsDefault_EnumsFromNumbers()
        {
            // Type 21 reads as ShareBlog, privacy 99 reads as Everyone, and 77 matches no FeedType
            // member but is cast as it stands; a missing element gives the type's default.
            var element = XElement.Parse("<post><type>21</type><privacy>99</privacy><odd>77</odd><id>123456789012</id></post>");

            Assert.Equal(FeedType.ShareBlog, element.GetValue<FeedType>("type"));
            Assert.Equal(Privacy.Everyone, element.GetValue<Privacy>("privacy"));
            Assert.Equal((FeedType)77, element.GetValue<FeedType>("odd"));
            Assert.Equal(123456789012L, element.GetValue<long>("id"));
            Assert.Null(element.GetValue<string>("missing"));
            Assert.Equal(0, element.GetValue<int>("missing"));
        }

        /// <summary>
        /// A bare news item with an id and a day of the month as its update time.
        /// </summary>
        private static NewsModel News(long postId, int day)
        {
            return new NewsModel { PostId = postId, UpdateTime = new DateTime(2026, 12, day) };
        }

        [Fact]
        public void NewsCollection_FlushOrdersNewestFirst_OlderCacheComparesWithShown()
        {
            var list = new NewsCollection();
            list.Cache(News(1, 2));
            list.Cache(News(2, 4));
            list.Cache(News(2, 9));
            list.Flush(RequestType.GetNew);
            // Post 2 was cached twice but appears once, and Flush empties the cache.
            Assert.Equal(new long[] { 2, 1 }, list.Select(n => n.News.PostId));
            Assert.Empty(list.cachedNews);

            list.Cache(News(3, 3));
            Assert.False(list.OlderCache);
            // Day 3 is not older than every shown item (the oldest shown is day 2), but day 1 is.
            list.Cache(News(4, 1));
            Assert.True(list.OlderCache);
            list.Flush(RequestType.GetOld);
            // Merging on GetOld keeps newest first across shown and cached items: days 4 or 9, 3,
            // 2, 1.
            Assert.Equal(new long[] { 2, 3, 1, 4 }, list.Select(n => n.News.PostId));

            for (int i = 0; i < 5; i++)
            {
                Assert.False(list.OlderCache);
            }
            // After five misses with nothing cached, SearchExpired reports true.
            Assert.True(list.SearchExpired);
        }

        [Fact]
        public void CacheCollection_UniqueAddReplacesSameId()
        {
            var users = new CacheCollection<UserModel>();
            users.UniqueAdd(new UserModel { UserId = 1, Name = "old" });
            users.UniqueAdd(new UserModel { UserId = 2, Name = "two" });
            users.UniqueAdd(new UserModel { UserId = 1, Name = "new" });
            // UniqueAdd only caches, so nothing shows until Flush; the later item with id 1
            // replaces the earlier one and takes its later place.
            Assert.Empty(users);
            users.Flush(u => u.UserId);

            Assert.Equal(new[] { "two", "new" }, users.Select(u => u.Name));
        }
    }
}
