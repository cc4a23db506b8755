/*
 * Ways to draw a topoline: as a plain polyline, or as a topoline alone, with underground utilities
 * or with power lines.
 */
using System.ComponentModel;

namespace ZenneRex;

public enum TopolineDrawType
{
    /// <summary>
    /// The values are 0, 4, 6 and 8, not consecutive.
    /// </summary>
    [Description("Отрисовка полилинией")]
    TopolineDrawTypePolyline = 0,
    [Description("Отрисовка тополинией с отрисовкой подземных коммуникаций")]
    TopolineDrawTypeTopolineWithUnderground = 4,
    [Description("Отрисовка тополинией с отрисовкой ЛЭП")]
    TopolineDrawTypeTopolineLEP = 6,
    [Description("Отрисовка тополинией")]
    TopolineDrawTypeTopoline = 8,
};
