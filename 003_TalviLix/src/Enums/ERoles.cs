/*
 * Defines three roles, each with a Description attribute matching its name.
 */
using System.ComponentModel;

namespace SYVIRO.Models.Enums;

public enum ERoles
{
    [Description("Admin")]
    Admin,

    [Description("Calculator")]
    Calculator,

    [Description("Estimator")]
    Estimator
}
