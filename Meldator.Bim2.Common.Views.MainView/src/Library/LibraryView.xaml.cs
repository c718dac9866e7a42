/*
 * Shows the product library as a filterable list and reports which product file the user picks.
 * Collections are decrypted and loaded from disk before the XAML is built, and each type is
 * stamped with its family name. Whenever the bound MainViewModel or its Settings country changes,
 * LimitCountries sets visibility flags in place. The Enter key in the search box replaces
 * Collections with a filtered projection. A single click toggles one selected type. A double
 * click, or the configuration button of the information panel, raises OnProductFamilySelected with
 * the file path, owning collection and type name.
 */
using Meldator.Bim2.Common.Models.GenericUiModel.Collections;
using Meldator.Bim2.Common.Models.ViewModel;
using Meldator.Bim2.Common.SoftwareCommons;
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Meldator.Bim2.Common.Views.MainView.Library
{
	/// <summary>
	/// Interaction logic for LibraryView.xaml
	/// </summary>
	public partial class LibraryView : UserControl, INotifyPropertyChanged
	{

		public MainViewModel MainViewModel
		{
			get => (MainViewModel)GetValue(SharedModelProperty);
			set => SetValue(SharedModelProperty, value);
		}

		public static readonly DependencyProperty SharedModelProperty = DependencyProperty.Register(
		"MainViewModel", typeof(MainViewModel), MethodInfo.GetCurrentMethod().DeclaringType, new PropertyMetadata((s, e) =>
			{
				// The handler subscribes to CountryChanged on the current Settings and subscribes
				// again whenever Settings is replaced, applying the country filter at once in both
				// cases.
				LibraryView view = (LibraryView)s;
				view.MainViewModel.PropertyChanged += (s2, e2) =>
				{
					if (e2.PropertyName.Equals(nameof(view.MainViewModel.Settings)))
					{
						view.MainViewModel.Settings.CountryChanged += view.LimitCountries;
						view.LimitCountries();
					}
				};

				view.MainViewModel.Settings.CountryChanged += view.LimitCountries;
				view.LimitCountries();
			})
		);

		/// <summary>
		/// Set by a single click, and cleared by clicking the same type again.
		/// </summary>
		public ProductType SelectedProduct { get; set; }

		public event Action<string, Collection, string> OnProductFamilySelected;
		public event PropertyChangedEventHandler PropertyChanged;

		public LibraryView()
		{
			Load_Collections();
			InitializeComponent();
			selectedProductInformation.GoToConfigurationClicked += SelectedProductInformation_GoToConfigurationClicked;
		}

		/// <summary>
		/// Only runs for a culture-style value containing '-'. Families with no country list count
		/// as allowed. A type with no countries is always shown. A type listing the country follows
		/// the family's permission. Any other type is hidden.
		/// </summary>
		private void LimitCountries()
		{ //dim all that are not selected
			var country = MainViewModel.Settings.SelectedCountry;
			if (string.IsNullOrEmpty(country) || !country.Contains('-'))
				return;

			country = CountryHelper.GetCountry(country);
			foreach (var collection in AllCollections)
			{
				var familyFound = false;
				var visibleFamily = true;
				if (collection.Countries != null)
				{
					visibleFamily = collection.Countries.Any(x => x.ToUpper().Equals(country));
				}
				foreach (var feature in collection.Types)
				{
					feature.Family = collection.Family;
					if (feature.Countries == null)
					{ // country-independent
						feature.IsVisible = true;
						familyFound = true;
					}
					else if (!feature.Countries.Any(x => x.ToUpper().Equals(country)))
					{
						feature.IsVisible = false;
					}
					else
					{
						feature.IsVisible = visibleFamily;
						familyFound = true;
					}
				}

				// A family is shown only if it is allowed and at least one of its types was
				// country-independent or matched. For example, a family that lists the country but
				// whose only type lists other countries stays hidden.
				collection.IsVisible = familyFound & visibleFamily;
			}
		}

		public IEnumerable<Collection> Collections { get; set; }
		public IEnumerable<Collection> AllCollections { get; set; }
		//get family, type and file name from product name, type name and country
		public (string family, string type, string file) ReverseLookup(string product, string type, string country)
		{
			var neutralCountry = country.Split('-').Last();
			var productType = AllCollections.Where(x => x.Family.ToLower().Equals(product.ToLower())) // find the collection of interest
				.SelectMany(x => x.Types).Where(x => //search among the elements of this collection, using only those that are applicable to the current country
				{
					if (x.Countries == null)
						return true;

					if (x.Countries.Any(c => c.ToLower().Equals(neutralCountry.ToLower())))
						return true;

					return false;
				})
				.Where(x => x.Type.ToLower().Equals(type.ToLower())).FirstOrDefault();
			if (productType == null)
			{
				throw new EntryPointNotFoundException("no entry point for " + product + "/" + type + "/" + country);
			}

			return (productType.Family, productType.Type, productType.File);
		}

		/// <summary>
		/// Runs before InitializeComponent, so AllCollections and Collections already hold data
		/// when the XAML bindings are created. Read, decryption or JSON errors propagate out of the
		/// constructor.
		/// </summary>
		private void Load_Collections()
		{
			var file = System.IO.Path.Combine(FileHelper.CollectionsFolder, "collections.json");
			var collectionsContent = System.IO.File.ReadAllText(file);
			collectionsContent = EncryptionHelper.DecryptString(FileHelper.FilePassword, collectionsContent);

			AllCollections = JsonConvert.DeserializeObject<IEnumerable<Collection>>(collectionsContent);
			Collections = AllCollections.ToList();

			//copy attributes relevant to deep references from parent to child
			foreach (var collection in AllCollections)
			{
				foreach (var type in collection.Types)
				{
					type.Family = collection.Family;
				}
			}
		}

		private void Label_MouseUp(object sender, MouseButtonEventArgs e)
		{
			var element = sender as Label;
			if (!(element.DataContext is ProductType product))
			{
				return;
			}

			// All types are cleared first so at most one stays selected. Clicking an already
			// selected type therefore deselects it and sets SelectedProduct to null.
			var wasSelected = product.IsSelected;

			AllCollections.ToList().ForEach(x =>
			{
				x.Types.ToList().ForEach(y => { y.IsSelected = false; });
			});

			product.IsSelected = !wasSelected;

			if (!wasSelected)
			{
				SelectedProduct = product;
			}
			else
			{
				SelectedProduct = null;
			}

			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedProduct)));
		}

		private void Label_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			var element = sender as Label;
			var data = element.DataContext;
			if (!(data is ProductType product))
			{
				return;
			}

			product.IsSelected = true;
			// The lookup runs over the current, possibly filtered Collections. Filtered
			// collections hold the same type instances, so Contains still finds the owner.
			var collection = Collections.FirstOrDefault(x => x.Types.Contains(product));
			var file = System.IO.Path.Combine(FileHelper.CollectionsFolder, product.File);

			OnProductFamilySelected?.Invoke(file, collection, product.Type);
		}

		/// <summary>
		/// Relies on SelectedProduct having been set by a prior single click.
		/// </summary>
		private void SelectedProductInformation_GoToConfigurationClicked()
		{
			var file = System.IO.Path.Combine(FileHelper.CollectionsFolder, SelectedProduct.File);
			var collection = Collections.FirstOrDefault(x => x.Types.Contains(SelectedProduct));

			OnProductFamilySelected?.Invoke(file, collection, SelectedProduct.Type);
		}

		private void Search_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Return)
			{
				return;
			}

			// The query is split on spaces and a collection matches if any term matches. An empty
			// box yields one empty term, which every text contains, so every collection comes
			// back.
			var search = (sender as TextBox).Text.ToLower().Split(new char[] { ' ' });
			// The Select is deferred, so Collections re-runs this projection each time it is
			// enumerated.
			Collections = AllCollections.Select(collection =>
			{
				var productText = MainViewModel.CurrentTranslation[collection.Product].ToLower();
				var description = MainViewModel.CurrentTranslation[collection.Description].ToLower();
				// A match on product or description keeps the original collection whole and
				// expands it.
				if (search.Any(x => productText.Contains(x)) || search.Any(x => description.Contains(x)))
				{
					collection.IsExpanded = true;
					return collection;
				}

				// Otherwise a copy is built that holds only the types whose translated header
				// matches. A collection with no such types is dropped.
				var collectionTypes = collection.Types.Where(product =>
				{
					var header = MainViewModel.CurrentTranslation[product.Header];
					return search.Any(x => header.ToLower().Contains(x));
				});

				if (collectionTypes.Count() == 0)
				{
					return null;
				}

				var collectionResult = new Collection()
				{
					Description = collection.Description,
					Family = collection.Family,
					Product = collection.Product,
					Sources = collection.Sources,
					Types = collectionTypes,
					IsExpanded = true
				};

				return collectionResult;

			}).Where(x => x != null);
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Collections)));
		}
	}
}
