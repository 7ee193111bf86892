/*
 * Declares delegate types for callbacks. Getters take a row object or a row index and return an
 * object. Converters turn a value or a group key into a string. Void handlers render a subitem,
 * format a row, and sort by a column and an order.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Security.Permissions;
using System.Security.Principal;
using System.Windows.Forms;
using System.Xml.Serialization;


namespace BrightIdeasSoftware
{
  #region Delegates

  public delegate object AspectGetterDelegate(object rowObject);
  public delegate string AspectToStringConverterDelegate(object value);
  public delegate object GroupKeyGetterDelegate(object rowObject);
  public delegate string GroupKeyToTitleConverterDelegate(object groupKey);
  public delegate object ImageGetterDelegate(object rowObject);
  public delegate void RenderDelegate(DrawListViewSubItemEventArgs e, Graphics g, Rectangle r, Object rowObject);
  public delegate void RowFormatterDelegate(OLVListItem olvItem);
  public delegate object RowGetterDelegate(int rowIndex);
  public delegate void SortDelegate(OLVColumn column, SortOrder sortOrder);

  #endregion
}
