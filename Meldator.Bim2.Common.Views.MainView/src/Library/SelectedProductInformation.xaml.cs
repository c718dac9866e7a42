/*
 * Shows the picture of the bound ProductType and forwards the configuration button click to
 * GoToConfigurationClicked. The picture is reloaded from the pictures folder each time
 * ProductFamily changes through its property callback.
 */
using Meldator.Bim2.Common.Models.GenericUiModel.Collections;
using Meldator.Bim2.Common.Models.ViewModel;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Meldator.Bim2.Common.Views.MainView.Library
{
    /// <summary>
    /// Interaction logic for <see cref="SelectedProductInformation"/>.xaml
    /// </summary>
    public partial class SelectedProductInformation : UserControl
	{

		public ProductType ProductFamily
		{
			get => (ProductType)GetValue(ProductFamilyProperty);
			set => SetValue(ProductFamilyProperty, value);
		}
		public MainViewModel MainViewModel
		{
			get => (MainViewModel)GetValue(SharedModelProperty);
			set => SetValue(SharedModelProperty, value);
		}

		public static readonly DependencyProperty ProductFamilyProperty = DependencyProperty.Register(
			"ProductFamily", typeof(ProductType), MethodInfo.GetCurrentMethod().DeclaringType, new PropertyMetadata(null, (s, e) => {
				SelectedProductInformation view = (s as SelectedProductInformation);
				view.ProductFamilyChanged();
			})
		);
		public static readonly DependencyProperty SharedModelProperty = DependencyProperty.Register(
			"MainViewModel", typeof(MainViewModel), MethodInfo.GetCurrentMethod().DeclaringType
		);

		public event Action GoToConfigurationClicked;

		public SelectedProductInformation()
		{
			InitializeComponent();
		}

		private void ProductFamilyChanged()
		{
			// When the value is null or the image file is missing, the previously shown picture
			// stays.
			if (ProductFamily == null)
				return;

			var productImagePath = ProductFamily.Image;
			productImagePath = System.IO.Path.Combine(FileHelper.PicturesPath, productImagePath);

			if (!System.IO.File.Exists(productImagePath))
			{
				return;
			}

			var image = new System.Windows.Media.Imaging.BitmapImage();
			image.BeginInit();
			// OnLoad reads the whole file during EndInit, so the file is not kept open afterwards.
			image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
			image.UriSource = new System.Uri(productImagePath, System.UriKind.Absolute);
			image.EndInit();
			productImage.Source = image;
		}

		private void GoToConfiguration_Click(object sender, RoutedEventArgs e)
		{
			GoToConfigurationClicked?.Invoke();
		}
	}
}
