/*
 * Touch handler contract, where HandleTouch takes one wrapped touch and returns a bool.
 */
namespace LORVIVIO.Input
{
    public interface TouchController
    {
        bool HandleTouch(TouchWrapper touch);
    }
}
