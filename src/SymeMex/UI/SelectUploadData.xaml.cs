/*
 * Page where the user chooses data to upload, driving the shared Locator.UploadViewModel. Building
 * the page marks all files selected. Cancel cancels the upload and closes the modal. Next goes
 * ahead only if the view model reports a valid selection: it records DataSelected, closes the
 * modal, then runs the optional Dismiss callback.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeMex.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectUploadData : Base
    {
        public SelectUploadData()
        {
            InitializeComponent();

            // since we are already here, tell upload VM to prepare for selections
            Locator.UploadViewModel.AllFilesSelected = true;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            base.UpdateMargins(height - 50);
            layout.Margin = PageMargin;
        }

        protected async void OnCancelButtonClicked(object sender, EventArgs e)
        {
            Locator.UploadViewModel.CancelUpload();
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
        }
        public Action Dismiss { get; set; }
        protected async void OnNextButtonClicked(object sender, EventArgs e)
        {
            // Without a valid selection the page stays open and shows an alert instead.
            if (Locator.UploadViewModel.SelectionOK)
            {
                Locator.UploadViewModel.UploadStatus = SupportUploadShared.UploadStatus.DataSelected;
                await Navigation.PopModalAsync();
                // Runs only after the modal pop has finished, and is skipped when Dismiss is null.
                Dismiss?.Invoke();
            }
            else
                await DisplayAlert("Invalid", "Please select some data to upload.", "OK");
        }

    }
}
