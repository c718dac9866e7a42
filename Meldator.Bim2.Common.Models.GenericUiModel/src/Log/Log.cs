namespace Meldator.Bim2.Common.Models.GenericUiModel.Log
{
    /// <summary>
    /// Read from the JSON's lower-case "add" and "remove" by Json.NET's case-insensitive enum match.
    /// </summary>
    public enum ActionOperationType
    { 
        Add,
        Remove
    }

    /// <summary>
    /// Declared from Low to High, so comparisons by value follow severity.
    /// </summary>
    public enum LogType
    { 
        Low,
        Medium,
        High
    }

}
