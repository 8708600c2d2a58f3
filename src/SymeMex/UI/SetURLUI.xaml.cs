/*
 * A settings page that loads the URL settings when built and sends the back button and the OK
 * button through one handler. That handler asks whether to save unsaved changes before leaving the
 * page.
 */
namespace SymeMex.UI {
    using System;
    using SymeMex.Models;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SetURLUI : Base {

        public SetURLUI() {
            this.InitializeComponent();
			NavigationPage.SetBackButtonTitle(this, "Set URL");
			EnableBackButtonOverride = true;
			CustomBackButtonAction = HandleBackNav;

			Locator.SetURL.Load();
			// Cleared after Load so that the save prompt reflects only edits made on this page.
			Locator.SetURL.IsDirty = false;
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			UpdateMargins(layout.HeightRequest);
			// Margin is set only when it differs, which avoids starting another layout pass from
			// within OnSizeAllocated.
			if (layout.Margin != PageMargin)
			{
				layout.Margin = PageMargin;
			}
		}

		protected void OK_Click(object sender, EventArgs e)
		{
			HandleBackNav();
		}

		public void HandleBackNav()
		{
			if (Locator.SetURL.IsDirty)
			{
				MessageBox.ShowMessageWithYesNo("Save Changes?", () =>
				{
					// A failed Save keeps the page open. A successful one leaves after the message
					// is dismissed, and answering No leaves without saving.
					if(Locator.SetURL.Save())
						MessageBox.ShowMessage(SymeMex.Localisation.Resources.SetURLUpdateMessage, async () => await Navigation.PopAsync());
				}, async() => await Navigation.PopAsync());
			}
			else
			{
				Navigation.PopAsync();	
			}
		}

		protected void OnExportAllButtonClicked(object sender, EventArgs e)
		{
			GoToScreen(Screen.SupportUpload);
		}
    }
}
