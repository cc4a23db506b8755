/*
 * Three topographic object kinds: point, linear and area.
 */
using System.ComponentModel;

namespace ZenneRex;

public enum TopoType
{
    [Description("Точечный")]
    ePoint = 0,
    [Description("Линейный")]
    eLine = 1,
    [Description("Площадной")]
    eArea = 2
}
