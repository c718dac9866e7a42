/*
 * Reads the DeliveryGroupPath value from a subkey under HKEY_CURRENT_USER. It returns an empty
 * string when the key or value is absent or reading throws.
 */
using Microsoft.Win32;
using System;

namespace Meldator.Bim2.Revit.Data
{
    public class DeliveryGroupPath
    {

        public string Get()
        {
            string subKey = @"SOFTWARE\Pro Engineers\Meldator\BIM-II";
            string Key = "DeliveryGroupPath";

            string retVal = string.Empty;

            try
            {
                // OpenSubKey opens read-only and returns null when the subkey does not exist.
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(subKey);

                if (rk != null)
                {
                    object obj = rk.GetValue(Key);

                    // Values of any registry type are turned into text with ToString.
                    if (obj != null)
                        retVal = obj.ToString();

                    rk.Close();
                }
            }
            catch (Exception e)
            {
            }

            return retVal;
        }

    }
}
