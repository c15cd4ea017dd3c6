/*
 * Looks up UI strings in embedded resources for the current UI culture, falling back to en-GB and
 * then to the key itself. XAML binds to the single shared instance's indexer through LocExtension.
 * Changing the culture raises a change for "Item[]", so every such binding reads its string again.
 * The Configure methods map a requested culture to a supported one, then apply it to both UI text
 * and formatting.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Markup;

namespace BrineNia.DownloadManager.Localization;

public sealed class Localizer : INotifyPropertyChanged
{
    private static readonly ResourceManager ResourceManager = new("BrineNia.DownloadManager.Resources.Strings", Assembly.GetExecutingAssembly());

    public static Localizer Instance { get; } = new();

    public event PropertyChangedEventHandler? PropertyChanged;

    public string this[string key] => Get(key);

    public static void ConfigureFromCurrentCulture()
    {
        SetCulture(ResolveSupportedCulture(CultureInfo.CurrentUICulture));
    }

    public static void ConfigureFromCulture(string cultureName)
    {
        SetCulture(ResolveSupportedCulture(CultureInfo.GetCultureInfo(cultureName)));
    }

    /// <summary>
    /// Example with key "Title" under fr: the French resource is tried first, then en-GB, then the
    /// literal "Title". A missing entry therefore shows its key.
    /// </summary>
    public static string Get(string key)
    {
        return ResourceManager.GetString(key, CultureInfo.CurrentUICulture) ??
               ResourceManager.GetString(key, CultureInfo.GetCultureInfo("en-GB")) ??
               key;
    }

    public static string Format(string key, params object[] args)
    {
        // CurrentCulture is used so that numbers and dates in args follow the selected culture,
        // not just the text.
        return string.Format(CultureInfo.CurrentCulture, Get(key), args);
    }

    private static void SetCulture(CultureInfo culture)
    {
        CultureInfo.CurrentUICulture = culture;
        CultureInfo.CurrentCulture = culture;
        // "Item[]" tells WPF that every indexer value changed, which refreshes all bound strings
        // at once.
        Instance.OnPropertyChanged("Item[]");
    }

    /// <summary>
    /// Matching is by prefix, so "it-CH" maps to it and "es-MX" to es. Portuguese matches only
    /// exactly pt or pt-PT, so pt-BR falls through to en-GB like any other unmatched name.
    /// </summary>
    private static CultureInfo ResolveSupportedCulture(CultureInfo culture)
    {
        var name = culture.Name;
        if (name.StartsWith("it", StringComparison.OrdinalIgnoreCase))
        {
            return CultureInfo.GetCultureInfo("it");
        }

        if (name.Equals("pt-PT", StringComparison.OrdinalIgnoreCase) || name.Equals("pt", StringComparison.OrdinalIgnoreCase))
        {
            return CultureInfo.GetCultureInfo("pt-PT");
        }

        if (name.StartsWith("es", StringComparison.OrdinalIgnoreCase))
        {
            return CultureInfo.GetCultureInfo("es");
        }

        if (name.StartsWith("fr", StringComparison.OrdinalIgnoreCase))
        {
            return CultureInfo.GetCultureInfo("fr");
        }

        if (name.StartsWith("pl", StringComparison.OrdinalIgnoreCase))
        {
            return CultureInfo.GetCultureInfo("pl");
        }

        if (name.StartsWith("en", StringComparison.OrdinalIgnoreCase))
        {
            return CultureInfo.GetCultureInfo("en-GB");
        }

        return CultureInfo.GetCultureInfo("en-GB");
    }

    private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

[MarkupExtensionReturnType(typeof(string))]
public sealed class LocExtension : MarkupExtension
{
    public LocExtension(string key)
    {
        Key = key;
    }

    public string Key { get; }

    public override object? ProvideValue(IServiceProvider serviceProvider)
    {
        // The path [Key] targets the Localizer indexer. OneWay mode lets the "Item[]" notification
        // update the text after a culture switch.
        var binding = new Binding($"[{Key}]")
        {
            Source = Localizer.Instance,
            Mode = BindingMode.OneWay
        };

        return binding.ProvideValue(serviceProvider);
    }
}
