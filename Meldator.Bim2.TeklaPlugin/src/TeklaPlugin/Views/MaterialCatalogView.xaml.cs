/*
 * A modal window that lists every material in the Tekla catalog as a two-level tree grouped by
 * material type, and lets the user filter the tree and pick one material. The constructor reads
 * the catalog once into allMaterials. LoadMaterials rebuilds the tree from any subset, and the
 * filter handler passes it either the full list or the matches. Picking a leaf sets
 * SelectedMaterial, which the caller reads after ShowDialog returns true.
 */
namespace Meldator.Bim2.TeklaPlugin.Views {
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using global::Tekla.Structures.Catalogs;
    using System.Collections.Generic;
    using System.Windows.Markup;

    /// <summary>
    /// Interaction logic for MaterialCatalogView.xaml
    /// </summary>
    public partial class MaterialCatalogView : Window, IComponentConnector {

        /// <summary>
        /// Catalog snapshot taken in the constructor. Filtering never changes it, so clearing the
        /// filter restores every item.
        /// </summary>
        private List<MaterialItem> allMaterials;
		public string SelectedMaterial { get; set; } = "";

		public MaterialCatalogView() {

			InitializeComponent();
			var enumerator = new CatalogHandler().GetMaterialItems();
			allMaterials = new List<MaterialItem>();
			while (enumerator.MoveNext()) {
				allMaterials.Add(enumerator.Current);
			}

			LoadMaterials(allMaterials);

		}

		/// <summary>
		/// Clears and rebuilds the tree with types in ascending order and materials sorted by name
		/// within each type. Each leaf's Tag holds its MaterialItem for the selection handler.
		/// </summary>
		private void LoadMaterials(IEnumerable<MaterialItem> materials) {

			MaterialTreeView.Items.Clear();

			var grouped = materials
				.GroupBy(m => m.Type)
				.OrderBy(g => g.Key);

			foreach (var group in grouped) {
				var typeNode = new TreeViewItem { Header = group.Key };
				foreach (var material in group.OrderBy(m => m.MaterialName)) {
					var materialNode = new TreeViewItem {
						Header = material.MaterialName,
						Tag = material
					};
					typeNode.Items.Add(materialNode);
				}

				if (typeNode.Items.Count > 0) MaterialTreeView.Items.Add(typeNode);
			}
		}

		private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e) {

			var filter = FilterTextBox.Text.Trim().ToLowerInvariant();
			if (string.IsNullOrEmpty(filter)) {
				LoadMaterials(allMaterials);
			}
			else {
				var filtered = new List<MaterialItem>();
				foreach (var material in allMaterials) {
					// Case-insensitive substring match on the material name or the type's enum
					// name. An item whose type is the enum's default value can only match by name.
					if ((material.MaterialName != null && material.MaterialName.ToLowerInvariant().Contains(filter)) ||
						(material.Type != default(MaterialItem.MaterialItemTypeEnum) && material.Type.ToString().ToLowerInvariant().Contains(filter))) {
						filtered.Add(material);
					}
				}

				LoadMaterials(filtered);
			}

		}

		private void OkButton_Click(object sender, RoutedEventArgs e) {

			// OK closes with true even when nothing was chosen, leaving SelectedMaterial at its
			// last value or empty.
			DialogResult = true;
			Close();

		}

		private void CancelButton_Click(object sender, RoutedEventArgs e) {

            DialogResult = false;
            Close();

        }

		private void MaterialTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {

			try {
				TreeViewItem newItem = e.NewValue as TreeViewItem;
				// Type nodes have children and are skipped, so only a material leaf changes
				// SelectedMaterial. If NewValue is not a TreeViewItem, the resulting exception is
				// caught and the previous choice is kept.
				if (!newItem.HasItems) {
					SelectedMaterial = (newItem.Tag as MaterialItem).MaterialName;
				}
			} catch {
			}

		}

	}

}
