// Stand-in for the ObjectListView library (BrightIdeasSoftware), which no package registry serves:
// only the members that this program calls, built on System.Windows.Forms.ListView.
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
  /// <summary>
  /// A details list whose rows are objects; each cell's text comes from its column's AspectGetter.
  /// </summary>
  public class ObjectListView : ListView, ISupportInitialize
  {
    public Color AlternateRowBackColor { get; set; }
    public RowFormatterDelegate RowFormatter { get; set; }

    /// <summary>
    /// The row object of the selected row, or null when no row is selected.
    /// </summary>
    public object SelectedObject
    {
      get { return SelectedItems.Count == 0 ? null : ((OLVListItem)SelectedItems[0]).RowObject; }
    }

    public void BeginInit() { }
    public void EndInit() { }

    /// <summary>
    /// Replaces the rows with one row per object; every second row takes AlternateRowBackColor.
    /// </summary>
    public void SetObjects(IEnumerable objects)
    {
      BeginUpdate();
      Items.Clear();
      foreach (object rowObject in objects)
      {
        OLVListItem row = new OLVListItem(rowObject);
        for (int i = 0; i < Columns.Count; i++)
        {
          OLVColumn column = Columns[i] as OLVColumn;
          object aspect = column == null || column.AspectGetter == null ? null : column.AspectGetter(rowObject);
          string text = aspect == null ? "" : aspect.ToString();
          if (i == 0)
            row.Text = text;
          else
            row.SubItems.Add(text);
        }
        if (Items.Count % 2 == 1 && !AlternateRowBackColor.IsEmpty)
          row.BackColor = AlternateRowBackColor;
        if (RowFormatter != null)
          RowFormatter(row);
        Items.Add(row);
      }
      EndUpdate();
    }
  }

  public class OLVColumn : ColumnHeader
  {
    public string AspectName { get; set; }
    public AspectGetterDelegate AspectGetter { get; set; }
  }

  public class OLVListItem : ListViewItem
  {
    public object RowObject { get; private set; }

    public OLVListItem(object rowObject)
    {
      RowObject = rowObject;
    }
  }
}
