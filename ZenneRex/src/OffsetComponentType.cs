/*
 * Offset component kinds: a line segment, a dimensionless line, or a sign.
 */
using System.ComponentModel;

namespace ZenneRex;

/// <summary>
/// The values are implicit, so they are 0 to 2 in declaration order.
/// </summary>
[Serializable]
public enum OffsetComponentType
{
    [Description("Отрезок")]
    Line,
    [Description("Линия безразмерная")]
    XLine,
    [Description("Значок")]
    Sign
}
