using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using trex.src;

namespace trex.wizard
{
  /// <summary>
  /// Class implements a wizard page for the WizardControl
  /// </summary>
  public partial class TReXWizardPage : UserControl
  {
    private Color m_foreground;

    /// <summary>
    /// Constructor of the class
    /// </summary>
    /// <param name="foreground">Text color of the unselected progress items</param>
    public TReXWizardPage(Color foreground)
    {
      InitializeComponent();

      m_foreground = foreground;
    }

    /// <summary>
    /// Owner drawing is needed because DrawMode is OwnerDrawFixed; the text sits 20 px in and 5 px
    /// down in each 25 px item, white when selected.
    /// </summary>
    private void lstProgress_DrawItem(object sender, DrawItemEventArgs e)
    {
      e.DrawBackground();

      Boolean selected =
        (e.State & DrawItemState.Selected) == DrawItemState.Selected;
      int index = e.Index;
      // DrawItem can arrive with index -1, for instance on an empty list.
      if (index >= 0 && index < lstProgress.Items.Count)
      {
        string text = lstProgress.Items[index].ToString();
        Graphics g = e.Graphics;
        using (Brush brush = selected ?
          new SolidBrush(Color.White) : new SolidBrush(m_foreground))
        {
          g.DrawString(text, e.Font, brush,
          lstProgress.GetItemRectangle(index).Location.X + 20,
          lstProgress.GetItemRectangle(index).Location.Y + 5);
        }
      }

      e.DrawFocusRectangle();
    }

    /// <summary>
    /// Replaces the items of the progress list
    /// </summary>
    /// <param name="items">Items to show</param>
    public void ShowProgressItems(List<String> items)
    {
      // A null list just leaves the list empty.
      lstProgress.Items.Clear();
      if(items != null)
      {
        foreach (string item in items)
        {
          lstProgress.Items.Add(item);
        }
      }
    }

    public void AddProgressItem(List<String> items)
    {
      // Each string of the list becomes an item of its own.
      lstProgress.Items.AddRange(items.ToArray());
    }

    /// <summary>
    /// Shows the current item in the progress list
    /// </summary>
    /// <param name="index">Index of the current item</param>
    public void ShowCurrentItem(int index)
    {
      // The list is disabled, so this selection is the only thing marking the current step; -1
      // clears it.
      lstProgress.SelectedIndex = index;
    }

    public void ShowTitle(string title)
    {
      header.Title = title;
    }

    public void AddControlToContent(Control control)
    {
      pnlContent.SuspendLayout();
      pnlContent.Controls.Add(control);
      pnlContent.ResumeLayout();
    }

    public void ClearControls()
    {
      pnlContent.SuspendLayout();
      // Removed controls are not disposed here; whoever added them still owns them.
      pnlContent.Controls.Clear();
      pnlContent.ResumeLayout();
    }
  }
}
