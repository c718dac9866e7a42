/*
 * Declares an asynchronous lookup that returns news items resolved to a given language key.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Meldator.Bim2.Common.Api.NewsApi.Models;

namespace Meldator.Bim2.Common.Api.NewsApi.Api
{
    public interface INewsClient
    {
        Task<IEnumerable<NewsItem>> GetNews(string language);
    }
}
