/*
 * Renders one group of the UI JSON as an expander holding a two-column grid. Each row has a label
 * and, when it has a value, a control in the second column. Every label text and control adds a
 * refresher closure that reads its state from the ContainerLink. Refresh runs them all once after
 * construction and again, through the dispatcher, on each PropertyChanged of the link. User edits
 * go back through link.SetValue with the row's setters. The refreshing flag stops dropdown and
 * radio-button events that fire while Refresh sets them from writing back to the link.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Meldator.Bim2.Common.Framework.IxriRo.Styles.TextBox;
using Meldator.Bim2.Common.Models.GenericUiModel.common.api;
using Meldator.Bim2.Common.Models.GenericUiModel.components;
using Meldator.Bim2.Common.Models.GenericUiModel.Groups;
using Meldator.Bim2.Common.SoftwareCommons;
using Meldator.Bim2.Common.Views.ConfigurationView.Components;
using Meldator.Bim2.Common.Views.ConfigurationView.VirtualBinding;
using RadioButtonComponent = Meldator.Bim2.Common.Models.GenericUiModel.components.RadioButton;
using TextComponent = Meldator.Bim2.Common.Models.GenericUiModel.components.Text;

namespace Meldator.Bim2.Common.Views.ConfigurationView.Layouts
{
    /// <summary>
    /// A group of the UI JSON: its enabled rows, each a label and the component of its value,
    /// bound to the ContainerLink.
    /// </summary>
    public partial class ContainerLayout : UserControl, IBaseLayout
    {
        private readonly GenericGroup group;
        private readonly ContainerLink link;
        /// <summary>
        /// Filled only while rows are built in the constructor, so the closures run in row order.
        /// </summary>
        private readonly List<Action> refreshers = new List<Action>();
        /// <summary>
        /// True only while Refresh runs; the dropdown and radio-button handlers check it to ignore
        /// selections made by code.
        /// </summary>
        private bool refreshing;

        public event Action ChildrenLoaded;

        public ContainerLayout(GenericGroup group, ContainerLink link, SoftwareType softwareType)
        {
            this.group = group;
            this.link = link;
            InitializeComponent();
            expander.IsExpanded = group.IsExpanded;

            // Rows disabled for the software type are left out entirely; a group without rows
            // gives an empty grid.
            foreach (var row in (group.Rows ?? Enumerable.Empty<Row>()).Where(x => x.IsEnabled(softwareType)))
            {
                AddRow(row);
            }
            // Runs once after all rows exist, so the first display already shows the link's
            // values.
            Refresh();

            // Refresh is queued on the dispatcher, so it runs on the UI thread after the current
            // work, not inside the PropertyChanged call.
            link.PropertyChanged += (s, e) => Dispatcher.BeginInvoke((Action)Refresh);
            Loaded += (s, e) => ChildrenLoaded?.Invoke();
        }

        /// <summary>
        /// A null or empty key gives an empty string without a translation lookup.
        /// </summary>
        private string Translate(string key) => string.IsNullOrEmpty(key) ? string.Empty : link.Translation[key];

        private void AddRow(Row row)
        {
            // Each row takes the next grid row, so its index is the row count before adding.
            var index = rows.RowDefinitions.Count;
            rows.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var label = CreateLabel(row.Text);
            Grid.SetRow(label, index);
            rows.Children.Add(label);

            // A row without a value is only a label. The label spans both columns, and no setters
            // are registered.
            if (row.Value == null)
            {
                Grid.SetColumnSpan(label, 2);
                return;
            }
            // Setters are registered with the link before the control is created and first
            // refreshed.
            link.Register(row.Value.Setters);
            var value = CreateValue(row.Value);
            // A non-selectable row still shows its value but can't be edited.
            value.IsEnabled = row.IsSelectable;
            value.Margin = new Thickness(4, 2, 4, 2);
            Grid.SetRow(value, index);
            Grid.SetColumn(value, 1);
            rows.Children.Add(value);
        }

        private FrameworkElement CreateLabel(RowText text)
        {
            var block = new TextBlock { Margin = new Thickness(4, 2, 4, 2), VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap };
            // Only Text and Subtitle components get a refresher; any other or missing component
            // leaves the block empty.
            switch (text?.Component)
            {
                case TextComponent component:
                    block.FontWeight = component.IsBold ? FontWeights.Bold : FontWeights.Normal;
                    // A fixed Display text wins over the translated key.
                    refreshers.Add(() => block.Text = component.Display ?? Translate(component.KeyTranslation));
                    break;
                case Subtitle subtitle:
                    block.FontWeight = FontWeights.Bold;
                    refreshers.Add(() => block.Text = Translate(subtitle.KeyTranslation));
                    break;
            }
            return block;
        }

        private FrameworkElement CreateValue(RowValue value)
        {
            var setters = value.Setters ?? Enumerable.Empty<Property>();
            switch (value.Type)
            {
                case RowValue.RowValueType.dropdown:
                    return CreateDropdown(value, setters);
                case RowValue.RowValueType.inputbox:
                    return CreateInputBox(value, setters);
                case RowValue.RowValueType.radiobutton:
                    return CreateRadioButtons(value, setters);
                case RowValue.RowValueType.togglebutton:
                    var toggle = new CheckBox();
                    // Click fires only on user clicks, so Refresh setting IsChecked sends nothing
                    // back. The SetValue task is not awaited.
                    toggle.Click += (s, e) => _ = link.SetValue(setters, toggle.IsChecked == true);
                    // A missing value sets IsChecked to null rather than false.
                    refreshers.Add(() => toggle.IsChecked = ToBool(Value(value)));
                    return toggle;
                case RowValue.RowValueType.picture:
                    // The picture is loaded once when the control is built and gets no refresher.
                    return new ImageComponent(((Picture)value.Component).Source);
                default:
                    // text and productcode show the getter's value, e.g. the product reference.
                    var block = new TextBlock { FontWeight = value.Type == RowValue.RowValueType.productcode ? FontWeights.Bold : FontWeights.Normal };
                    refreshers.Add(() => block.Text = Format(Value(value), value.Component.Unit));
                    return block;
            }
        }

        private FrameworkElement CreateDropdown(RowValue value, IEnumerable<Property> setters)
        {
            var comboBox = new ComboBox { DisplayMemberPath = nameof(ComboBoxValue.Display) };
            comboBox.SelectionChanged += (s, e) =>
            {
                // Refresh setting ItemsSource and SelectedItem raises SelectionChanged; the flag
                // keeps that from going back to the link. A null selection is also skipped.
                if (!refreshing && comboBox.SelectedItem is ComboBoxValue selected)
                {
                    _ = link.SetValue(setters, selected.OriginValue);
                }
            };
            refreshers.Add(() =>
            {
                // When the link has open options under the getter's key, those values are listed
                // with no display text. Otherwise the dropdown's fixed options are used: each is
                // sent as its Default, or else its Key, and shown with its translated Display.
                var key = value.Getter?.Key;
                var options = key != null && link.Options.TryGetValue(key, out var open)
                    ? open.Select(x => (value: x, display: (object)null))
                    : (((Dropdown)value.Component).Options ?? Enumerable.Empty<Property>()).Select(x => (value: x.Default ?? x.Key, display: (object)Translate(x.Display)));
                var items = options.Select(x => new ComboBoxValue { OriginValue = x.value, Value = x.value, DisplayValue = x.display, HasDisplay = x.display != null, Unit = value.Component.Unit }).ToList();
                comboBox.ItemsSource = items;
                var current = Value(value);
                // Items are rebuilt on every refresh, so the selection is found again by
                // invariant-culture string. For example, the number 10 matches the string "10".
                // When nothing matches, the selection is cleared.
                comboBox.SelectedItem = items.FirstOrDefault(x => Equals(Convert.ToString(x.OriginValue, CultureInfo.InvariantCulture), Convert.ToString(current, CultureInfo.InvariantCulture)));
            });
            return comboBox;
        }

        private FrameworkElement CreateInputBox(RowValue value, IEnumerable<Property> setters)
        {
            var input = (InputBox)value.Component;
            var textBox = new UnitTextBox { Suffix = value.Component.DisplayUnit };
            void Commit()
            {
                var text = textBox.Text;
                // Parses the text in the current culture by the box's type. For example, "1,5" as
                // DECIMAL under a German culture gives 1.5. Text that fails to parse, or any other
                // type, gives null.
                object parsed = input.Type == InputBoxType.INTEGER && long.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out var whole) ? whole
                    : input.Type == InputBoxType.DECIMAL && double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out var number) ? number
                    : input.Type == InputBoxType.STRING || input.Type == InputBoxType.TEXT ? text : null;
                // Empty text always sends null, clearing the value.
                _ = link.SetValue(setters, string.IsNullOrEmpty(text) ? null : parsed);
            }
            // Commits when the box loses focus, on Return, and after the box is cleared.
            textBox.LostFocus += (s, e) => Commit();
            textBox.KeyDown += (s, e) => { if (e.Key == Key.Return) Commit(); };
            textBox.Cleared += () => { textBox.Text = string.Empty; Commit(); };
            // The text isn't overwritten while the box has keyboard focus; without a value, the
            // input's default is shown.
            refreshers.Add(() => { if (!textBox.IsKeyboardFocused) textBox.Text = Convert.ToString(Value(value) ?? input.DefaultValue?.Default, CultureInfo.CurrentCulture); });
            return textBox;
        }

        private FrameworkElement CreateRadioButtons(RowValue value, IEnumerable<Property> setters)
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            // A new group name per row keeps its buttons exclusive to each other and separate from
            // other rows' buttons.
            var groupName = Guid.NewGuid().ToString();
            foreach (var option in ((RadioButtonComponent)value.Component).Options ?? Enumerable.Empty<Property>())
            {
                // Same value rule as the dropdown's fixed options: Default first, then Key.
                var optionValue = option.Default ?? option.Key;
                var button = new System.Windows.Controls.RadioButton { GroupName = groupName, Margin = new Thickness(0, 0, 8, 0) };
                // Checked is also raised when Refresh sets IsChecked to true; the flag stops that
                // from going back to the link.
                button.Checked += (s, e) => { if (!refreshing) _ = link.SetValue(setters, optionValue); };
                refreshers.Add(() =>
                {
                    button.Content = Translate(option.Display);
                    button.IsChecked = Equals(Convert.ToString(Value(value), CultureInfo.InvariantCulture), Convert.ToString(optionValue, CultureInfo.InvariantCulture));
                });
                panel.Children.Add(button);
            }
            return panel;
        }

        /// <summary>
        /// A getter wins. Without one, the first non-null value among the setters is used, or null
        /// when there is none.
        /// </summary>
        private object Value(RowValue value) => value.Getter != null ? link.GetValue(value.Getter)
            : value.Setters?.Select(x => link.GetValue(x)).FirstOrDefault(x => x != null);

        /// <summary>
        /// Convert.ToBoolean maps non-zero numbers to true and accepts "True" or "False"; other
        /// strings throw.
        /// </summary>
        private static bool? ToBool(object value) => value == null ? null : Convert.ToBoolean(value, CultureInfo.InvariantCulture);

        /// <summary>
        /// Formats through ComboBoxValue.Display, treating a NOT_LOADED unit as NOT_SET.
        /// </summary>
        private static string Format(object value, Api.Common.Unit unit)
            => new ComboBoxValue { Value = value, Unit = unit == Api.Common.Unit.NOT_LOADED ? Api.Common.Unit.NOT_SET : unit }.Display;

        /// <summary>
        /// Shows the ContainerLink's current state in every row.
        /// </summary>
        private void Refresh()
        {
            refreshing = true;
            try
            {
                // The header's fixed translation wins over its translation key.
                expander.Header = group.Header?.Translation ?? Translate(group.Header?.KeyTranslation);
                refreshers.ForEach(x => x());
            }
            finally
            {
                // Reset in finally, so an exception in a refresher doesn't leave later change
                // events ignored.
                refreshing = false;
            }
        }
    }
}
