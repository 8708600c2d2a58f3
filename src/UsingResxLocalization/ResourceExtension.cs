using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UsingResxLocalization
{
    /// <summary>
    /// XAML text from the app's resources: {l:Resource Text=Name} or {l:Resource Name}. An
    /// unknown name shows the name itself.
    /// </summary>
    [ContentProperty("Text")]
    public class ResourceExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return string.Empty;
            return LocalizationResourceManager.Current[Text];
        }
    }
}
