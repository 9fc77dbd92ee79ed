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
