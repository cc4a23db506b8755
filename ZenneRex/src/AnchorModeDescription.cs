/*
 * Two anchor modes, the geometric center or the insertion point, each with a Russian display
 * label.
 */
using System.ComponentModel;

namespace ZenneRex;

public enum AnchorModeDescription
{
    [Description("Геометрический центр")]
    AnchorModeDescriptionCenter = 0,
    [Description("Точка вставки")]
    AnchorModeDescriptionInsertPoint = 1,
}
