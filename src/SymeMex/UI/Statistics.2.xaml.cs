using SymeMex.DataServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.DataGrid;

namespace SymeMex.UI
{
	public partial class StatsUI : Base
	{
        private void __InitComponentRuntime() 
        {
        		// LoadFromXaml must run first: FindByName only finds elements once the XAML has
        		// built the name scope. A name missing from the XAML leaves its field null.
        		global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::SymeMex.UI.StatsUI));
					barStatsControls = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "barStatsControls");
					buttonSurveys = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "buttonSurveys");
					buttonSummary = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Switch>(this, "buttonSummary");
					buttonSaveStats = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "buttonSaveStats");
					DeleteStats = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Switch>(this, "DeleteStats");
					txtDeleteDays = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "txtDeleteDays");
					StatisticsData = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.DataGrid.DataGrid>(this, "StatisticsData");
					colDate = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.DataGrid.DataGridColumn>(this, "colDate");
					colSurvey = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.DataGrid.DataGridColumn>(this, "colSurvey");
					colUser = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.DataGrid.DataGridColumn>(this, "colUser");
					colType = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.DataGrid.DataGridColumn>(this, "colType");
					grdSummaryDates = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "grdSummaryDates");
					textviewSummary1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "textviewSummary1");
					datePickerFrom = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.DatePicker>(this, "datePickerFrom");
					textviewSummary2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "textviewSummary2");
					datePickerTo = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.DatePicker>(this, "datePickerTo");
					SummaryData = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.DataGrid.DataGrid>(this, "SummaryData");
					colSummarySurvey = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.DataGrid.DataGridColumn>(this, "colSummarySurvey");
					colSummaryUser = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.DataGrid.DataGridColumn>(this, "colSummaryUser");
					colCompleted = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.DataGrid.DataGridColumn>(this, "colCompleted");
					colUploaded = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.DataGrid.DataGridColumn>(this, "colUploaded");
        }

        private DataTemplate CreateCellTemplate()
        {
            // The factory runs once per cell, so every cell gets its own Label and ContentView;
            // sharing one instance across cells would not work.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Margin = new Thickness(12d, 0d, 0d, 0d),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = FindColorResource("textColorDark"),
                    FontSize = new OnIdiom<double> { Tablet = 18d, Phone = 12d }
                };
                // A Binding with no path binds to the whole BindingContext, so each cell shows the
                // value the grid hands it, not a property of it.
                label.SetBinding(Label.TextProperty, new Binding());

                // The ContentView fills the cell while the label stays left-aligned and vertically
                // centred inside it, 12 units in from the left edge.
                return new ContentView
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    Content = label
                };
            });
        }

        private Color FindColorResource(string key)
        {
            object value;
            // The page's own resources are searched before the application's, so a page-level
            // "textColorDark" overrides an app-wide one. A key that exists but holds a non-Color
            // value is skipped, not cast.
            if (Resources != null && Resources.TryGetValue(key, out value) && value is Color)
                return (Color)value;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value) && value is Color)
                return (Color)value;
            // With no Color under the key at either level, Color.Default is returned, leaving the
            // label at the platform's default text colour rather than throwing.
            return Color.Default;
        }
	}
}
