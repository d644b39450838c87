/*
 * Two action kinds numbered from 1, so default(ActionType) matches neither.
 */
namespace Casual
{
    public enum ActionType
    {
        Click = 1,
        Exposure = 2,
    }
}
