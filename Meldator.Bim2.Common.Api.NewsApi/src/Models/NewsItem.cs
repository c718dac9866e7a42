/*
 * Carries one news entry already resolved to a single language, plus derived values for link
 * presence and a display date.
 */
using System;

namespace Meldator.Bim2.Common.Api.NewsApi.Models
{
    public sealed class NewsItem
    {

        public string Title { get; set; }
        public string Text { get; set; }
        public string Link { get; set; }
        public string LinkTitle { get; set; }
        /// <summary>
        /// False when GetContent found no link for the language, because it then returns an empty
        /// string.
        /// </summary>
        public bool HasLink => !string.IsNullOrEmpty(Link);

        /// <summary>
        /// Shows StartTime as two-digit day, month and year, separated by " | ".
        /// </summary>
        public string Date => StartTime.ToString("dd | MM | yy");

        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }

    }
}
