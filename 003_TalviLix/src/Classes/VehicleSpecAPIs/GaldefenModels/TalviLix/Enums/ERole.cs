using System.ComponentModel;

namespace TalviLix.Enums;

public enum ERoles
{
    [Description("Admin")]
    Admin,

    [Description("Calculator")]
    Calculator,

    [Description("Estimator")]
    Estimator
}
