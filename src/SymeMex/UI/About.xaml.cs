/*
 * Loads the about page's HTML into a web view and opens any http link outside the app instead of
 * inside the view.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeMex.UI
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutUI : Base
	{
		public AboutUI()
		{
			InitializeComponent();
			string page = Locator.About.AboutPage();

			aboutView.Navigating += (s, e) =>
			{
				if (e.Url.StartsWith("http"))
				{
					try
					{
						Device.OpenUri(new System.Uri(e.Url));
					}
					catch (Exception ex)
					{
						DrabeTor.Error("Exception on About Page", ex);
					}

					// Cancelling even when opening fails keeps the view on the about page.
					e.Cancel = true;
				}
			};

			aboutView.Source = new HtmlWebViewSource { Html = page };
		}
	}
}
