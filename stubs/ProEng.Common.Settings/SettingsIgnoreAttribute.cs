// Stand-in for the settings library the code names ProEng.Common.Settings (also BrideBex.… and PE.…),
// which no registry serves: the members the program calls, written from its callers.
using System;

namespace ProEng.Common.Settings
{
    /// <summary>
    /// Marks a property that the settings store neither saves nor loads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SettingsIgnoreAttribute : Attribute
    {
    }
}
