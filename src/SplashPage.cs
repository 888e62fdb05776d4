/*
 * Declares an empty internal class with only a parameterless constructor.
 */
namespace ZaldaTia
{
    class SplashPage 
    {
        public SplashPage()
        {
        }
    }
}
