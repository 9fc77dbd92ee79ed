/*
 * Ship subclass that passes length 1 to the Ship base constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvodex.BattleshipSL.Ships
{
    public class PatrolBoat : Ship
    {
        public PatrolBoat()
            : base(1)
        {
        }
    }
}
