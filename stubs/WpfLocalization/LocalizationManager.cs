// Stand-in for WpfLocalization.LocalizationManager of the WPF localization library, which NuGet does not
// serve here: only UpdateValues, which brings the open windows to the current UI culture.
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace WpfLocalization
{
    /// <summary>
    /// Updates the localized values of the open windows.
    /// </summary>
    public static class LocalizationManager
    {
        /// <summary>
        /// Sets the Language of every open window to the current UI culture, after the culture changed.
        /// </summary>
        public static void UpdateValues()
        {
            if (Application.Current == null)
            {
                return;
            }

            var language = XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag);
            foreach (Window window in Application.Current.Windows)
            {
                window.Language = language;
            }
        }
    }
}
