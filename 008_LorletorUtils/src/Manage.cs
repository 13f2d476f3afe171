/*
 * Initialises reflection with the executable assembly path first, then cultures.
 */
namespace Lorletor.Utils
{
    public class Manage
    {
        public static void Init(string execAssPath)
        {
            Reflection.InitReflection(execAssPath);
            Cultures.InitCultures();
        }
    }
}
