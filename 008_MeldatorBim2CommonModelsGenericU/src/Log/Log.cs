namespace Meldator.Bim2.Common.Models.GenericUiModel.Log
{
    /// <summary>
    /// Lower-case names, so any text form of these values is lower-case too.
    /// </summary>
    public enum ActionOperationType
    { 
        add,
        remove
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
