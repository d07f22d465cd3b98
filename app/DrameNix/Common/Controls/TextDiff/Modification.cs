/*
 * Holds one diff marker: the text range to format and whether that range marks inserted text.
 */
using System.Windows.Documents;

namespace DrameNix.Common.Controls.TextDiff
{
  public class Modification
  {
    public bool IsAdd { get; }
    public TextRange Range { get; }

    public Modification(bool isAdd, TextRange range)
    {
      IsAdd = isAdd;
      Range = range;
    }
  }
}
