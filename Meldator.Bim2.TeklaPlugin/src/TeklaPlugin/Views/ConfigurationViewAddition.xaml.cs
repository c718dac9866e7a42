/*
 * Code-behind for a WPF control that edits a CustomTeklaContainerModel. The cleared handlers reset
 * the name, material, class and numbering fields on both the bound Model and the shared
 * StaticData.CustomDataModel. The material button opens a MaterialCatalogView dialog beside the
 * control and writes the chosen name into Model. Update replaces Model after copying the new
 * model's translation across.
 */
namespace Meldator.Bim2.TeklaPlugin.Views {
	using System;
	using global::Tekla.Structures.Catalogs;
	using global::Tekla.Structures.Dialog.UIControls;
	using System.Windows;
	using System.Windows.Media;
    using System.Windows.Controls;
    using Meldator.Bim2.Tekla.Data;
    using System.Windows.Markup;

    /// <summary>
    /// Interaction logic for ConfigurationViewAddition.xaml
    /// </summary>
    public partial class ConfigurationViewAddition : UserControl, IComponentConnector {
		public CustomTeklaContainerModel Model { get; set; }

		/// <summary>
		/// How the product is picked: the choices of the insertion mode.
		/// </summary>
		public InsertionMode[] InsertionModes { get; } = Enum.GetValues<InsertionMode>();


		public ConfigurationViewAddition(CustomTeklaContainerModel model) {

			Model = model;
			InitializeComponent();

		}

		public void Update(CustomTeklaContainerModel model) {

			// The new translation is written into the current model's CadLink before Model is
			// replaced, so anything still holding that CadLink sees it too.
			Model.CadLink.CurrentTranslation = model.CadLink.CurrentTranslation;
			Model = model;

		}

		/// <summary>
		/// Resets every editable field in both Model and StaticData.CustomDataModel: text fields
		/// become empty, part and assembly numbers become 0, and class becomes -1.
		/// </summary>
		public void Clear() {

			this.name_Cleared();
			this.Material_Cleared();
			this.Class_Cleared();
			this.PartNumberingFrom_Cleared();
			this.PartNumberingTo_Cleared();
			this.AssemblyNumberingFrom_Cleared();
			this.AssemblyNumberingTo_Cleared();

        }

        private void name_Cleared() {

            StaticData.CustomDataModel.Name = Model.Name = String.Empty;

        }

        private void Material_Cleared() {

            StaticData.CustomDataModel.Material = Model.Material = String.Empty;

        }

        private void Class_Cleared() {

            StaticData.CustomDataModel.Class = Model.Class = -1;

        }

        private void Material_Click(object sender, RoutedEventArgs e) {

			var catalogView = new MaterialCatalogView();
			
			// Maps this control's top-left corner into main-window coordinates so the dialog opens
			// 330 units to its left, level with the control and as tall as it.
			var point = TransformToAncestor(Application.Current.MainWindow).Transform(new Point(0, 0));
			catalogView.Left = point.X - 330;
			catalogView.Top = point.Y;
			catalogView.Height = ActualHeight;

			// ShowDialog returns a nullable bool, so only an explicit true from OK updates Model.
			// SelectedMaterial can still be empty if no material leaf was picked.
			if (catalogView.ShowDialog() == true) {
				Model.Material = catalogView.SelectedMaterial;
			}

		}

        private void PartNumberingFrom_Cleared() {

            StaticData.CustomDataModel.PartPrefix = Model.PartPrefix = String.Empty;

        }

        private void PartNumberingTo_Cleared() {

            StaticData.CustomDataModel.PartNumber = Model.PartNumber = 0;

        }

        private void AssemblyNumberingFrom_Cleared() {

            StaticData.CustomDataModel.AssemblyPrefix = Model.AssemblyPrefix = String.Empty;

        }

        private void AssemblyNumberingTo_Cleared() {

            StaticData.CustomDataModel.AssemblyNumber = Model.AssemblyNumber = 0;

        }

    }

}
