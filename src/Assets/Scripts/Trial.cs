/*
 * Trial enums: Type's All is -1, which makes Time_Killer 0, and Status lists three stages in
 * order.
 */
namespace Oblarel.Triangle
{
    public class Trial
    {
        public enum Type
        {
            All = -1,
            Time_Killer,
            Time_Prestige,
            Time_Sandglass,
            Time_Wild
        }

        public enum Status
        {
            Enabled,
            Accomplished,
            Rewarded
        }
    }
}
