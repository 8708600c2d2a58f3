/*
 * Notice levels are numbered from 1, so the default zero value matches no member.
 */
namespace SymeMex.Models
{
    public enum NotifyType
    {
        Info = 1,
        Warning = 2
    }
}
