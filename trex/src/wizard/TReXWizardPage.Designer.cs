namespace trex.wizard
{
  partial class TReXWizardPage
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.ListBox lstProgress;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.FlowLayoutPanel pnlContent;
    private Gui.Wizard.Header header;

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.lstProgress = new System.Windows.Forms.ListBox();
      this.panel1 = new System.Windows.Forms.Panel();
      this.pnlContent = new System.Windows.Forms.FlowLayoutPanel();
      this.header = new Gui.Wizard.Header();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      //
      // tableLayoutPanel1
      //
      this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
      this.tableLayoutPanel1.ColumnCount = 3;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 29.11153F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 1F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 70.88847F));
      this.tableLayoutPanel1.Controls.Add(this.lstProgress, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 1);
      this.tableLayoutPanel1.Controls.Add(this.pnlContent, 2, 1);
      this.tableLayoutPanel1.Controls.Add(this.header, 0, 0);
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 2;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 23.35025F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 76.64975F));
      this.tableLayoutPanel1.Size = new System.Drawing.Size(529, 394);
      this.tableLayoutPanel1.TabIndex = 2;
      this.tableLayoutPanel1.Tag = "ColorPanels";
      //
      // lstProgress
      //
      this.lstProgress.BackColor = System.Drawing.SystemColors.Control;
      this.lstProgress.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.lstProgress.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lstProgress.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.lstProgress.Enabled = false;
      this.lstProgress.FormattingEnabled = true;
      this.lstProgress.ItemHeight = 25;
      this.lstProgress.Location = new System.Drawing.Point(0, 91);
      this.lstProgress.Margin = new System.Windows.Forms.Padding(0);
      this.lstProgress.Name = "lstProgress";
      this.lstProgress.Size = new System.Drawing.Size(153, 303);
      this.lstProgress.TabIndex = 0;
      this.lstProgress.Tag = "ColorPanels";
      this.lstProgress.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lstProgress_DrawItem);
      //
      // panel1
      //
      this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
      this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel1.Location = new System.Drawing.Point(153, 91);
      this.panel1.Margin = new System.Windows.Forms.Padding(0);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(1, 303);
      this.panel1.TabIndex = 2;
      //
      // pnlContent
      //
      this.pnlContent.AutoScroll = true;
      this.pnlContent.AutoSize = true;
      this.pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnlContent.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
      this.pnlContent.Location = new System.Drawing.Point(154, 91);
      this.pnlContent.Margin = new System.Windows.Forms.Padding(0);
      this.pnlContent.Name = "pnlContent";
      this.pnlContent.Padding = new System.Windows.Forms.Padding(5);
      this.pnlContent.Size = new System.Drawing.Size(375, 303);
      this.pnlContent.TabIndex = 3;
      this.pnlContent.Tag = "ColorPanels";
      this.pnlContent.WrapContents = false;
      //
      // header
      //
      this.header.BackColor = System.Drawing.SystemColors.Control;
      this.header.CausesValidation = false;
      this.tableLayoutPanel1.SetColumnSpan(this.header, 3);
      this.header.Dock = System.Windows.Forms.DockStyle.Fill;
      this.header.Location = new System.Drawing.Point(3, 3);
      this.header.Name = "header";
      this.header.Size = new System.Drawing.Size(523, 85);
      this.header.TabIndex = 4;
      this.header.Tag = "ColorPanels";
      this.header.Title = "Titlerevb";
      //
      // TReXWizardPage
      //
      this.Controls.Add(this.tableLayoutPanel1);
      this.Margin = new System.Windows.Forms.Padding(0);
      this.Name = "TReXWizardPage";
      this.Size = new System.Drawing.Size(529, 394);
      this.Tag = "ColorForms";
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
