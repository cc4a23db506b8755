using System.ComponentModel;

namespace ZenneRex;

/// <summary>
/// Перечисление типов компоновочного отрезка
/// </summary>
[Serializable]
public enum LineComponentType
{
    /// <summary>
    /// Line is 0, so a default value reads as a segment, not a gap.
    /// </summary>
    [Description("Отрезок")]
    Line = 0,
    [Description("Промежуток")]
    Space = 1,
}
