/*
 * Shows news items fetched for the language selected in a shared MainViewModel's settings.
 * Assigning MainViewModel starts a load and hooks language and Settings changes so each one
 * fetches again. UpdateNews stores the result in News and raises PropertyChanged for it so XAML
 * bindings refresh. Hyperlinks in the view open their target outside the control.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;
using Meldator.Bim2.Common.Api.NewsApi;
using Meldator.Bim2.Common.Api.NewsApi.Api;
using Meldator.Bim2.Common.Api.NewsApi.Models;
using Meldator.Bim2.Common.Models.ViewModel;

namespace Meldator.Bim2.Common.Views.MainView.News
{
  /// <summary>
  /// Interaktionslogik für RecentNewsView.xaml
  /// </summary>
  public partial class RecentNewsView : System.Windows.Controls.UserControl, INotifyPropertyChanged
  {
    /// <summary>
    /// Registered as "MainViewModel" to match the CLR wrapper. Each assignment reloads the news and
    /// also reloads it on every language change, of the current Settings and of any that replace
    /// them.
    /// </summary>
    public static readonly DependencyProperty SharedModelProperty = DependencyProperty.Register("MainViewModel", typeof(MainViewModel), MethodBase.GetCurrentMethod().DeclaringType, new PropertyMetadata(null, (s, e) =>
            {
              var view = s as RecentNewsView;
              // A replaced Settings object does not carry the earlier subscription, so each new
              // instance gets its own LanguageChanged handler before reloading.
              view.MainViewModel.PropertyChanged += (s1, e1) =>
              {
                if (e1.PropertyName == nameof(view.MainViewModel.Settings))
                {
                  view.MainViewModel.Settings.LanguageChanged += () => view.UpdateNews();
                  view.UpdateNews();
                }
              };
              // Initial load for the newly assigned view model.
              view.UpdateNews();
              view.MainViewModel.Settings.LanguageChanged += () =>
              {
                view.UpdateNews();
              };
            }));
    public MainViewModel MainViewModel
    {
      get => (MainViewModel)GetValue(SharedModelProperty); set
      {
        SetValue(SharedModelProperty, value);
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    public IEnumerable<Meldator.Bim2.Common.Api.NewsApi.Models.NewsItem> News { get; set; }

    private readonly INewsClient NewsClient = new NewsClient();

    public RecentNewsView()
    {
      InitializeComponent();
    }

    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
      // UseShellExecute lets the operating system open the URI with its default handler, and
      // marking the event handled keeps the hosting control from navigating by itself.
      Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
      e.Handled = true;
    }

    /// <summary>
    /// Reads Settings.SelectedLanguage at call time, so a reload after a language change fetches
    /// for the new language.
    /// </summary>
    private async void UpdateNews()
    {
      try
      {
        // Any exception from the fetch is swallowed, which leaves the previous News in place and
        // raises no change notification.
        News = await NewsClient.GetNews(MainViewModel.Settings.SelectedLanguage);
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("News"));
      }
      catch (System.Exception)
      {
      }
    }
  }
}
