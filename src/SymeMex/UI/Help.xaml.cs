/*
 * Help page: FolderHelper.GetHtmlFile returns the help HTML and, through its out parameter, the
 * base URI, and both go to helpView so that relative references resolve against that base.
 */
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using SolvaTix;
using SnapXForms.UI;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeMex.UI
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HelpUI : Base
	{
		public HelpUI()
		{
			InitializeComponent();
		
			var baseUri = "";
			var help = FolderHelper.GetHtmlFile("Help", "help", out baseUri);

			helpView.Source = new HtmlWebViewSource() { Html = help, BaseUrl = baseUri };
		}
	}
}
