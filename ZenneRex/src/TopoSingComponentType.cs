/*
 * Kinds of sign components, each with an explicit number and a Russian label: scale, fill, line
 * width, colour, cursor moves, lines, polygons, circles, arcs and text settings.
 */
using System.ComponentModel;

namespace ZenneRex;

[Serializable]
public enum TopoSingComponentType
{
    /// <summary>
    /// Zero stands for a component whose kind is not set.
    /// </summary>
    [Description("Не указан")]
    Undefined = 0,
    [Description("Масштаб")]
    Scale = 1,
    [Description("Заливка")]
    Fill = 2,
    [Description("Ширина линии")]
    Width = 3,
    [Description("Цвет")]
    Color = 4,
    [Description("Курсор в позицию")]
    Move = 5,
    [Description("Отрезок")]
    Line = 6,
    /// <summary>
    /// The "To" kinds, by their labels, start from the cursor position.
    /// </summary>
    [Description("Отрезок с позиции курсора")]
    LineTo = 7,
    [Description("Полигон")]
    Polygon = 8,
    [Description("Полигон с позиции курсора")]
    PolygonTo = 9,
    [Description("Окружность")]
    Circle = 10,
    [Description("Окружность с центром в позиции курсора")]
    CircleTo = 11,
    [Description("Дуга")]
    Arc = 12,
    [Description("Стиль текста")]
    Style = 13,
    [Description("Текст")]
    Text = 14,
    [Description("Поворот текста")]
    TextDir = 15
}
