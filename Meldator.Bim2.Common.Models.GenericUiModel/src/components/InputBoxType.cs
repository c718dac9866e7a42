using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Meldator.Bim2.Common.Models.GenericUiModel.components
{
	/// <summary>
	/// Serialised by name rather than by number, so renaming a member changes the stored JSON text
	/// and breaks reading older data.
	/// </summary>
	[JsonConverter(typeof(StringEnumConverter))]
	public enum InputBoxType
	{
		STRING,
		TEXT,
        /// <summary>
        /// To display an Integer formated
        /// </summary>
		INTEGER,
        /// <summary>
        /// To display a decimal format
        /// </summary>
        DECIMAL
	}
}
