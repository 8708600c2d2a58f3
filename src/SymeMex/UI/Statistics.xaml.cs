/*
 * Builds the statistics page entirely in code and binds it to the Stats view model that the
 * "Locator" resource exposes. The top bar holds a back image and a summary switch. Below it, one
 * grid stacks the save button, the delete-after row, the per-entry statistics grid, the date range
 * row and the summary grid. The detail parts show only while ShowSummary is false and the summary
 * parts only while it is true. The constructor builds the controls first, then loads the view
 * model, then hooks its date callback so the pickers can be re-synced.
 */
using System;
using System.IO;

using SymeMex.Models;

using UsingResxLocalization;
using Xamarin.Forms;
using Xamarin.Forms.DataGrid;
using Xamarin.Forms.Xaml;

namespace SymeMex.UI
{
    public partial class StatsUI : Base
    {
        /// <summary>
        /// Each control field is assigned while InitializeComponent builds the page, or looked up
        /// by name in __InitComponentRuntime.
        /// </summary>
        private StackLayout barStatsControls;
        private Image buttonSurveys;
        private Switch buttonSummary;
        private StackLayout buttonSaveStats;
        private Switch DeleteStats;
        private Entry txtDeleteDays;
        private DataGrid StatisticsData;
        private DataGridColumn colDate;
        private DataGridColumn colSurvey;
        private DataGridColumn colUser;
        private DataGridColumn colType;
        private StackLayout grdSummaryDates;
        private Label textviewSummary1;
        private DatePicker datePickerFrom;
        private Label textviewSummary2;
        private DatePicker datePickerTo;
        private DataGrid SummaryData;
        private DataGridColumn colSummarySurvey;
        private DataGridColumn colSummaryUser;
        private DataGridColumn colCompleted;
        private DataGridColumn colUploaded;

        public StatsUI()
        {
            InitializeComponent();
            // Load runs only after InitializeComponent has created the controls and set up their
            // bindings.
            Locator.Stats.Load();
            // The view model resets a reversed date itself; the pickers are put back in step here.
            Locator.Stats.UpdateDateLimits = (s, e) =>
            {
                // Copies the view model's current dates straight into both pickers whenever the
                // view model invokes this callback.
                datePickerFrom.Date = Locator.Stats.DateFrom;
                datePickerTo.Date = Locator.Stats.DateTo;
            };
        }

        private void OnSurveyButtonClicked(object sender, EventArgs e)
        {
            // PopScreen comes from Base; tapping the back image is the only way this page calls
            // it.
            PopScreen();
        }

        private void OnSaveButtonClicked(object sender, EventArgs e)
        {
            // Saving is handed off completely to the static StatsExport.SaveStats; nothing on the
            // page is passed in.
            StatsExport.SaveStats();
        }

        /// <summary>
        /// The order matters here, because the grid columns later cast "GridHeaderLabel" and
        /// "GridLeftTemplate" out of Resources. Both must be added before the columns are built, or
        /// the cast fails. The "GridLeftTemplate" key holds the template from CreateCellTemplate.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.MergedWith = typeof(Styles);

