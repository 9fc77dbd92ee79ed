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
