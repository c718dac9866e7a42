/*
 * Splits a language-country code such as "de-at" at the hyphen and upper-cases one part: the
 * language is the first part ("DE"), the country the second ("AT").
 */
using System.Linq;

namespace Meldator.Bim2.Common.SoftwareCommons
{
    public static class CountryHelper
    {
        const char SEPARATOR = '-';
        private const int COUNTRY_INDEX = 1;
        private const int LANGUAGE_INDEX = 0;

        public static string GetCountry(string languageCountry)
        {
            // Input without a hyphen has only one part, so ElementAt throws here.
            return languageCountry.Split(SEPARATOR).ElementAt(COUNTRY_INDEX).ToUpper();
        }
        public static string GetLanguage(string languageCountry)
        {
            return languageCountry.Split(SEPARATOR).ElementAt(LANGUAGE_INDEX).ToUpper();
        }
    }   
}