            var labelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = View.MarginProperty,
                        Value = new Thickness(12, 0, 0, 0)
                    },
                    new Setter
                    {
                        Property = Label.FontSizeProperty,
                        Value = new OnIdiom<double>
                        {
                            Phone = 14,
                            Tablet = 18,
                        }
                    },
                    new Setter
                    {
                        Property = Label.HorizontalTextAlignmentProperty,
                        Value = TextAlignment.Start
                    },
                    new Setter
                    {
                        Property = View.HorizontalOptionsProperty,
                        Value = LayoutOptions.Start
                    },
                    new Setter
                    {
                        Property = View.VerticalOptionsProperty,
                        Value = LayoutOptions.Center
                    },

                }
            };
            Resources.Add("GridHeaderLabel", labelStyle);

            DataTemplate leftTemplate = new DataTemplate(() =>
            {
                Grid grid = new Grid();
                grid.Margin = new Thickness(12, 0, 0, 0);


                Image img = new Image();
                img.HorizontalOptions = LayoutOptions.StartAndExpand;
                img.VerticalOptions = LayoutOptions.Center;
                img.WidthRequest = 15;
                img.HeightRequest = 15;

                img.SetBinding(Image.SourceProperty, "ArrowIcon");

                grid.Children.Add(img);


                return grid;
            });
            Resources.Add("GridLeftTemplate", CreateCellTemplate());

            this.SetBinding(BindingContextProperty, new Binding { Source = FindStaticResource("Locator"), Path = "Stats" });

            this.BackgroundColor = (Color)Application.Current.Resources["snapDarkGrey"];
            this.Title = "Statistics";
            this.Resources = Resources;

            barStatsControls = new StackLayout();
            barStatsControls.Orientation = StackOrientation.Horizontal;

            barStatsControls.BackgroundColor = (Color)Application.Current.Resources["snapDarkGrey"];
            barStatsControls.Margin = new Thickness(0);
            barStatsControls.Spacing = 0;

            barStatsControls.HeightRequest = new OnPlatform<double>
            {
                iOS = 44,
                Android = 56
            };

            buttonSurveys = new Image();
            buttonSurveys.HorizontalOptions = LayoutOptions.StartAndExpand;

            buttonSurveys.Source = "IconBack.png";

            buttonSurveys.Margin = new OnPlatform<Thickness>
            {
                iOS = new Thickness(13.0, 2.0, 0.0, 0.0),
                Android = new Thickness(25.0, 0.0, 0.0, 0.0)
            };

            buttonSurveys.HeightRequest = new OnPlatform<double>
            {
                iOS = 13.0,
                Android = 16.0
            };
            buttonSurveys.WidthRequest = new OnPlatform<double>
            {
                iOS = 13.0,
                Android = 16.0
            };

            var surveyTapped = new TapGestureRecognizer();
            surveyTapped.Tapped += OnSurveyButtonClicked;
            buttonSurveys.GestureRecognizers.Add(surveyTapped);

            barStatsControls.Children.Add(buttonSurveys);



            StackLayout DivBar2 = new StackLayout();
            DivBar2.Orientation = StackOrientation.Horizontal;
            DivBar2.HorizontalOptions = LayoutOptions.End;


            Label switchLabel = new Label()
            {
                Text = LocalizationResourceManager.Current["StatsLabelShowSummary"].ToString(),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                MinimumHeightRequest = 40,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
            };
            switchLabel.TextColor = (Color)Application.Current.Resources["textColorLight"];
            switchLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

            DivBar2.Children.Add(switchLabel);

            buttonSummary = new Switch() { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center, MinimumHeightRequest = 40, Margin = new Thickness(0, 7, 10, 0) };
            buttonSummary.OnColor = (Color)Application.Current.Resources["snapGreen"];

            buttonSummary.SetBinding(Switch.IsToggledProperty, new Binding { Path = "ShowSummary", Mode = BindingMode.TwoWay });
            DivBar2.Children.Add(buttonSummary);

            barStatsControls.Children.Add(DivBar2);



            Grid grdContents1 = new Grid();
            grdContents1.Margin = new Thickness(0);
            grdContents1.BackgroundColor = (OnIdiom<Color>)Application.Current.Resources["ContentPageBackground"];
            grdContents1.VerticalOptions = LayoutOptions.FillAndExpand;



            buttonSaveStats = new StackLayout();
            buttonSaveStats.Orientation = StackOrientation.Horizontal;
            buttonSaveStats.Margin = new Thickness(0, 20, 20, 0);
            buttonSaveStats.VerticalOptions = LayoutOptions.Start;
            buttonSaveStats.HorizontalOptions = LayoutOptions.EndAndExpand;

            var saveTapped = new TapGestureRecognizer();
            saveTapped.Tapped += OnSaveButtonClicked;
            buttonSaveStats.GestureRecognizers.Add(saveTapped);

            Image saveButton = new Image();
            saveButton.VerticalOptions = LayoutOptions.Center;
            saveButton.Source = "SaveIcon.png";
            saveButton.HeightRequest = 20;
            saveButton.WidthRequest = 20;
            buttonSaveStats.Children.Add(saveButton);

            Label saveLabel = new Label();
            saveLabel.VerticalOptions = LayoutOptions.Center;
            saveLabel.Text = "Save";
            buttonSaveStats.Children.Add(saveLabel);

            grdContents1.Children.Add(buttonSaveStats);



            StackLayout deleteStatsRow = new StackLayout();
            deleteStatsRow.Orientation = StackOrientation.Horizontal;
            deleteStatsRow.Margin = new Thickness(10, 10, 0, 0);
            deleteStatsRow.HorizontalOptions = LayoutOptions.Start;
            deleteStatsRow.VerticalOptions = LayoutOptions.Start;
            deleteStatsRow.SetBinding(VisualElement.IsVisibleProperty, new Binding { Path = "ShowSummary", Converter = (IValueConverter)FindStaticResource("InvertBoolConverter") });

            DeleteStats = new Switch() { HorizontalOptions = LayoutOptions.End };
            DeleteStats.SetBinding(Switch.IsToggledProperty, new Binding { Mode = BindingMode.TwoWay, Path = "DoDeleteAfter" });
            deleteStatsRow.Children.Add(DeleteStats);

            Label deleteStatsLbl = new Label()
            {
                Text = LocalizationResourceManager.Current["StatsLabelDeleteAfter"].ToString(),
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.Start,
            };

            deleteStatsLbl.SetBinding(VisualElement.IsEnabledProperty, new Binding { Path = "DoDeleteAfter" });

            deleteStatsLbl.Triggers.Add(new Trigger(typeof(Label))
            {
                Property = VisualElement.IsEnabledProperty,
                Value = "False",
                Setters =
                {
                    new Setter { Property = VisualElement.OpacityProperty, Value = 0.6 }
                }
            });

            deleteStatsRow.Children.Add(deleteStatsLbl);

            txtDeleteDays = new Entry()
            {
                MinimumWidthRequest = 40,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,

                HorizontalTextAlignment = TextAlignment.End,
                Keyboard = Keyboard.Numeric,
            };
            txtDeleteDays.SetBinding(Entry.TextProperty, new Binding { Mode = BindingMode.TwoWay, Path = "DeleteAfterDays" });

            txtDeleteDays.Triggers.Add(new Trigger(typeof(Entry))
            {
                Property = VisualElement.IsEnabledProperty,
                Value = "False",
                Setters =
                {
                    new Setter { Property = VisualElement.OpacityProperty, Value = 0.6 }
                }
            });

            txtDeleteDays.SetBinding(Entry.IsEnabledProperty, new Binding { Path = "DoDeleteAfter" });

            var txtDayChanged = new EventTrigger { Event = "TextChanged" };
            txtDayChanged.Actions.Add(new DeleteDaysTriggerAction());
            txtDeleteDays.Triggers.Add(txtDayChanged);


            deleteStatsRow.Children.Add(txtDeleteDays);

            Label daysLbl = new Label()
            {
                Text = LocalizationResourceManager.Current["StatsLabelDeleteDays"].ToString(),
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.Start,
            };
            daysLbl.SetBinding(VisualElement.IsEnabledProperty, new Binding { Path = "DoDeleteAfter" });

            daysLbl.Triggers.Add(new Trigger(typeof(Label))
            {
                Property = VisualElement.IsEnabledProperty,
                Value = "False",
                Setters =
                {
                    new Setter { Property = VisualElement.OpacityProperty, Value = 0.6 }
                }
            });
            deleteStatsRow.Children.Add(daysLbl);

            grdContents1.Children.Add(deleteStatsRow);

            StatisticsData = new DataGrid();
            StatisticsData.RowHeight = 50;
            StatisticsData.ColumnSpacing = 5;
            StatisticsData.HeaderTextColor = (Color)Resources["textColorDark"];
            StatisticsData.SetBinding(VisualElement.IsVisibleProperty, new Binding { Path = "ShowSummary", Converter = (IValueConverter)FindStaticResource("InvertBoolConverter") });

            StatisticsData.HeaderBordersVisible = false;
            StatisticsData.BorderThickness = 0;
            StatisticsData.BorderColor = Color.Transparent;
            StatisticsData.HeaderHeight = 50;
            StatisticsData.SelectionEnabled = false;
            StatisticsData.SetBinding(DataGrid.ItemsSourceProperty, new Binding { Path = "StatsViewList" });
            StatisticsData.HorizontalOptions = LayoutOptions.FillAndExpand;
            StatisticsData.Margin = new Thickness(0, 60, 0, 0);
            StatisticsData.VerticalOptions = LayoutOptions.FillAndExpand;

            colDate = new DataGridColumn
            {
                PropertyName = "DateString",
                Title = "Date",
                HeaderLabelStyle = (Style)Resources["GridHeaderLabel"],
                CellTemplate = (DataTemplate)Resources["GridLeftTemplate"],
                Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("3*")
            };
            this.StatisticsData.Columns.Add(colDate);

            colSurvey = new DataGridColumn
            {
                PropertyName = "SurveyName",
                Title = "Survey",
                HeaderLabelStyle = (Style)Resources["GridHeaderLabel"],
                CellTemplate = (DataTemplate)Resources["GridLeftTemplate"],
                Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("3*")
            };
            this.StatisticsData.Columns.Add(colSurvey);

            colUser = new DataGridColumn
            {
                PropertyName = "User",
                Title = "User",
                HeaderLabelStyle = (Style)Resources["GridHeaderLabel"],
                CellTemplate = (DataTemplate)Resources["GridLeftTemplate"],
                Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("2*")
            };

            this.StatisticsData.Columns.Add(colUser);
            colType = new DataGridColumn
            {
                PropertyName = "Type",
                Title = "Type",
                HeaderLabelStyle = (Style)Resources["GridHeaderLabel"],
                CellTemplate = (DataTemplate)Resources["GridLeftTemplate"],
                Width = Device.Idiom == TargetIdiom.Phone ? new GridLength(90) : new GridLength(120),
            };
            this.StatisticsData.Columns.Add(colType);

            this.StatisticsData.RowsBackgroundColorPalette = new PaletteCollection
    {
        Color.FromRgb(242, 246, 247),
        Color.White
    };

            this.StatisticsData.RowsTextColorPalette = new PaletteCollection
    {
        Color.FromRgb(49, 73, 79)
    };

            grdContents1.Children.Add(StatisticsData);




            grdSummaryDates = new StackLayout();
            grdSummaryDates.Orientation = StackOrientation.Horizontal;
            grdSummaryDates.MinimumHeightRequest = 40;
            grdSummaryDates.Margin = new Thickness(0, 8, 0, 0);
            grdSummaryDates.HorizontalOptions = LayoutOptions.Start;
            grdSummaryDates.VerticalOptions = LayoutOptions.Start;
            grdSummaryDates.SetBinding(VisualElement.IsVisibleProperty, "ShowSummary");

            this.textviewSummary1 = new Label
            {
                Text = LocalizationResourceManager.Current["StatsLabelFrom"].ToString(),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                MinimumHeightRequest = 25,
                Margin = new Thickness(10, 7, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Start
            };

            grdSummaryDates.Children.Add(textviewSummary1);

            this.datePickerFrom = new DatePicker
            {
                BackgroundColor = Color.Transparent,
                Format = "dd MMM",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(DatePicker)),
                MinimumWidthRequest = 80,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, 0, 0, 0)
            };

            this.datePickerFrom.SetBinding(DatePicker.DateProperty, "DateFrom");
            datePickerFrom.SetDynamicResource(DatePicker.TextColorProperty, "snapBlue");

            grdSummaryDates.Children.Add(datePickerFrom);

            this.textviewSummary2 = new Label
            {
                Text = LocalizationResourceManager.Current["StatsLabelTo"].ToString(),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                MinimumHeightRequest = 40,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, 7, 0, 0),
                VerticalTextAlignment = TextAlignment.Start
            };




            grdSummaryDates.Children.Add(textviewSummary2);

            this.datePickerTo = new DatePicker
            {
                BackgroundColor = Color.Transparent,
                Format = "dd MMM",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(DatePicker)),
                MinimumWidthRequest = 80,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, 0, 0, 0)
            };

            this.datePickerTo.SetBinding(DatePicker.DateProperty, "DateTo");
            datePickerTo.SetDynamicResource(DatePicker.TextColorProperty, "snapBlue");

            grdSummaryDates.Children.Add(datePickerTo);

            grdContents1.Children.Add(grdSummaryDates);


            SummaryData = new DataGrid();
            SummaryData.RowHeight = 50;
            SummaryData.ColumnSpacing = 5;
            SummaryData.HeaderTextColor = (Color)Resources["textColorDark"];
            SummaryData.SetBinding(VisualElement.IsVisibleProperty, new Binding { Path = "ShowSummary" });

            SummaryData.HeaderBordersVisible = false;
            SummaryData.BorderThickness = 0;
            SummaryData.BorderColor = Color.Transparent;
            SummaryData.HeaderHeight = 50;
            SummaryData.SelectionEnabled = false;
            SummaryData.SetBinding(DataGrid.ItemsSourceProperty, new Binding { Path = "SummaryViewList" });
            SummaryData.HorizontalOptions = LayoutOptions.FillAndExpand;
            SummaryData.Margin = new Thickness(0, 60, 0, 0);
            SummaryData.VerticalOptions = LayoutOptions.FillAndExpand;

            colSummarySurvey = new DataGridColumn
            {
                PropertyName = "SurveyName",
                Title = "Survey",
                HeaderLabelStyle = (Style)Resources["GridHeaderLabel"],
                CellTemplate = (DataTemplate)Resources["GridLeftTemplate"],
                Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("3*")
            };
            this.SummaryData.Columns.Add(colSummarySurvey);

            colSummaryUser = new DataGridColumn
            {
                PropertyName = "User",
                Title = "User",
                HeaderLabelStyle = (Style)Resources["GridHeaderLabel"],
                CellTemplate = (DataTemplate)Resources["GridLeftTemplate"],
                Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("2*")
            };
            this.SummaryData.Columns.Add(colSummaryUser);


            colCompleted = new DataGridColumn
            {
                PropertyName = "Completed",
                HeaderLabelStyle = (Style)Resources["GridHeaderLabel"],
                Title = "Complete",
                Width = Device.Idiom == TargetIdiom.Phone ? new GridLength(90) : new GridLength(120)
            };
            this.SummaryData.Columns.Add(colCompleted);
            colUploaded = new DataGridColumn
            {
                PropertyName = "Uploaded",
                HeaderLabelStyle = (Style)Resources["GridHeaderLabel"],
                Title = "Uploaded",
                Width = Device.Idiom == TargetIdiom.Phone ? new GridLength(90) : new GridLength(120)
            };
            this.SummaryData.Columns.Add(colUploaded);


            this.SummaryData.RowsBackgroundColorPalette = new PaletteCollection
    {
        Color.FromRgb(242, 246, 247),
        Color.White
    };

            this.SummaryData.RowsTextColorPalette = new PaletteCollection
    {
        Color.FromRgb(49, 73, 79)
    };

            grdContents1.Children.Add(SummaryData);


            StackLayout surveysStatsPage = new StackLayout();
            surveysStatsPage.Orientation = StackOrientation.Vertical;
            surveysStatsPage.Spacing = 0;

            surveysStatsPage.Children.Add(barStatsControls);

            surveysStatsPage.Children.Add(grdContents1);

            this.Content = surveysStatsPage;

        }

        private object FindStaticResource(string key)
        {
            // The page's own Resources are checked first. If the key is missing there, the
            // Application indexer is used, and it throws KeyNotFoundException for an unknown key.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources[key];
        }

        private void __InitComponentRuntime() 
        {
        		// LoadFromXaml must run first, because the named elements below only exist in the
        		// page's name scope once the markup is loaded.
        		global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::SymeMex.UI.StatsUI));
					// Each FindByName fetches the element with that name as the given type, and
					// stores it in the field of the same name.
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
            // The lambda runs once for each cell, so every cell gets its own Label and
            // ContentView.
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
                // A Binding with no path binds the label's text to whatever the cell's binding
                // context is, rather than to a property of it.
                label.SetBinding(Label.TextProperty, new Binding());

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
            // A value counts only if it is a Color. A non-Color value under this key in the page's
            // resources falls through to the application lookup.
            if (Resources != null && Resources.TryGetValue(key, out value) && value is Color)
                return (Color)value;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value) && value is Color)
                return (Color)value;
            // Color.Default is returned when neither dictionary holds a Color for the key. Unlike
            // FindStaticResource, this lookup never throws for a missing key.
            return Color.Default;
        }

    }
}
