using Meldator.Bim2.Common.Api.TranslationApi;
using Meldator.Bim2.Common.CadLink.Configs;
using Meldator.Bim2.Common.CadLink.Dialog;
using Meldator.Bim2.Common.Models.GenericUiModel.Log;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.Models.ProductModel.Bim;
using Meldator.Bim2.Common.Models.ProductModel.General;
using Meldator.Bim2.Common.Models.ProductModel.InsertionPoint;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Meldator.Bim2.Common.CadLink
{
    /// <summary>
    /// Event hook for configurations meant to be generated later using <see cref="MultiGenerateEvent"/>
    /// </summary>
    public class GenerateEvent
    {
        /// <summary>
        /// Viewport/3D scene geometry for direct generation
        /// </summary>
        public GeneralModel GeneralModel { get; set; }
        /// <summary>
        /// Appearance for direct generation
        /// </summary>
        public BimModel Bim { get; set; }
        /// <summary>
        /// Geometry for Revit-Families for later import
        /// </summary>
        public GeneralModel General { get; set; }
        /// <summary>
        /// Paramter list for Revit-Familes for later import
        /// </summary>
        public Dictionary<object, object> Attributes { get; set; }
        /// <summary>
        /// Geometry for Autocad for later import
        /// </summary>
        public GeometryModel Geometry { get; set; }
        /// <summary>
        /// Configuration used for loading the product from the windows host
        /// </summary>
        public ViewConfiguration ViewConfiguration { get; set; }
        /// <summary>
        /// The list of all revit feature visibilities that are currently available for the active configuration
        /// </summary>
        public List<RevitFeature> AllRevitVisibilities
        {
            // Has no initializer, so it stays null until the sender assigns it. Unlike
            // MultiGenerateEvent.GenerateEvents, readers need a null check here.
            get; set;
        }
    }

    /// <summary>
    /// The event hook for adding or editing custom tabs, you need to set the <see cref="Header"/> and specify either <see cref="Content"/> or <see cref="Activated"/> if you're just editing the header.
    /// </summary>
    public class AddCustomTabEvent
    {
        /// <summary>
        /// Provide your own UUID here if you want to modify your own tabs
        /// </summary>
        public string Uuid { get; set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// The content of your tab
        /// </summary>
        public UIElement Content { get; set; }
        /// <summary>
        /// Your tab label
        /// </summary>
        public string Header { get; set; }
        /// <summary>
        /// A listener for tab activation
        /// </summary>
        public Action Activated { get; set; }

        /// <summary>
        /// Nullable so a caller can leave the tab index unrequested. It stays null unless assigned.
        /// </summary>
        private int? _TabIndex = null;
        public int? TabIndex { get { return _TabIndex; } set { _TabIndex = value; } }
    }


    /// <summary>
    /// Allows a CadLink implementation to interact with the WPF plugin host
    /// </summary>
    /// 
    public abstract class ICadLink : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Hook to generate that sorts the output by the position-field for deliveryGroups, the visibility-field for multiparts, then by color-index
        /// </summary>
        /// <param name="multiGenerateEvent"></param>
        public abstract void GenerateMulti(MultiGenerateEvent multiGenerateEvent);
        /// <summary>
        /// Hook to generate the currently live model
        /// </summary>
        public abstract void Generate(GenerateEvent generateEvent);
        /// <summary>
        /// Hook for modification of an existing model without a complete reload
        /// </summary>
        public abstract void Modify(GenerateEvent generateEvent);

        /// <summary>
        /// Hook for when a custom tab is clicked
        /// </summary>
        public abstract void TabChanged(ViewState viewState, string uuid);

        /// <summary>
        /// Hook to generate items to be added to the orderlist as informations.
        /// </summary>
        /// <returns></returns>
        public abstract IEnumerable<OrderListItem> GetOrderListItems();

        /// <summary>
        /// Data like the model for 3ds Max 
        /// </summary>
        public virtual object GetCadSettings()
        {
            // The base returns null, so callers must treat null as "no CAD-specific settings"
            // rather than as an error.
            return null;
        }

        /// <summary>
        /// Data like the model for 3ds Max 
        /// </summary>
        public virtual void SetCadSettings(object cadSettings)
        {
            // Override in Plugin
        }

        /// <summary>
        /// Flag that indicates that the WPF interface is completely loaded
        /// </summary>
        public bool IsUiLoaded { get; private set; }

        /// <summary>
        /// Hook that is called by the WPF interface when it has finished loading
        /// </summary>
        public void UiLoaded()
        {
            // The flag is set before the event fires, so handlers that read IsUiLoaded see true.
            // Code that subscribes after this call never gets the event and should check
            // IsUiLoaded instead.
            IsUiLoaded = true;
            UiLoadedEvent?.Invoke();
        }

        /// <summary>
        /// Event that is triggered when WPF interface has finished loading
        /// </summary>
        public event Action UiLoadedEvent;

        /// <summary>
        /// Replaces the currently live model with the one from the CAD-System using the provided Assembly uniqueid
        /// </summary>
        public LoadProduct LoadProduct { get; set; }
        /// <summary>
        /// Adds a new tab to the WPF UI to control the CAD-System
        /// </summary>
        public AddCustomTabFunction AddCustomTab { get; set; }
        /// <summary>
        /// Removes a tab from the WPF UI to control the CAD-System
        /// </summary>
        public RemoveCustomTabFunction RemoveCustomTab { get; set; }
        /// <summary>
        /// Returns the current view configuration from the CAD-System
        /// </summary>
        public GetViewConfiguration GetViewConfiguration { get; set; }
        /// <summary>
        /// Sets the current view configuration from the CAD-System
        /// </summary>
        public SetViewConfiguration SetViewConfiguration { get; set; }
        /// <summary>
        /// Retrieves the path to the Meldator Software (Addin or Script for CAD-Systems)
        /// </summary>
        public GetSoftwarePath GetSoftwarePath { get; set; }
        /// <summary>
        /// Function to show an (modal) info/warning/error dialog to the user
        /// </summary>
        public ShowDialog ShowDialog { get; set; }

        /// <summary>
        /// Hook that is invoked when the currently active product changed so 
        /// any external CAD may listen to it and perform actions accordingly
        /// </summary>
        public event Action<Product> OnProductChange;

        /// <summary>
        /// Method to invoke the change of the product
        /// </summary>
        /// <param name="product"></param>
        public void NotifyProductChange(Product product)
        {
            // With no subscribers this does nothing. Handlers run synchronously on the caller's
            // thread, so an exception in one handler reaches the caller and skips the handlers
            // after it.
            OnProductChange?.Invoke(product);
        }
        /// <summary>
        /// Hook that is invoked when the active family changed so
        /// any external CAD may listen to it and perform actions accordingly
        /// </summary>
        public event Action<string> OnFamilyChanged;

        /// <summary>
        /// Method to invoke the change of the active family
        /// </summary>
        /// <param name="family"></param>
        public void NotifyFamilyChanged(string family)
        {
            // The name is passed through unchanged, including null, and handlers run synchronously
            // as with NotifyProductChange.
            OnFamilyChanged?.Invoke(family);
        }
        /// <summary>
        /// Object containing strings translated for the active language
        /// </summary>
        public ITranslation CurrentTranslation { get; set; }

        /// <summary>
        /// Hook that is invoked when a language-changed happened
        /// </summary>
        public event Action<ITranslation> TranslationChanged;

        /// <summary>
        /// Hook for inherited classes to translate their very own objects using the new translation value
        /// </summary>
        /// <param name="translation"></param>
        public virtual void OnTranslationChanged(ITranslation translation) { }

        /// <summary>
        /// Method to invoke the change of the translations
        /// </summary>
        public void SetTranslation(ITranslation translation)
        {
            // CurrentTranslation is assigned first so that event handlers and the override read
            // the new value. External subscribers run before OnTranslationChanged. PropertyChanged
            // comes last, so bindings refresh only after both have translated their objects.
            CurrentTranslation = translation;
            TranslationChanged?.Invoke(translation);
            OnTranslationChanged(translation);
            NotifyProperty(nameof(CurrentTranslation));
        }

        /// <summary>
        /// Event when the entire plugin is closing
        /// </summary>
        public event Action OnClose;

        /// <summary>
        /// Method invoke the closing of the plugin host
        /// </summary>
        public void NotifyClose()
        {
            // Handlers run synchronously in subscription order. An exception in one stops the rest
            // and reaches the caller.
            OnClose?.Invoke();
        }

        /// <summary>
        /// Event hook for <see cref="System.ComponentModel.INotifyPropertyChanged"/> to receive property change notifications on the view-model
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name only when no argument is passed.
        /// Methods that are not the property itself, like SetTranslation, must pass nameof
        /// explicitly.
        /// </summary>
        protected void NotifyProperty([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Hook to fetch additional groups to add for a given product
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="product"></param>
        /// <returns></returns>
        public virtual IEnumerable<UIElement> GetAdditionalGroups(string collection, string product)
        {
            // The base never returns null, so callers can enumerate the result without a check.
            return Enumerable.Empty<UIElement>();
        }

        /// <summary>
        /// The base contributes no files and returns an empty, non-null array.
        /// </summary>
        public virtual IEnumerable<string> GetBugReportFiles()
        {
            return new string[0];
        }
    }

    /// <summary>
    /// Event hook to add additional options that are displayed to the end-user when 
    /// generating the model e.g. for when the Revit-Family is generated
    /// </summary>
    public class MultiGenerateEvent
    {
        /// <summary>
        /// Multiple instances generated using the shortcuts provided in <see cref="CountAndOffset"/>
        /// </summary>
        public List<GenerateEvent> GenerateEvents { get; set; } = new List<GenerateEvent>();
        /// <summary>
        /// Primary part, in case there is a companion or secondary part
        /// </summary>
        public GenerateEvent MainPartGenerateEvent { get; set; }
        /// <summary>
        /// Insertionpoint that is shared across multiple instances, or a single one
        /// </summary>
        public InsertionPoint InsertionPoint { get; set; }
        /// <summary>
        /// A manual comment for a product group
        /// </summary>
        public string Reference { get; set; }
        /// <summary>
        /// A flag indicating a LDS imported assembly
        /// </summary>
        public bool LDSImport { get; set; } = false;
    }

    /// <summary>
    /// DTO for bim information for the order-list
    /// </summary>
    public class OrderListItem
    {
        /// <summary>
        /// String fields start empty rather than null and Number starts at 0. An item with only
        /// some fields set can therefore be read without null checks.
        /// </summary>
        public string Position { get; set; } = string.Empty;
        public string Brand { get; set; } = string.Empty;
        public string Product { get; set; } = string.Empty;
        public string ArticleNumber { get; set; } = string.Empty;
        public int Number { get; set; } = 0;
        public string Remarks { get; set; } = string.Empty;
        public string DeliveryGroupName { get; set; } = string.Empty;
    }

    /// <summary>
    /// All of the possible views of the plugin host
    /// </summary>
    public enum ViewState
    {
        Welcome,
        Library,
        Configuration,
        Export,
        Import,
        Settings,
        Information,
        Questions,
        Custom
    }

    /// <summary>
    /// Spawns an internal-dialog
    /// </summary>
    /// <param name="type"></param>
    /// <param name="title"></param>
    /// <param name="description"></param>
    /// <param name="ok"></param>
    /// <param name="cancel"></param>
    /// <param name="options"></param>
    public delegate void ShowDialog(
        DialogType type,
        string title,
        string description,
        Action ok = null,
        Action cancel = null,
        DialogOptions options = null
    );

    /// <summary>
    /// Adds a new tab based on the provided data, this also may modify an existing tab if a matching uuid is given
    /// </summary>
    /// <param name="data"></param>
    public delegate void AddCustomTabFunction(AddCustomTabEvent data);

    /// <summary>
    /// Removes an existing tab using the provides uuid-key
    /// </summary>
    /// <param name="uuid"></param>
    public delegate void RemoveCustomTabFunction(string uuid);

    /// <summary>
    /// Loads the given product using the provided data
    /// </summary>
    /// <param name="data"></param>
    public delegate void LoadProduct(LoadProductData data);

    /// <summary>
    /// Fetches the data of the current view-configuration. Use this to store and restore
    /// when the plugin is restarted.
    /// </summary>
    /// <returns></returns>
    public delegate ViewConfiguration GetViewConfiguration();


    /// <summary>
    /// Updates the current view-configuration
    /// </summary>
    /// <param name="configuration"></param>
    public delegate void SetViewConfiguration(ViewConfiguration configuration);


    /// <summary>
    /// Returns the path of the MELDATOR CAD Software – This will not work for standalone plugins and return an empty string
    /// </summary>
    /// <returns></returns>
    public delegate string GetSoftwarePath();

    /// <summary>
    /// Serialized configuration of the current view
    /// </summary>
    public class ViewConfiguration
    {
        /// <summary>
        /// None of these have initializers, so a deserialized or new configuration can carry null
        /// for any of them.
        /// </summary>
        public LoadProductData ProductData { get; set; }
        public PluginSettings PluginSettings { get; set; }
        public string InsertionPointLocation { get; set; }
    }
}
