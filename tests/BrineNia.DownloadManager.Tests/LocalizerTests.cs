/*
 * Tests the static Localizer. A regional culture maps to its language's text, or to English when
 * the language is unsupported, and an unknown key comes back unchanged. Format follows the chosen
 * culture, and switching culture raises PropertyChanged for the indexer.
 */
using System.Collections.Generic;
using BrineNia.DownloadManager.Localization;
using Xunit;

namespace BrineNia.DownloadManager.Tests;

public sealed class LocalizerTests
{
    [Theory]
    [InlineData("it-CH", "Annulla download")]
    [InlineData("fr-CA", "Annuler le téléchargement")]
    [InlineData("pt-BR", "Cancel download")]
    [InlineData("ja-JP", "Cancel download")]
    public void ConfigureFromCulture_MapsToSupportedCulture(string cultureName, string expectedTitle)
    {
        Localizer.ConfigureFromCulture(cultureName);

        Assert.Equal(expectedTitle, Localizer.Get("CancelDownloadTitle"));
    }

    [Fact]
    public void Get_ReturnsKeyWithoutText()
    {
        Localizer.ConfigureFromCulture("pl-PL");

        Assert.Equal("NoSuchText", Localizer.Get("NoSuchText"));
    }

    [Fact]
    public void Format_UsesChosenCulture()
    {
        Localizer.ConfigureFromCulture("it-IT");

        // Italian groups thousands with a dot and uses a comma for decimals, so 1234.5 with N1
        // gives 1.234,5.
        Assert.Equal("1.234,5", Localizer.Format("{0:N1}", 1234.5));
    }

    [Fact]
    public void ConfigureFromCulture_RaisesItemIndexerChanged()
    {
        var names = new List<string?>();
        Localizer.Instance.PropertyChanged += (_, e) => names.Add(e.PropertyName);

        Localizer.ConfigureFromCulture("es-ES");

        // "Item[]" is the property name that signals all indexer values changed.
        Assert.Contains("Item[]", names);
    }
}
