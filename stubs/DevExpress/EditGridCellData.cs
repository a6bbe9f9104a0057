// Stand-in for DevExpress.Xpf.Grid's EditGridCellData and RowData: the grid cell's data, whose RowData.Row is the bound row object.
namespace DevExpress.Xpf.Grid
{
    public class EditGridCellData
    {
        public RowData RowData { get; set; }
    }

    public class RowData
    {
        public object Row { get; set; }
    }
}
