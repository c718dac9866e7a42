/*
 * Declares the asynchronous contract for fetching a Translation by language name.
 */
using System.Threading.Tasks;

namespace Meldator.Bim2.Common.Api.TranslationApi.Api {
    public interface ITranslationClient {
        Task<Translation> GetLanguage(string language);
    }
}
