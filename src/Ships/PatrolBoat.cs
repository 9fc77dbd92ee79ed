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
