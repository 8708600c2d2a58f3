/*
 * Configures a master-detail page whose master pane shows as a popover, with swipe-open disabled
 * and no navigation bar.
 */
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;

namespace SymeMex.UI
{
    public partial class RootUI : MasterDetailPage
    {
        public RootUI() 
        {
            // Loads the XAML first, so the settings below override its values.
            InitializeComponent();

            IsGestureEnabled = false;
            MasterBehavior = MasterBehavior.Popover;

            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
