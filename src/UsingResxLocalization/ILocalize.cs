/*
 * Platform hook to read the current culture and to set the app locale.
 */
using System.Globalization;

namespace UsingResxLocalization
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
