/*
 * Draws a grid checkbox cell with a greyed, disabled glyph when the cell is read-only, while
 * editable cells keep the normal checkbox look.
 */
using System.Windows.Forms;
using System.Drawing;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Forms
{
  class DataGridViewDisabledCheckBoxCell : DataGridViewCheckBoxCell
  {
    protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, 
      DataGridViewElementStates elementState, object value, object formattedValue, string errorText, 
      DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
    {
      base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, 
        advancedBorderStyle, paintParts);

      // The disabled glyph is drawn over the standard painting, 2 pixels right and 3 down from the
      // cell's top-left corner rather than centred.
      if (this.ReadOnly)
      {
        Size checkBoxSize = CheckBoxRenderer.GetGlyphSize(graphics, System.Windows.Forms.VisualStyles.CheckBoxState.CheckedDisabled);
        Point checkBoxLocation = cellBounds.Location;
        checkBoxLocation.Offset(2, 3);

        System.Boolean checkBoxContent = true ;

        // The value counts as checked only when its text equals the text of Boolean true, "True":
        // a bool true or the string "True" draws a tick, while null, false or "true" draw an empty
        // box.
        if (this.Value != null && checkBoxContent.ToString() == this.Value.ToString())
        {
          CheckBoxRenderer.DrawCheckBox(graphics, checkBoxLocation, 
            System.Windows.Forms.VisualStyles.CheckBoxState.CheckedDisabled);
        }
        else
        {
          CheckBoxRenderer.DrawCheckBox(graphics, checkBoxLocation, 
            System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled);
        }
      }
      else
        base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, 
          advancedBorderStyle, paintParts);
    }
  }

}
