using System;
using SupportUploadShared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeMex.UI {
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnterRefNumber : SymeMex.UI.Base {
        
        public EnterRefNumber() {
            this.InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            base.UpdateMargins(layout.HeightRequest);
            layout.Margin = PageMargin; 
        }

        protected override void OnAppearing()
        {
            Locator.UploadViewModel.RefNumber = string.Empty;
        }

        private async void OnCancelButtonClicked(object sender, EventArgs e)
        {
            Locator.UploadViewModel.CancelUpload();
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        public Action Dismiss { get; set; }

        private async void OnUploadButtonClicked(object sender, EventArgs e)
        {
            SupportUploadShared.ServerErrorCode error;
            if (!Locator.UploadViewModel.IsRefNoValid(out error))
            {
                if (error == SupportUploadShared.ServerErrorCode.RefNoUsed)
                {
                    await this.DisplayAlert(SymeMex.Localisation.Resources.SubmitLogDialogTitle, SymeMex.Localisation.Resources.SubmitLogDialogRefNoUsed, SymeMex.Localisation.Resources.SubmitLogDialogOKButton);
                }
                else if (error == SupportUploadShared.ServerErrorCode.RefNoInvalid)
                {
                    await this.DisplayAlert(SymeMex.Localisation.Resources.SubmitLogDialogTitle, SymeMex.Localisation.Resources.SubmitLogDialogWrongRefNumber, SymeMex.Localisation.Resources.SubmitLogDialogOKButton);
                }
                else if (error == SupportUploadShared.ServerErrorCode.ConnectionError)
                {
                    await this.DisplayAlert(SymeMex.Localisation.Resources.SubmitLogDialogTitle, SymeMex.Localisation.Resources.SubmitLogDialogNoConnection, SymeMex.Localisation.Resources.SubmitLogDialogOKButton);
                }
                else
                {
                    await this.DisplayAlert(SymeMex.Localisation.Resources.SubmitLogDialogTitle, SymeMex.Localisation.Resources.SubmitLogDialogUnknownError, SymeMex.Localisation.Resources.SubmitLogDialogOKButton);
                }

                Locator.UploadViewModel.RefNumber = string.Empty;
            }
            else
            {
                Locator.UploadViewModel.UploadStatus = SupportUploadShared.UploadStatus.RefNoOK;
                if (Device.RuntimePlatform != "iOS" || AppData.OSVersion >= 13)
                {
                    this.Dismiss?.Invoke();
                }
                await this.Navigation.PopModalAsync();
            }
        }
    }
}
