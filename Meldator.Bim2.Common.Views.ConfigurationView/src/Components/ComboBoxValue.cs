using Meldator.Bim2.Common.Api.Common;

using System.ComponentModel;


namespace Meldator.Bim2.Common.Views.ConfigurationView.Components
{
    /// <summary>
    /// One entry in a drop-down list, whose text may end with a unit name taken from the unit's
    /// Description attribute.
    /// </summary>
    public class ComboBoxValue
    {
        public object OriginValue { get; set; }

        public object DisplayValue { get; set; }

        public object Value { get; set; }

        public string Display
        {
            get
            {
                // Explicit display text takes priority over the value and unit.
                if (HasDisplay)
                {
                    return DisplayValue.ToString();
                }

                if (Unit == Unit.NOT_SET)
                {
                    // in case of null return an empty text
                    if (Value == null)
                    {
                        return "";
                    }

                    return Value.ToString();
                }

                // With a unit, the text combines the value with the description, for example
                // "12 mm".
                var unit = Unit.GetAttributeOfType<DescriptionAttribute>().Description;

                return string.Format("{0} {1}", Value, unit);
            }
        }

        public bool HasUnit => Unit != Unit.NOT_SET;

        public Unit Unit { get; set; } = Unit.NOT_SET;

        public bool HasDisplay { get; set; }

        /// <summary>
        /// If value couldn't be parsed
        /// </summary>
        public bool IsNull { get; set; }
    }
}
