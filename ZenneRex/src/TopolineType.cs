/*
 * Sign kinds: a topographic plan sign, or linear styling of a territorial plan sign.
 */
using System.ComponentModel;

namespace ZenneRex;

public enum TopolineType
{
    [Description("Знак топоплана")]
    TopolineTypeTopoplan = 0,
    /// <summary>
    /// This value is implicitly 1.
    /// </summary>
    [Description("Линейная стилизация знакак терплана")]
    TopolineTypeTerplanL,
};
