/*
 * One action kind, numbered 1; default(ActionType), zero, matches no member.
 */
namespace Ixsato.Licence.Database.Enums
{
    public enum ActionType
    {
        ResetPassword = 1
    }
}
