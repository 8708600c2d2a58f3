/*
 * Drives an upload through a chain of modal pages, with all upload state held on the shared
 * Locator.UploadViewModel. Start checks file permission and then shows a data-selection popup.
 * Dismissing it opens a reference-number popup only when the status is DataSelected, and
 * dismissing that popup starts the upload task. The page also resets the prompt on appearing when
 * nothing has started, and clears a finished or failed upload when it is left.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeMex.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowUploadStatus : Base
    {
        public ShowUploadStatus()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Margins are recomputed on every size change from the layout's requested height less
            // 50; the margin is reassigned only when it differs from PageMargin.
            UpdateMargins(layout.HeightRequest - 50);
            if (layout.Margin != PageMargin)
            {
                layout.Margin = PageMargin;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // On iOS versions below 13, a RefNoOK status found when the page appears starts the
            // upload from here.
            if(Locator.UploadViewModel.UploadStatus == SupportUploadShared.UploadStatus.UploadNotStarted)
            {
                Locator.UploadViewModel.UploadPercent = "Tap 'Start' to begin";
            }
            else if (Locator.UploadViewModel.UploadStatus == SupportUploadShared.UploadStatus.RefNoOK && Device.RuntimePlatform == Device.iOS && AppData.OSVersion < 13)
            {
                StartUploadUI();
            }
        }

        public void EnterRefNoUI()
        {
            // Any status other than DataSelected ends the chain here, and no reference-number
            // popup opens.
            if(Locator.UploadViewModel.UploadStatus == SupportUploadShared.UploadStatus.DataSelected)
            {
                EnterRefNumber popup = new EnterRefNumber();
                popup.Dismiss += StartUploadUI;
                Navigation.PushModalAsync(popup);
            }
        }

        public void StartUploadUI()
        {
            Locator.UploadViewModel.StartUploadTask();
        }

        protected override void OnDisappearing()
        {
            // Only a finished or failed upload is reset, and only then is its temporary file
            // removed and its path cleared, so leaving the page mid-upload keeps its status and data.
            if(Locator.UploadViewModel.UploadStatus == SupportUploadShared.UploadStatus.UploadCompleted || Locator.UploadViewModel.UploadStatus == SupportUploadShared.UploadStatus.UploadFailed)
            {
                Locator.UploadViewModel.UploadStatus = SupportUploadShared.UploadStatus.UploadNotStarted;
                Locator.UploadViewModel.RemoveUploadFile();
                Locator.UploadViewModel.UploadFilePath = string.Empty;
            }
        }

        void OnCancelButtonClicked(object sender, EventArgs e)
        {
            Locator.UploadViewModel.CancelUpload();
        }

        async void OnStartButtonClicked(object sender, EventArgs e)
        {
            // Without file permission the button does nothing.
            if (await Permissions.HasFilePermission())
            {
                SelectUploadData popup = new SelectUploadData();
                popup.Dismiss += EnterRefNoUI;
                await Navigation.PushModalAsync(popup);
            }
        }

        void OnCompleteButtonClicked(object sender, EventArgs e)
        {
            // Unlike OnDisappearing, this resets only the status and the prompt, leaving the
            // upload file and its path in place.
            Locator.UploadViewModel.UploadStatus = SupportUploadShared.UploadStatus.UploadNotStarted;
            Locator.UploadViewModel.UploadPercent = "Tap 'Start' to begin";
        }
    }
}
