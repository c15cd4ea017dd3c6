/*
 * Pulls every {loc:Loc Key} reference from the dialog XAML in the test output folder. It checks
 * that en-GB text differs from each key, and that five other cultures each give text different
 * from the English.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BrineNia.DownloadManager.Localization;
using Xunit;

namespace BrineNia.DownloadManager.Tests;

public sealed class CancelDownloadDialogTests
{
    [Fact]
    public void EveryDialogKey_HasOwnTextInEachCulture()
    {
        var xaml = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "CancelDownloadDialog.xaml"));
        var keys = Regex.Matches(xaml, @"\{loc:Loc (\w+)\}").Select(m => m.Groups[1].Value).ToList();
        Assert.NotEmpty(keys);

        Localizer.ConfigureFromCulture("en-GB");
        var english = keys.ToDictionary(key => key, Localizer.Get);
        // Get falls back to the key itself, so equality here would mean missing English text.
        Assert.All(keys, key => Assert.NotEqual(key, english[key]));
        foreach (var culture in new[] { "it", "pt-PT", "es", "fr", "pl" })
        {
            Localizer.ConfigureFromCulture(culture);
            foreach (var key in keys)
            {
                Assert.NotEqual(english[key], Localizer.Get(key));
            }
        }
    }
}
