// Stand-in for the Xamarin.Forms.DataGrid package (not served by NuGet): a view holding its columns and
// items; the phone prints the header (Columns' Title) and GetRows() (each item's PropertyName values).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Xamarin.Forms.DataGrid
{
    public interface IColorProvider
    {
        Color GetColor(int rowIndex, object item);
    }

    public sealed class PaletteCollection : List<Color>, IColorProvider
    {
        public Color GetColor(int rowIndex, object item) => Count > 0 ? this[rowIndex % Count] : Color.Default;
    }

    public class DataGridColumn : BindableObject
    {
        public string Title { get; set; }

        public string PropertyName { get; set; }

        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);

        public Style HeaderLabelStyle { get; set; }

        public DataTemplate CellTemplate { get; set; }
    }

    public class DataGrid : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(DataGrid), null);

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Columns and the settings below are plain properties here, so data bindings cannot target
        /// them, unlike the package, where they are bindable properties.
        /// </summary>
        public List<DataGridColumn> Columns { get; } = new List<DataGridColumn>();

        public int RowHeight { get; set; } = 40;

        public int HeaderHeight { get; set; } = 40;

        public double ColumnSpacing { get; set; }

        public Color HeaderTextColor { get; set; } = Color.Black;

        public bool HeaderBordersVisible { get; set; } = true;

        public Thickness BorderThickness { get; set; } = new Thickness(1);

        public Color BorderColor { get; set; } = Color.Black;

        public bool SelectionEnabled { get; set; } = true;

        public IColorProvider RowsBackgroundColorPalette { get; set; }

        public IColorProvider RowsTextColorPalette { get; set; }

        /// <summary>The cells' text, one array per item, in column order.</summary>
        public IList<string[]> GetRows()
        {
            var rows = new List<string[]>();
            if (ItemsSource == null)
            {
                return rows;
            }
            foreach (var item in ItemsSource)
            {
                rows.Add(Columns.Select(c => item?.GetType().GetProperty(c.PropertyName ?? string.Empty)?.GetValue(item)?.ToString() ?? string.Empty).ToArray());
            }
            return rows;
        }
    }
}
