using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Meldator.Bim2.Common.Api.TranslationApi;
using Meldator.Bim2.Common.Framework.MeldatorConverters;
using Meldator.Bim2.Common.Models.GenericUiModel.common.api;
using Meldator.Bim2.Common.Models.GenericUiModel.Log;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;

namespace Meldator.Bim2.Common.Views.ConfigurationView.VirtualBinding
{
    /// <summary>
    /// The state behind the configuration rows: the GUI values keyed by the rows' setter keys, the
    /// option values the UI's service still offers for them, and the product they narrow down to.
    /// </summary>
    public class ContainerLink : INotifyPropertyChanged
    {
        /// <summary>
        /// How often the options are asked again after a selected value was dropped or a single
        /// remaining value was taken.
        /// </summary>
        private const int MAX_NARROWING_ROUNDS = 5;

        private readonly IDictionary<Source, IService> services;
        private readonly Source source;
        private readonly Func<bool, Task> showLoading;
        private readonly Func<string, string, bool> showError;
        private readonly Dictionary<string, object> guiValues = new Dictionary<string, object>();
        private readonly Dictionary<string, Source> valueSources = new Dictionary<string, Source>();
        private readonly SemaphoreSlim updating = new SemaphoreSlim(1, 1);

        /// <summary>
        /// The keys of the value set last: they win over other selected values they rule out.
        /// </summary>
        private IEnumerable<string> lastChanged = Enumerable.Empty<string>();

        private IEnumerable<string> levels;
        private int rotationAngle;
        private Point3D manualOffset;

        public ContainerLink(Product product, IDictionary<Source, IService> services, Source source, Func<bool, Task> showLoading, Func<string, string, bool> showError, string country)
        {
            Product = product;
            this.services = services;
            this.source = source;
            this.showLoading = showLoading;
            this.showError = showError;
            Country = country;
        }

        public event Action<Product> ProductChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public Product Product { get; set; }

        public string Family { get; set; }

        public string ProductType { get; set; }

        public string Country { get; }

        public List<RevitFeature> AllRevitVisibilities { get; set; } = new List<RevitFeature>();

        public Translation Translation { get; private set; } = new Translation();

        public bool IsLoading { get; private set; }

        /// <summary>
        /// The option values still open, by option key.
        /// </summary>
        public IDictionary<string, IEnumerable<object>> Options { get; private set; } = new Dictionary<string, IEnumerable<object>>();

        public void Reset()
        {
            guiValues.Clear();
            valueSources.Clear();
            Options = new Dictionary<string, IEnumerable<object>>();
            Product = null;
            levels = null;
            rotationAngle = 0;
            manualOffset = null;
            Notify(nameof(Options));
            Notify(nameof(Product));
        }

        public void UpdateLanguage(Translation translation)
        {
            Translation = translation ?? new Translation();
            Notify(nameof(Translation));
        }

        public void SetIsLoading(bool isLoading)
        {
            IsLoading = isLoading;
            Notify(nameof(IsLoading));
        }

        /// <summary>
        /// Makes a row's setters known: their source decides whether their values are sent to the
        /// service, and a setter's default becomes its value until one is chosen.
        /// </summary>
        public void Register(IEnumerable<Property> setters)
        {
            foreach (var setter in setters ?? Enumerable.Empty<Property>())
            {
                valueSources[setter.Key] = setter.Source;
                if (setter.Default != null && !guiValues.ContainsKey(setter.Key))
                {
                    guiValues[setter.Key] = setter.Default;
                }
            }
        }

        /// <summary>
        /// A row's new value under each of its setters' keys; a value the service selects by asks
        /// it again. Null clears the value.
        /// </summary>
        public async Task SetValue(IEnumerable<Property> setters, object value)
        {
            lastChanged = setters.Select(x => x.Key).ToList();
            foreach (var setter in setters)
            {
                valueSources[setter.Key] = setter.Source;
                if (value == null)
                {
                    guiValues.Remove(setter.Key);
                }
                else
                {
                    guiValues[setter.Key] = value;
                }
            }
            Notify(nameof(GetGuiValues));
            if (setters.Any(x => x.Source == source))
            {
                await Update(true);
            }
        }

        /// <summary>
        /// What a row's getter shows: the product reference, a GUI value, a product attribute, or the
        /// getter's default.
        /// </summary>
        public object GetValue(Property getter)
        {
            if (getter.Key == "reference")
            {
                return Product?.General?.Reference;
            }
            if (guiValues.TryGetValue(getter.Key, out var value))
            {
                return value;
            }
            if (Product?.General?.Attributes != null && Product.General.Attributes.TryGetValue(getter.Key, out value))
            {
                return value;
            }
            return getter.Default;
        }

        public IDictionary<string, object> GetGuiValues() => new Dictionary<string, object>(guiValues);

        /// <summary>
        /// The GUI values the service selects by.
        /// </summary>
        public IDictionary<string, object> GetSelection() => guiValues
            .Where(x => valueSources.TryGetValue(x.Key, out var valueSource) && valueSource == source)
            .ToDictionary(x => x.Key, x => x.Value);

