/*
 * Chooses whether a topographic point is drawn as a block or as text.
 */
using System.ComponentModel;

namespace ZenneRex;

public enum TopopointDrawType
{
    [Description("Отрисовка блоком")]
    TopopointDrawTypeByBlock = 0,
    [Description("Отрисовка текстом")]
    TopopointDrawTypeByText = 1
};
