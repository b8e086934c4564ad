using System;
using System.Windows.Forms;
using System.Drawing;

namespace TReX
{
    public partial class FrmSessionDefinition : Form
    {
        private System.ComponentModel.IContainer components = null;

        private DataGridView dagSessionChannel;
        private SplitContainer splSessions;
        private Button btnRemoveUserfield;
        private DataGridView dagSession;
        private DataGridViewTextBoxColumn FieldName;
        private DataGridViewTextBoxColumn Caption;
        private DataGridViewComboBoxColumn Type;
        private DataGridViewCheckBoxColumn Required;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn2;
        private DataGridViewTextBoxColumn Maxlength;
        private DataGridViewTextBoxColumn Width;
        private DataGridViewButtonColumn Data;
        private DataGridViewTextBoxColumn SessionNameChannel;
        private DataGridViewTextBoxColumn CaptionChannel;
        private DataGridViewComboBoxColumn TypeChannel;
        private DataGridViewCheckBoxColumn RequiredChannel;
        private DataGridViewCheckBoxColumn Fixed;
        private DataGridViewCheckBoxColumn Adjustable;
        private DataGridViewTextBoxColumn MaxlengthChannel;
        private DataGridViewTextBoxColumn WidthChannel;
        private DataGridViewButtonColumn DataChannel;
        private Label lblMessage;
        private Label lblMessageChannels;
        private Button btnCancel;
        private Button btnOK;