        /// <summary>
        /// Asks the service for the options open for the selection, drops selected values it no
        /// longer offers (but the one set last) and takes an option's only value, then asks for the matching products: one
        /// match becomes the product, any other count clears it.
        /// </summary>
        public async Task Update(bool showLoadingDialog)
        {
            if (IsLoading)
            {
                return;
            }
            await Run(showLoadingDialog, async service =>
            {
                for (int round = 0; round < MAX_NARROWING_ROUNDS && await Narrow(service); round++)
                {
                }
                var matches = (await service.GetFilter(new Dictionary<string, object>(GetSelection()))).ToList();
                SetProduct(matches.Count == 1 ? await service.GetProduct(matches[0].Reference) : null);
            });
        }

        /// <summary>
        /// Restores a product by its reference, with the GUI values, insertion point levels, rotation
        /// and offset it was inserted with.
        /// </summary>
        public async Task UpdateReference(string reference, IEnumerable<string> levels, int rotationAngle, Point3D manualOffset, IDictionary<string, object> guiValues)
        {
            this.levels = levels;
            this.rotationAngle = rotationAngle;
            this.manualOffset = manualOffset;
            await Run(true, async service =>
            {
                foreach (var value in guiValues ?? new Dictionary<string, object>())
                {
                    this.guiValues[value.Key] = value.Value;
                }
                var product = await service.GetProduct(reference);
                foreach (var option in product.Options ?? new Dictionary<string, IEnumerable<object>>())
                {
                    if (option.Value.Count() == 1 && !this.guiValues.ContainsKey(option.Key))
                    {
                        valueSources.TryAdd(option.Key, source);
                        this.guiValues[option.Key] = option.Value.First();
                    }
                }
                await Narrow(service);
                SetProduct(product);
            });
        }

        /// <summary>
        /// Takes a product as it is, e.g. one read from a file.
        /// </summary>
        public async Task UpdateProductForceAsync(Product product)
        {
            await updating.WaitAsync();
            try
            {
                SetProduct(product);
            }
            finally
            {
                updating.Release();
            }
        }

        /// <summary>
        /// Selects an insertion point of the product by its levels, e.g. {"z_max", "y_min", "x_mid"}.
        /// </summary>
        public void SetInsertionPoint(IEnumerable<string> levels)
        {
            this.levels = levels;
            ApplyInsertionPoint(Product);
        }

        public void SetRotation(int rotationAngle)
        {
            this.rotationAngle = rotationAngle;
            ApplyInsertionPoint(Product);
        }

        public void SetManualOffset(Point3D manualOffset)
        {
            this.manualOffset = manualOffset;
            ApplyInsertionPoint(Product);
        }

        private async Task Run(bool showLoadingDialog, Func<IService, Task> request)
        {
            await updating.WaitAsync();
            try
            {
                if (showLoadingDialog && showLoading != null)
                {
                    await showLoading(true);
                }
                await request(services[source]);
            }
            catch (Exception ex)
            {
                showError?.Invoke(Translation["gui_general.unknown_error"], ex.Message);
            }
            finally
            {
                if (showLoadingDialog && showLoading != null)
                {
                    await showLoading(false);
                }
                updating.Release();
            }
        }

        /// <summary>
        /// One round of asking for the open options; true when the selection changed by it.
        /// </summary>
        private async Task<bool> Narrow(IService service)
        {
            var selection = GetSelection();
            Options = await service.GetOptions(new Dictionary<string, object>(selection));
            Notify(nameof(Options));

            var changed = false;
            foreach (var selected in selection)
            {
                if (!lastChanged.Contains(selected.Key) && Options.TryGetValue(selected.Key, out var open) && !open.Any(x => Same(x, selected.Value)))
                {
                    guiValues.Remove(selected.Key);
                    changed = true;
                }
            }
            foreach (var option in Options)
            {
                if (option.Value.Count() == 1 && !guiValues.ContainsKey(option.Key)
                    && valueSources.TryGetValue(option.Key, out var valueSource) && valueSource == source)
                {
                    guiValues[option.Key] = option.Value.First();
                    changed = true;
                }
            }
            return changed;
        }

        private void SetProduct(Product product)
        {
            if (product != null)
            {
                var selection = GetSelection();
                product.Options ??= Options.ToDictionary(x => x.Key, x => selection.TryGetValue(x.Key, out var value) ? new[] { value } : x.Value);
                ApplyInsertionPoint(product);
            }
            Product = product;
            Notify(nameof(Product));
            ProductChanged?.Invoke(product);
        }

        private void ApplyInsertionPoint(Product product)
        {
            var insertionPoint = product?.Bim?.InsertionPoint;
            if (insertionPoint == null)
            {
                return;
            }
            if (levels != null && levels.Any())
            {
                insertionPoint.SetInsertionPoint(levels);
            }
            else
            {
                insertionPoint.SetDefaultInsertionPoint();
            }
            insertionPoint.RotationAngle = rotationAngle;
            insertionPoint.ManualOffset = manualOffset;
            Notify(nameof(Product));
        }

        private static bool Same(object a, object b)
        {
            if (a is IConvertible && b is IConvertible
                && double.TryParse(Convert.ToString(a, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
                && double.TryParse(Convert.ToString(b, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
            {
                return x == y;
            }
            return string.Equals(a?.ToString(), b?.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        private void Notify(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
