/*
 * Shows and edits the product's insertion point on the configuration page: three level buttons,
 * nine point buttons built in code, a rotation box and three offset boxes. Each change raised by
 * the ContainerLink is written back into the controls by Refresh, which is queued on the
 * dispatcher, and the user's choices go out through the link's SetInsertionPoint, SetRotation and
 * SetManualOffset. These setters raise PropertyChanged again, so the view refreshes after every
 * edit. The refreshing flag covers the time Refresh writes into the controls, so that the Checked
 * and commit handlers this triggers don't send those values back to the link.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Meldator.Bim2.Common.Api.Common;
using Meldator.Bim2.Common.Models.GenericUiModel.InsertionPoint;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Views.ConfigurationView.Converters;
using Meldator.Bim2.Common.Views.ConfigurationView.Layouts.Positioning;
using Meldator.Bim2.Common.Views.ConfigurationView.VirtualBinding;

namespace Meldator.Bim2.Common.Views.ConfigurationView.Layouts
{
    /// <summary>
    /// The insertion point of the product: its level, the point on that level (only the points the
    /// product offers are shown), the rotation and the manual offset.
    /// </summary>
    public partial class PositioningLayout : UserControl, IBaseLayout
    {
        private readonly ContainerLink link;
        /// <summary>
        /// True only while Refresh writes into the controls; the finally block resets it even if a
        /// converter throws.
        /// </summary>
        private bool refreshing;

        public event Action ChildrenLoaded;

        public PositioningLayout(ContainerLink link)
        {
            this.link = link;
            InitializeComponent();

            // The nine positions in row order, top to bottom and left to right, which is the order
            // the buttons are added to points.
            foreach (var position in new[]
            {
                InsertionPointPosition.TopLeft, InsertionPointPosition.TopCenter, InsertionPointPosition.TopRight,
                InsertionPointPosition.CenterLeft, InsertionPointPosition.CenterCenter, InsertionPointPosition.CenterRight,
                InsertionPointPosition.BottomLeft, InsertionPointPosition.BottomCenter, InsertionPointPosition.BottomRight
            })
            {
                // The shared GroupName makes the nine buttons exclusive, and each Tag keeps the
                // button's position for Refresh and Point_Checked to read back.
                var button = new System.Windows.Controls.RadioButton { GroupName = "point", Tag = position, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
                button.Checked += Point_Checked;
                points.Children.Add(button);
            }

            // Refresh is queued rather than called, so it runs on the control's dispatcher after
            // the raising code returns, and it always takes the level from the product.
            link.PropertyChanged += (s, e) => Dispatcher.BeginInvoke((Action)(() => Refresh(true)));
            Loaded += (s, e) => ChildrenLoaded?.Invoke();
        }

        /// <summary>
        /// With no level button checked this falls back to Max.
        /// </summary>
        private Location SelectedLevel => levelMin.IsChecked == true ? Location.Min : levelMid.IsChecked == true ? Location.Mid : Location.Max;

        /// <summary>
        /// Shows the product's insertion point: the buttons of the points its available points offer
        /// on the selected level, the selected one checked. The level is taken from the product's point
        /// unless the user has just checked another one.
        /// </summary>
        private void Refresh(bool levelFromProduct)
        {
            var insertionPoint = link.Product?.Bim?.InsertionPoint;
            // Without a product or insertion point the whole control is disabled and its fields
            // keep their old text.
            IsEnabled = insertionPoint != null;
            if (insertionPoint == null)
            {
                return;
            }
            refreshing = true;
            try
            {
                var selected = insertionPoint.SelectedInsertionPoint;
                if (levelFromProduct)
                {
                    levelMin.IsChecked = selected.IsMin;
                    levelMid.IsChecked = selected.IsMid;
                    // Max is also checked when the selected point reports none of the three
                    // levels, so one level button stays checked.
                    levelMax.IsChecked = selected.IsMax || !(selected.IsMin || selected.IsMid);
                }
                foreach (var button in points.Children.OfType<System.Windows.Controls.RadioButton>())
                {
                    var wrapper = new PositionWrapper { Level = SelectedLevel, Position = (InsertionPointPosition)button.Tag };
                    var converter = new InsertionPointVisibilityConverter();
                    // Hidden rather than Collapsed keeps each button's place in the layout when
                    // its point isn't offered on this level.
                    button.Visibility = (bool)converter.Convert(new object[] { insertionPoint.AvailablePoints, wrapper }, typeof(bool), null, CultureInfo.InvariantCulture) ? Visibility.Visible : Visibility.Hidden;
                    // The same converter, given the selected point instead of the available ones,
                    // decides which button is checked.
                    button.IsChecked = (bool)converter.Convert(new object[] { selected, wrapper }, typeof(bool), null, CultureInfo.InvariantCulture);
                }
                // The rotation text isn't overwritten while the user is typing in it.
                if (!rotation.IsKeyboardFocused)
                {
                    rotation.Text = Convert.ToString(new AngleConverter().Convert(insertionPoint.RotationAngle, typeof(double), null, CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);
                }
                // A missing manual offset is shown as the coordinates of a new Point3D.
                var offset = insertionPoint.ManualOffset ?? new Point3D();
                offsetX.Text = offset.X.ToString(CultureInfo.CurrentCulture);
                offsetY.Text = offset.Y.ToString(CultureInfo.CurrentCulture);
                offsetZ.Text = offset.Z.ToString(CultureInfo.CurrentCulture);
            }
            finally
            {
                refreshing = false;
            }
        }

        private void Level_Checked(object sender, RoutedEventArgs e)
        {
            if (!refreshing)
            {
                // Only the shown points change; the product keeps its point until the user checks
                // one, and false keeps the level the user just picked.
                Refresh(false);
            }
        }

        private void Point_Checked(object sender, RoutedEventArgs e)
        {
            if (refreshing)
            {
                return;
            }
            var position = (InsertionPointPosition)((FrameworkElement)sender).Tag;
            var location = position.GetAttributeOfType<LocationAttribute>();
            // The names go in z, y, x order; e.g. level Max and a position whose LocationAttribute
            // has Y Min and X Mid give {"z_max", "y_min", "x_mid"}.
            link.SetInsertionPoint(new[] { Name("z", SelectedLevel), Name("y", location.Y), Name("x", location.X) });
        }

        /// <summary>
        /// Lowercases the level's name, e.g. Name("z", Location.Mid) gives "z_mid".
        /// </summary>
        private static string Name(string axis, Location location) => $"{axis}_{location.ToString().ToLower()}";

        private void Rotation_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Rotation_Commit(sender, e);
            }
        }

        private void Rotation_Commit(object sender, RoutedEventArgs e)
        {
            if (!refreshing && link.Product != null)
            {
                link.SetRotation(Convert.ToInt32(new AngleConverter().ConvertBack(rotation.Text, typeof(int), null, CultureInfo.CurrentCulture)));
            }
        }

        private void Offset_Commit(object sender, RoutedEventArgs e)
        {
            if (refreshing || link.Product == null)
            {
                return;
            }
            // Text that doesn't parse in the current culture, such as an empty box, counts as 0.
            double Read(TextBox box) => double.TryParse(box.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out var value) ? value : 0;
            // All three boxes are read and sent together, so committing one also resends the other
            // two.
            link.SetManualOffset(new Point3D(Read(offsetX), Read(offsetY), Read(offsetZ)));
        }
    }
}
