/*
 * Grid button column whose new cells are cloned from a LearnIrButtonCell template.
 */
using System.Windows.Forms;

namespace Zentevik.Pronto.Editor.Framework
{
  public class LearnIrButtonColumn : DataGridViewButtonColumn
  {
    public LearnIrButtonColumn()
    {
      this.CellTemplate = new LearnIrButtonCell();
    }
  }
}
