using System.ComponentModel;

namespace ZenneRex;

/// <summary>
/// Перечисление типов границы знака
/// </summary>
[Serializable]
public enum TopoSingBoundType
{
    /// <summary>
    /// Values follow declaration order, so reordering changes the stored numbers.
    /// </summary>
    [Description("Прямоугольная")]
    Rectangle,
    [Description("Круглая")]
    Circle,
    [Description("Динамическая")]
    Extended
}
