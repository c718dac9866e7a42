/*
 * Code-behind for an information panel that shows the running assembly's version, exposes a
 * bindable main view model, and opens two vendor web pages, a developer mail link and a developer
 * website through the shell when the matching elements are clicked.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Meldator.Bim2.Common.Models.ViewModel;
using System.Diagnostics;
using Meldator.Bim2.Common.Models.GenericUiModel;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.Views.ConfigurationView;

namespace Meldator.Bim2.Common.Views.MainView.Info;

public partial class InformationView : UserControl
{
    
    /// <summary>
    /// The owner type comes from reflection on the static initializer's declaring type, which
    /// resolves to this control.
    /// </summary>
    public static readonly DependencyProperty SharedModelProperty = DependencyProperty.Register("MainViewModel", typeof(MainViewModel), MethodBase.GetCurrentMethod().DeclaringType);
    
    public MainViewModel MainViewModel { get => (MainViewModel)GetValue(SharedModelProperty); set { SetValue(SharedModelProperty, value); } }
    
    public string SoftwareVersion { get; set; }

    public InformationView()
    {
        // There is no change notification, so the version is set before InitializeComponent so
        // that bindings read it when first evaluated.
        SoftwareVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        InitializeComponent();
    }

    private void DataProtectionPolicyClicked(object sender, RoutedEventArgs e)
    {
        // UseShellExecute lets the operating system open the link with its default handler instead
        // of treating it as an executable.
        Process.Start(new ProcessStartInfo("https://www.vendor.example/de_DE/unternehmen/datenschutzrichtlinie") { UseShellExecute = true });
    }
    
    private void WarrantyClicked(object sender, MouseButtonEventArgs e)
    {
        Process.Start(new ProcessStartInfo("https://www.vendor.example/de_DE/downloads/gewaehrleistung") { UseShellExecute = true });
    }

    private void OfficeBrideBexClick(object sender, RoutedEventArgs e)
    {
        Process.Start(new ProcessStartInfo("mailto:office@developer.example") { UseShellExecute = true });
        // Marking the event handled stops it from bubbling to parent elements.
        e.Handled = true;
    }

    private void DeveloperWebsiteClicked(object sender, MouseButtonEventArgs e)
    {
        Process.Start(new ProcessStartInfo("https://www.developer.example") { UseShellExecute = true });
        e.Handled = true;
    }
}
