using System;
using System.Globalization;
using System.IO;
using System.Windows;

namespace UC_Dynamic
{
    /// <summary>
    /// Applies the language dictionaries in Languages/, one a culture, named after it.
    /// </summary>
    public static class C_Localization
    {
        const string DefaultLanguageResourceName = "Languages/en-US.xaml";

        public static string GetCurrentUILanguageResourceName()
        {
            return "Languages/" + CultureInfo.CurrentUICulture.Name + ".xaml";
        }

        /// <summary>
        /// Merges the named dictionary into the window's resources, or the English one where the
        /// program ships none of that name.
        /// </summary>
        public static void ChangeToSelectedLanguage(string languageResourceName, Window window)
        {
            ResourceDictionary dictionary;
            try
            {
                dictionary = (ResourceDictionary)Application.LoadComponent(new Uri(languageResourceName, UriKind.Relative));
            }
            catch (IOException)
            {
                dictionary = (ResourceDictionary)Application.LoadComponent(new Uri(DefaultLanguageResourceName, UriKind.Relative));
            }
            window.Resources.MergedDictionaries.Add(dictionary);
        }
    }
}
