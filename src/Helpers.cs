/*
 * Extension methods that read typed values and server times out of XML replies, turn feed types
 * and elapsed time into Chinese display text, and attach a busy indicator to a page. GetTime
 * builds on GetValue, and the times it returns are what GetFriendlyTime later measures against the
 * local clock.
 */
using System;
using System.Xml.Linq;
using Fentevan.Model;
using System.Windows;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Controls;

namespace Fentevan
{
    public static class Helpers
    {
        /// <summary>
        /// A missing child or an unhandled T gives default(T): 0 for numbers, null for strings.
        /// Present numeric values go through Parse, so non-numeric text throws FormatException.
        /// </summary>
        public static T GetValue<T>(this XElement element, XName name)
        {
            var elem = element.Element(name);
            if (elem != null)
            {
                //Int
                if (typeof(T) == typeof(Int32) 
                    || typeof(T) == typeof(Privacy) 
                    || typeof(T) == typeof(FeedType))
                {
                    // Both enums are int-based, so the boxed int unboxes straight into them; the
                    // text "30" read as FeedType gives UploadPhoto.
                    return (T)(object)Int32.Parse(elem.Value);
                }
                if (typeof(T) == typeof(Int64))
                {
                    return (T)(object)Int64.Parse(elem.Value);
                }

                if (typeof(T) == typeof(String))
                {
                    return (T)(object)elem.Value;
                }
            }
            return default(T);
        }

        /// <summary>
        /// 获取时间元素
        /// </summary>
        /// <param name="element"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static DateTime GetTime(this XElement element, XName name)
        {
            // A missing element makes GetValue return null, and DateTime.Parse then throws.
            DateTime serverTime = DateTime.Parse(element.GetValue<string>( name));
            // Treats the server clock as UTC+8 and shifts to UTC, then adds the local offset in
            // effect now. Example: 20:00 from the server is 12:00 UTC, shown as 13:00 on a UTC+1
            // device.
            DateTime utcTime = serverTime + new TimeSpan(-8, 0, 0);
            return utcTime + TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
        }

        /// <summary>
        /// 根据动态类型获取动态本地化上显示的类型
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static String GetString(this FeedType type)
        {
            String str = null;
            // Every named FeedType has a label; only an unnamed number, such as the 0 a missing
            // feed_type parses to, falls through and returns null.
            switch (type)
            {
                case FeedType.UpdateStatus://10
                    str = "更新状态";
                    break;
                case FeedType.PostBlog://20
                    str = "发表日志";
                    break;
                case FeedType.ShareBlog://21
                    str = "分享日志";
                    break;
                case FeedType.UploadPhoto://30
                    str = "上传照片";
                    break;
                case FeedType.SharePhoto://32
                    str = "分享照片";
                    break;
                case FeedType.ShareAlbum://33
                    str = "发表相册";
                    break;
                case FeedType.ChangeProfilePhoto://34
                    str = "更新头像";
                    break;
                case FeedType.BecomeFriends://40
                    str = "成为好友";
                    break;
                case FeedType.ShareVideo://50
                    str = "分享视频";
                    break;
                case FeedType.ShareLink://51
                    str = "分享链接";
                    break;
                case FeedType.ShareMusic://52
                    str = "发表音乐";
                    break;
                default:
                    break;
            }
            return str;
        }

        /// <summary>
        /// 获取人性化显示的时间
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetFriendlyTime(this DateTime time)
        {
            string sagoTime = "未知时间";
            TimeSpan span = DateTime.Now - time;
            // Only the largest non-zero unit is kept: 1 day 5 hours gives "1天前", 90 seconds gives
            // "1分钟前". Spans under one second, and times in the future, keep the fallback text.
            if (span.Days > 0)
                sagoTime = span.Days + "天前";
            else if (span.Hours > 0)
                sagoTime = span.Hours + "小时前";
            else if (span.Minutes > 0)
                sagoTime = span.Minutes + "分钟前";
            else if (span.Seconds > 0)
                sagoTime = span.Seconds + "秒前";
            return sagoTime;
        }

        public static void AddProgressIndicator(this PhoneApplicationPage page)
        {
            // Runs on every Loaded event; only when SystemTray reports no indicator is a new
            // visible, indeterminate one created and attached to this page.
            page.Loaded += delegate
            {
                ProgressIndicator indicator = SystemTray.ProgressIndicator;
                if (indicator == null)
                {
                    indicator = new ProgressIndicator();
                    SystemTray.SetProgressIndicator(page, indicator);
                    indicator.IsIndeterminate = true;
                    indicator.IsVisible = true;
                }
            };        
        }
    }
}
