/*
 * Settings dialog shown before an Excel export. The constructor fills a checked list with the
 * column captions of a ListView, or of the DataTable behind a DataGrid, all checked at the start.
 * The OK handler copies the file name and the positions and captions of the checked items into the
 * public fields. Callers should read szFileName, iAryColumn and szAryHeader only after the dialog
 * ends with DialogResult.OK, because Cancel leaves them null.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace XlsLibExport
{
    /// <summary>
    /// Export settings dialog: the file name, and the columns to export in a checked list. The
    /// position of a column in the list is its index in ExcelTable (Field_0, Field_1, ...).
    /// </summary>
    public class FormXlsExport : Form
    {
        public string szFileName;
        public int[] iAryColumn;
        public string[] szAryHeader;

        private TextBox txtFileName;
        private CheckedListBox chkLstColumn;
        private Button btnOK;
        private Button btnCancel;


        public FormXlsExport(string szFileName, ListView lvSrc, DataGrid dataGrid)
        {
            InitializeComponent();

            txtFileName.Text = szFileName;

            // A non-null ListView wins and dataGrid is not read; when lvSrc is null,
            // dataGrid.DataSource must be a DataTable or the cast throws.
            if (lvSrc != null)
            {
                // Visible columns only (Width 0 = Hide), as in XLS_PrepareTableFromListView
                for (int c = 0; c < lvSrc.Columns.Count; c++)
                {
                    // Skipping hidden columns keeps list positions equal to positions among the
                    // visible columns, e.g. Code, Hidden, Name give items 0 = Code and 1 = Name.
                    if (lvSrc.Columns[c].Width != 0)
                        chkLstColumn.Items.Add(lvSrc.Columns[c].Text, true);
                }
            }
            else
            {
                DataTable dtb = (DataTable)dataGrid.DataSource;

                for (int c = 0; c < dtb.Columns.Count; c++)
                    chkLstColumn.Items.Add(dtb.Columns[c].ColumnName, true);
            }

        } // End FormXlsExport.


        private void InitializeComponent()
        {
            Label lblFileName = new Label();
            lblFileName.Text = "File :";
            lblFileName.SetBounds(12, 15, 40, 20);

            txtFileName = new TextBox();
            txtFileName.SetBounds(56, 12, 296, 20);

            chkLstColumn = new CheckedListBox();
            chkLstColumn.CheckOnClick = true;
            chkLstColumn.SetBounds(12, 44, 340, 200);

            btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.SetBounds(196, 256, 75, 25);
            btnOK.Click += new EventHandler(btnOK_Click);

            btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.SetBounds(277, 256, 75, 25);
            btnCancel.DialogResult = DialogResult.Cancel;

            Text = "Export to Excel";
            ClientSize = new Size(364, 293);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { lblFileName, txtFileName, chkLstColumn, btnOK, btnCancel });

        } // End InitializeComponent.


        private void btnOK_Click(object sender, EventArgs e)
        {
            szFileName = txtFileName.Text;
            iAryColumn = new int[chkLstColumn.CheckedIndices.Count];
            szAryHeader = new string[chkLstColumn.CheckedIndices.Count];

            // CheckedIndices come in ascending list order, so the export keeps the source order:
            // unchecking Code of Code and Name leaves iAryColumn = {1} and szAryHeader = {"Name"}.
            for (int i = 0; i < chkLstColumn.CheckedIndices.Count; i++)
            {
                iAryColumn[i] = chkLstColumn.CheckedIndices[i];
                szAryHeader[i] = chkLstColumn.Items[iAryColumn[i]].ToString();
            }

            DialogResult = DialogResult.OK;
            Close();

        } // End btnOK_Click.
    }
}
