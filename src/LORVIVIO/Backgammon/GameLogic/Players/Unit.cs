/*
 * Declares two members: recompute, which returns nothing, and getValue, which returns a double.
 */
using LORVIVIO.Backgammon.GameLogic.Data;

namespace LORVIVIO.Backgammon.GameLogic.Players
{
    public interface Unit
    {
        void recompute();
        double getValue();
    }
}
