/*
 * Holds one news entry whose text fields each map language keys to strings, and turns it into a
 * NewsItem for one language. Each text field is looked up by the exact key, then by "en", and
 * falls back to an empty string.
 */
using System;
using System.Collections.Generic;

namespace Meldator.Bim2.Common.Api.NewsApi.Models
{
    public sealed class News
    {
        public string id { get; set; }
        public bool enabled { get; set; }
        public Dictionary<string, string> title { get; set; }
        public Dictionary<string, string> linkTitle { get; set; }
        public Dictionary<string, string> text { get; set; }
        public Dictionary<string, string> link { get; set; }
        public DateTime startTime { get; set; }
        public DateTime endTime { get; set; }

        /// <summary>
        /// Example: with keys "de" and "en", a request for "fr" returns the "en" value; with only
        /// "de", it returns "".
        /// </summary>
        private string GetContent(Dictionary<string, string> content, string language)
        {
            if (content.ContainsKey(language))
            {
                return content[language];
            }
            else
            {
                if (content.ContainsKey("en"))
                {
                    return content["en"];
                }
                else
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// Start and end times are copied as they are; only the four text fields go through the
        /// language fallback.
        /// </summary>
        public NewsItem GetItem(string language)
        {
            return new NewsItem()
            {
                Title = GetContent(title, language),
                LinkTitle = GetContent(linkTitle, language),
                Link = GetContent(link, language),
                Text = GetContent(text, language),
                StartTime = startTime,
                EndTime = endTime,
            };
        }
    }
}
