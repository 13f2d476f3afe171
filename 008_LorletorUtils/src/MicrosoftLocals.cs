/*
 * Named numeric locale constants; UK.ID holds the value used for the UK.
 */
namespace Lorletor.Utils
{
    public static class MicrosoftLocals
    {
        public static class UK
        {
            public const uint ID = 2057;
        }
    }
}