        # region Form-Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSessionDefinition));
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle13 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle14 = new DataGridViewCellStyle();
            this.dagSessionChannel = new DataGridView();
            this.splSessions = new SplitContainer();
            this.lblMessage = new Label();
            this.btnRemoveUserfield = new Button();
            this.dagSession = new DataGridView();
            this.FieldName = new DataGridViewTextBoxColumn();
            this.Caption = new DataGridViewTextBoxColumn();
            this.Type = new DataGridViewComboBoxColumn();
            this.Required = new DataGridViewCheckBoxColumn();
            this.dataGridViewCheckBoxColumn1 = new DataGridViewCheckBoxColumn();
            this.dataGridViewCheckBoxColumn2 = new DataGridViewCheckBoxColumn();
            this.Maxlength = new DataGridViewTextBoxColumn();
            this.Width = new DataGridViewTextBoxColumn();
            this.Data = new DataGridViewButtonColumn();
            this.lblMessageChannels = new Label();
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.SessionNameChannel = new DataGridViewTextBoxColumn();
            this.CaptionChannel = new DataGridViewTextBoxColumn();
            this.TypeChannel = new DataGridViewComboBoxColumn();
            this.RequiredChannel = new DataGridViewCheckBoxColumn();
            this.Fixed = new DataGridViewCheckBoxColumn();
            this.Adjustable = new DataGridViewCheckBoxColumn();
            this.MaxlengthChannel = new DataGridViewTextBoxColumn();
            this.WidthChannel = new DataGridViewTextBoxColumn();
            this.DataChannel = new DataGridViewButtonColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dagSessionChannel)).BeginInit();
            this.splSessions.Panel1.SuspendLayout();
            this.splSessions.Panel2.SuspendLayout();
            this.splSessions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dagSession)).BeginInit();
            this.SuspendLayout();
            // 
            // dagSessionChannel
            // 
            this.dagSessionChannel.AllowUserToDeleteRows = false;
            this.dagSessionChannel.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.dagSessionChannel.AllowUserToAddRows = false;
            this.dagSessionChannel.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dagSessionChannel.BackgroundColor = Color.FromArgb(40, 40, 40);
            this.dagSessionChannel.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            this.dagSessionChannel.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dagSessionChannel.Columns.AddRange(new DataGridViewColumn[] {
            this.SessionNameChannel,
            this.CaptionChannel,
            this.TypeChannel,
            this.RequiredChannel,
            this.Fixed,
            this.Adjustable,
            this.MaxlengthChannel,
            this.WidthChannel,
            this.DataChannel});
            this.dagSessionChannel.EditMode = DataGridViewEditMode.EditOnEnter;
            this.dagSessionChannel.Location = new Point(2, 34);
            this.dagSessionChannel.Margin = new Padding(2, 3, 2, 3);
            this.dagSessionChannel.Name = "dagSessionChannel";
            this.dagSessionChannel.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            this.dagSessionChannel.RowHeadersVisible = false;
            this.dagSessionChannel.RowTemplate.Height = 26;
            this.dagSessionChannel.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dagSessionChannel.Size = new Size(764, 204);
            this.dagSessionChannel.TabIndex = 6;
            this.dagSessionChannel.Tag = "ColorPanels";
            this.dagSessionChannel.CellClick += new DataGridViewCellEventHandler(this.dagSession_CellClick);
            // 
            // splSessions
            // 
            this.splSessions.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.splSessions.Location = new Point(12, 12);
            this.splSessions.Name = "splSessions";
            this.splSessions.Orientation = Orientation.Horizontal;
            // 
            // splSessions.Panel1
            // 
            this.splSessions.Panel1.Controls.Add(this.lblMessage);
            this.splSessions.Panel1.Controls.Add(this.btnRemoveUserfield);
            this.splSessions.Panel1.Controls.Add(this.dagSession);
            // 
            // splSessions.Panel2
            // 
            this.splSessions.Panel2.Controls.Add(this.lblMessageChannels);
            this.splSessions.Panel2.Controls.Add(this.dagSessionChannel);
            this.splSessions.Size = new Size(768, 489);
            this.splSessions.SplitterDistance = 244;
            this.splSessions.TabIndex = 11;
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.lblMessage.Font = new Font("Microsoft Sans Serif", 10.2F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblMessage.ForeColor = Color.White;
            this.lblMessage.Location = new Point(-3, 5);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(762, 23);
            this.lblMessage.TabIndex = 19;
            this.lblMessage.Tag = "ColorForms";
            this.lblMessage.Text = "List up the user fields that make up a session";
            // 
            // btnRemoveUserfield
            // 
            this.btnRemoveUserfield.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnRemoveUserfield.BackgroundImage = ((Image)(resources.GetObject("btnRemoveUserfield.BackgroundImage")));
            this.btnRemoveUserfield.BackgroundImageLayout = ImageLayout.Stretch;
            this.btnRemoveUserfield.FlatStyle = FlatStyle.Popup;
            this.btnRemoveUserfield.ForeColor = Color.White;
            this.btnRemoveUserfield.Location = new Point(620, 211);
            this.btnRemoveUserfield.Margin = new Padding(2, 3, 2, 3);
            this.btnRemoveUserfield.Name = "btnRemoveUserfield";
            this.btnRemoveUserfield.Size = new Size(146, 30);
            this.btnRemoveUserfield.TabIndex = 4;
            this.btnRemoveUserfield.Text = "Delete user field";
            this.btnRemoveUserfield.UseVisualStyleBackColor = false;
            this.btnRemoveUserfield.Click += new EventHandler(this.btnRemoveUserfield_Click);
            // 
            // dagSession
            // 
            this.dagSession.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.dagSession.AllowUserToDeleteRows = false;
            this.dagSession.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dagSession.BackgroundColor = Color.FromArgb(40, 40, 40);
            this.dagSession.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            this.dagSession.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dagSession.Columns.AddRange(new DataGridViewColumn[] {
            this.FieldName,
            this.Caption,
            this.Type,
            this.Required,
            this.dataGridViewCheckBoxColumn1,
            this.dataGridViewCheckBoxColumn2,
            this.Maxlength,
            this.Width,
            this.Data});
            this.dagSession.EditMode = DataGridViewEditMode.EditOnEnter;
            this.dagSession.Location = new Point(2, 31);
            this.dagSession.Margin = new Padding(2, 3, 2, 3);
            this.dagSession.Name = "dagSession";
            this.dagSession.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            this.dagSession.RowHeadersVisible = false;
            this.dagSession.RowTemplate.Height = 26;
            this.dagSession.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dagSession.Size = new Size(764, 174);
            this.dagSession.TabIndex = 0;
            this.dagSession.Tag = "ColorPanels";
            this.dagSession.CellClick += new DataGridViewCellEventHandler(this.dagSession_CellClick);
            // 
            // FieldName
            // 
            this.FieldName.FillWeight = 141.2702F;
            this.FieldName.HeaderText = "Name";
            this.FieldName.Name = "FieldName";
            // 
            // Caption
            // 
            this.Caption.FillWeight = 144.4545F;
            this.Caption.HeaderText = "Caption";
            this.Caption.Name = "Caption";
            // 
            // Type
            // 
            this.Type.FillWeight = 99.55347F;
            this.Type.HeaderText = "Type";
            this.Type.Items.AddRange(new object[] {
            "checkbox",
            "combobox",
            "textbox",
            "radiobutton"});
            this.Type.Name = "Type";
            // 
            // Required
            // 
            this.Required.FillWeight = 93.49781F;
            this.Required.HeaderText = "Required";
            this.Required.Name = "Required";
            // 
            // dataGridViewCheckBoxColumn1
            // 
            this.dataGridViewCheckBoxColumn1.FillWeight = 77.5014F;
            this.dataGridViewCheckBoxColumn1.HeaderText = "Fixed";
            this.dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
            // 
            // dataGridViewCheckBoxColumn2
            // 
            this.dataGridViewCheckBoxColumn2.FillWeight = 80.2211F;
            this.dataGridViewCheckBoxColumn2.HeaderText = "Adjustable";
            this.dataGridViewCheckBoxColumn2.Name = "dataGridViewCheckBoxColumn2";
            // 
            // Maxlength
            // 
            this.Maxlength.FillWeight = 91.31602F;
            this.Maxlength.HeaderText = "Maxlength";
            this.Maxlength.Name = "Maxlength";
            // 
            // Width
            // 
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.Width.DefaultCellStyle = dataGridViewCellStyle2;
            this.Width.FillWeight = 63.80229F;
            this.Width.HeaderText = "Width";
            this.Width.Name = "Width";
            // 
            // Data
            // 
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.BackColor = Color.Gray;
            dataGridViewCellStyle3.SelectionBackColor = Color.Gray;
            this.Data.DefaultCellStyle = dataGridViewCellStyle3;
            this.Data.FillWeight = 106.1726F;
            this.Data.FlatStyle = FlatStyle.System;
            this.Data.HeaderText = "Data";
            this.Data.Name = "Data";
            this.Data.Text = "Data";
            this.Data.UseColumnTextForButtonValue = true;
            // 
            // lblMessageChannels
            // 
            this.lblMessageChannels.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.lblMessageChannels.Font = new Font("Microsoft Sans Serif", 10.2F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblMessageChannels.ForeColor = Color.White;
            this.lblMessageChannels.Location = new Point(-3, 8);
            this.lblMessageChannels.Name = "lblMessageChannels";
            this.lblMessageChannels.Size = new Size(762, 23);
            this.lblMessageChannels.TabIndex = 20;
            this.lblMessageChannels.Tag = "ColorForms";
            this.lblMessageChannels.Text = "Configure the channels";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnCancel.BackgroundImage = ((Image)(resources.GetObject("btnCancel.BackgroundImage")));
            this.btnCancel.BackgroundImageLayout = ImageLayout.Stretch;
            this.btnCancel.FlatStyle = FlatStyle.Popup;
            this.btnCancel.ForeColor = Color.White;
            this.btnCancel.Location = new Point(708, 507);
            this.btnCancel.Margin = new Padding(2, 3, 2, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(72, 30);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnOK.BackgroundImage = ((Image)(resources.GetObject("btnOK.BackgroundImage")));
            this.btnOK.BackgroundImageLayout = ImageLayout.Stretch;
            this.btnOK.FlatStyle = FlatStyle.Popup;
            this.btnOK.ForeColor = Color.White;
            this.btnOK.Location = new Point(632, 507);
            this.btnOK.Margin = new Padding(2, 3, 2, 3);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(72, 30);
            this.btnOK.TabIndex = 9;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // SessionNameChannel
            // 
            this.SessionNameChannel.FillWeight = 142.5026F;
            this.SessionNameChannel.HeaderText = "Name";
            this.SessionNameChannel.Name = "SessionNameChannel";
            // 
            // CaptionChannel
            // 
            this.CaptionChannel.FillWeight = 142.5026F;
            this.CaptionChannel.HeaderText = "Caption";
            this.CaptionChannel.Name = "CaptionChannel";
            // 
            // TypeChannel
            // 
            this.TypeChannel.FillWeight = 101.6858F;
            this.TypeChannel.HeaderText = "Type";
            this.TypeChannel.Items.AddRange(new object[] {
            "combobox",
            "textbox"});
            this.TypeChannel.Name = "TypeChannel";
            // 
            // RequiredChannel
            // 
            this.RequiredChannel.FillWeight = 90.64165F;
            this.RequiredChannel.HeaderText = "Required";
            this.RequiredChannel.Name = "RequiredChannel";
            this.RequiredChannel.Resizable = DataGridViewTriState.True;
            this.RequiredChannel.SortMode = DataGridViewColumnSortMode.Automatic;
            // 
            // Fixed
            // 
            this.Fixed.FillWeight = 79.00426F;
            this.Fixed.HeaderText = "Fixed";
            this.Fixed.Name = "Fixed";
            // 
            // Adjustable
            // 
            this.Adjustable.FillWeight = 79.95106F;
            this.Adjustable.HeaderText = "Adjustable";
            this.Adjustable.Name = "Adjustable";
            // 
            // MaxlengthChannel
            // 
            this.MaxlengthChannel.FillWeight = 91.11613F;
            this.MaxlengthChannel.HeaderText = "Maxlength";
            this.MaxlengthChannel.Name = "MaxlengthChannel";
            // 
            // WidthChannel
            // 
            dataGridViewCellStyle13.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.WidthChannel.DefaultCellStyle = dataGridViewCellStyle13;
            this.WidthChannel.FillWeight = 65.35194F;
            this.WidthChannel.HeaderText = "Width";
            this.WidthChannel.Name = "WidthChannel";
            // 
            // DataChannel
            // 
            dataGridViewCellStyle14.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle14.BackColor = Color.Gray;
            dataGridViewCellStyle14.SelectionBackColor = Color.Gray;
            this.DataChannel.DefaultCellStyle = dataGridViewCellStyle14;
            this.DataChannel.FillWeight = 104.7379F;
            this.DataChannel.FlatStyle = FlatStyle.System;
            this.DataChannel.HeaderText = "Data";
            this.DataChannel.Name = "DataChannel";
            this.DataChannel.Text = "Data";
            this.DataChannel.UseColumnTextForButtonValue = true;
            //
            // FrmSessionDefinition
            //
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.Black;
            ClientSize = new Size(792, 549);
            ControlBox = false;
            Controls.Add(this.splSessions);            
            Controls.Add(this.btnCancel);
            Controls.Add(this.btnOK);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            Name = "FrmSessionDefinition";
            StartPosition = FormStartPosition.CenterParent;
            Tag = "ColorForms";
            Text = "Session definition";
            KeyDown += new KeyEventHandler(FrmSessionDefinition_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.dagSessionChannel)).EndInit();
            this.splSessions.Panel1.ResumeLayout(false);
            this.splSessions.Panel2.ResumeLayout(false);
            this.splSessions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dagSession)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
