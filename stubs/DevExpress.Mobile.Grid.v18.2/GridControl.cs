// Stand-in for DevExpress.Mobile.DataGrid.GridControl: rows are the ItemsSource items, cells their properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid
{
    [ContentProperty(nameof(Columns))]
    public class GridControl : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(GridControl), null,
            propertyChanged: (b, o, n) => ((GridControl)b).OnItemsSourceChanged(o as INotifyCollectionChanged, n as INotifyCollectionChanged));

        public static readonly BindableProperty LoadMoreCommandProperty = BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(GridControl), null);

        readonly List<object> rows = new List<object>();

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public ICommand LoadMoreCommand
        {
            get { return (ICommand)GetValue(LoadMoreCommandProperty); }
            set { SetValue(LoadMoreCommandProperty, value); }
        }

        public List<GridColumn> Columns { get; } = new List<GridColumn>();
        public bool IsReadOnly { get; set; }
        public int RowHeight { get; set; }
        public bool AllowGroup { get; set; }
        public bool IsLoadMoreEnabled { get; set; }
        public bool ColumnsAutoWidth { get; set; } = true;
        public Thickness Padding { get; set; }

        public event EventHandler<RowTapEventArgs> RowTap;

        public int RowCount => rows.Count;

        int selectedRowHandle = -1;

        // Selecting a handle selects that row's data object; a handle with no row clears the selection.
        public int SelectedRowHandle
        {
            get { return selectedRowHandle; }
            set
            {
                selectedRowHandle = value >= 0 && value < rows.Count ? value : -1;
                SelectedDataObject = selectedRowHandle < 0 ? null : rows[selectedRowHandle];
            }
        }

        public object SelectedDataObject { get; private set; }

        public RowData GetRow(int rowHandle) => rowHandle >= 0 && rowHandle < rows.Count ? new RowData(rows[rowHandle]) : null;

        // The value shown in a cell: the row item's property named by the column's FieldName.
        public object GetCellValue(int rowHandle, string fieldName)
        {
            var item = GetRow(rowHandle)?.DataObject;
            return item?.GetType().GetProperty(fieldName)?.GetValue(item);
        }

        // User input: a tap on a cell selects its row and raises RowTap.
        public void TapCell(int rowHandle, string fieldName)
        {
            if (rowHandle < 0 || rowHandle >= rows.Count)
                throw new ArgumentOutOfRangeException(nameof(rowHandle), "No row " + rowHandle);
            if (!Columns.Exists(c => c.FieldName == fieldName))
                throw new ArgumentException("No column " + fieldName, nameof(fieldName));
            SelectedRowHandle = rowHandle;
            RowTap?.Invoke(this, new RowTapEventArgs(rowHandle, fieldName));
        }

        // User input: scrolling to the end asks for more rows; returns whether the command ran.
        public bool LoadMore()
        {
            var command = LoadMoreCommand;
            if (!IsLoadMoreEnabled || command == null || !command.CanExecute(null))
                return false;
            command.Execute(null);
            return true;
        }

        void OnItemsSourceChanged(INotifyCollectionChanged oldSource, INotifyCollectionChanged newSource)
        {
            if (oldSource != null)
                oldSource.CollectionChanged -= OnCollectionChanged;
            if (newSource != null)
                newSource.CollectionChanged += OnCollectionChanged;
            ReadRows();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ReadRows();

        // Rows follow the source's order; the selected object keeps its selection at its new handle.
        void ReadRows()
        {
            // Column grouping and sorting settings are never applied here, so a row handle is
            // simply the item's index in the source, unlike the DevExpress grid, whose row handles
            // follow its sorted and grouped view.
            rows.Clear();
            if (ItemsSource != null)
                foreach (var item in ItemsSource)
                    rows.Add(item);
            SelectedRowHandle = SelectedDataObject == null ? -1 : rows.IndexOf(SelectedDataObject);
        }
    }

    public class RowData
    {
        public RowData(object dataObject)
        {
            DataObject = dataObject;
        }

        public object DataObject { get; }
    }

    public class RowTapEventArgs : EventArgs
    {
        public RowTapEventArgs(int rowHandle, string fieldName)
        {
            RowHandle = rowHandle;
            FieldName = fieldName;
        }

        public int RowHandle { get; }
        public string FieldName { get; }
    }
}
