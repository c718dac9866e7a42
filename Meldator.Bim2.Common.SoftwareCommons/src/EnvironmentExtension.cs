/*
 * Turns text into an AppEnvironment by matching enum names regardless of case, so "STAGING" gives
 * Staging. Blank or unknown text falls back to Production. The value being extended is ignored.
 */
namespace Meldator.Bim2.Common.SoftwareCommons
{
    public static class EnvironmentExtension
    {
        public static AppEnvironment FromString(this AppEnvironment env, string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return AppEnvironment.Production;

            var environments = System.Enum.GetValues(typeof(AppEnvironment));
            foreach (var environment in environments)
            {
                // Lower-casing both sides is what makes the match case-insensitive.
                if (environment.ToString().ToLower() == str.ToLower())
                    return (AppEnvironment)environment;
            }
            return AppEnvironment.Production;
        }
    }
}
