using Meldator.Bim2.Common.Api.NewsApi.Api;
using Meldator.Bim2.Common.Api.NewsApi.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Meldator.Bim2.Common.Api.ApiClientBase;


namespace Meldator.Bim2.Common.Api.NewsApi
{
    /// <summary>
    /// News Client V1
    /// </summary>
    public class NewsClient : ApiClientBase.ApiClientBase, INewsClient
    {
        /// <summary>
        /// News Client
        /// </summary>
        public NewsClient() : base(new NewsConfig())
        {
        }

        /// <summary>
        /// Gets the news items in the given language
        /// </summary>
        /// <param name="language">the language key, English is used when it is missing</param>
        /// <returns>The news items</returns>
        public async Task<IEnumerable<NewsItem>> GetNews(string language)
        {
            // The path is relative to ApiUrl from NewsConfig; the feed must be a JSON array of
            // News objects.
            string response = await GetRequest("storage/bim/bim-plugin-news.json");
            var news = JsonConvert.DeserializeObject<IEnumerable<Models.News>>(response);
            // Select is lazy, so GetItem runs each time the result is enumerated and any missing
            // dictionary fails then, not here. The enabled flag is not checked, so disabled
            // entries are returned too.
            return news.Select(x => x.GetItem(language));

        }
    }
}
