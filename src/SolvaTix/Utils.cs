using SymeMex.Models;
using Xamarin.Forms;

namespace SolvaTix
{
    /// <summary>
    /// Gives code outside the pages the ViewModelLocator that the running app holds in its
    /// resources ("Locator"); before the app has one, a locator of its own.
    /// </summary>
    public static class Utils
    {
        private static ViewModelLocator _locator;

        public static ViewModelLocator Locator
        {
            get
            {
                object locator;
                if (Application.Current != null && Application.Current.Resources.TryGetValue("Locator", out locator))
                    return (ViewModelLocator)locator;
                if (_locator == null)
                    _locator = new ViewModelLocator();
                return _locator;
            }
        }
    }
}
