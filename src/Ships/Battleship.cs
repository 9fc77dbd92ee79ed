/*
 * Ship subclass that passes length 4 to the Ship base constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvodex.BattleshipSL.Ships
{
    public class Battleship : Ship
    {
        public Battleship()
            : base(4)
        {
        }
    }
}
