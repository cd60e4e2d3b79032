/*
 * Turns a bool into an unsigned flag: true gives 1, false gives 0.
 */
namespace PolyImageProNet
{
    class BoolConverter
    {
        public static uint convertBool(bool val)
        {
            if(val)
                return 1;
            else
                return 0;
        }
    }
}
