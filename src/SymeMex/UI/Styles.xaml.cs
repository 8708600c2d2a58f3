/*
 * Resource dictionary backed by compiled XAML, populated when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeMex.UI
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Styles : ResourceDictionary
	{
		public Styles ()
		{
			// Loads the XAML-declared resources into this dictionary.
			InitializeComponent();
		}
	}
}
