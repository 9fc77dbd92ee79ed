/*
 * Ship subclass that passes length 3 to the Ship base constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvodex.BattleshipSL.Ships
{
    public class Destroyer : Ship
    {
        public Destroyer()
            : base(3)
        {
        }
    }
}
