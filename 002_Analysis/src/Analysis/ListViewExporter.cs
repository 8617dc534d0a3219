/*
 * Copies a ListView's column headers and rows to the clipboard as text, with a separator string
 * after every cell and a line break after each row, and can size columns to fit their contents.
 */
using System;
using System.Windows.Forms;
using System.Text;
using App.Strings;

namespace Analysis
{
    public class ListViewExporter
    {
        public static void CopyListViewToClipboard(ListView listView)
        {
                // Exportar headers
                StringBuilder headers = new StringBuilder();
                foreach (ColumnHeader column in listView.Columns)
                {
                    headers.Append(column.Text + StringTable.GetString38());
                }

                // Exportar filas
                StringBuilder rows = new StringBuilder();
                foreach (ListViewItem item in listView.Items)
                {
                    // SubItems starts with the item's own text, so each row begins with the
                    // first-column value.
                    foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
                    {
                        rows.Append(subItem.Text + StringTable.GetString38());
                    }
                    rows.AppendLine();
                }

                // Combinar headers y filas, y establecer el portapapeles
                Clipboard.SetText(headers.ToString() + System.Environment.NewLine + rows.ToString());
        }
        
        public static void AutoSizeColumns(ListView listView)
        {
            // Sizes columns to their widest cell only, so a header longer than its data may be cut
            // off.
            listView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }
    }
}
