/*
 * Five base point choices, each with a Russian label: one of the four corners (left or right,
 * bottom or top) or an arbitrary point.
 */
using System.ComponentModel;

namespace ZenneRex;

public enum BasePointModeDescription
{
    [Description("Левый нижний угол")]
    BasePointModeLB = 0,
    [Description("Левый верхний угол")]
    BasePointModeLU = 1,
    [Description("Правый нижний угол")]
    BasePointModeRB = 2,
    [Description("Правый верхний угол")]
    BasePointModeRU = 3,
    [Description("Произвольная точка")]
    BasePointModeRND = 4
}
