using System.Globalization;
using SymeMex.Localisation;

namespace UsingResxLocalization
{
    /// <summary>
    /// Looks up the app's resource strings by name in the current UI culture.
    /// </summary>
    public class LocalizationResourceManager
    {
        public static LocalizationResourceManager Current { get; } = new LocalizationResourceManager();

        public object this[string text]
        {
            get { return Resources.ResourceManager.GetString(text, CultureInfo.CurrentUICulture) ?? text; }
        }
    }
}
