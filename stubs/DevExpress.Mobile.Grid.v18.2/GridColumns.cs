// Stand-in for the DevExpress grid's columns (GridColumn, TextColumn, DateColumn, TemplateColumn) and their enums.
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid
{
    public enum ColumnGroupInterval { Default, DateMonth }

    public enum FixedStyle { None, Left }

    public abstract class GridColumn
    {
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public int Width { get; set; }
        public bool IsGrouped { get; set; }
        public ColumnGroupInterval GroupInterval { get; set; }
        public FixedStyle FixedStyle { get; set; }
        public TextAlignment ContentAlignment { get; set; }
        public bool AllowSort { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
        public bool IsReadOnly { get; set; }
    }

    public class TextColumn : GridColumn
    {
    }

    public class DateColumn : GridColumn
    {
        public string DisplayFormat { get; set; }
    }

    [ContentProperty(nameof(DisplayTemplate))]
    public class TemplateColumn : GridColumn
    {
        public DataTemplate DisplayTemplate { get; set; }
    }
}
