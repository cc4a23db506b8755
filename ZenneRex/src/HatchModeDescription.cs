/*
 * Chooses between a plain hatch and a hatch drawn with a block, each with a Russian display label.
 */
using System.ComponentModel;

namespace ZenneRex;

/// <summary>
/// HatchModeDescription
/// </summary>
public enum HatchModeDescription
{
    [Description("Штриховка")]
    HatchModeDescriptionHatch = 0,

    [Description("Штриховка блоком")]
    HatchModeDescriptionHatchByBlock = 1,
}
