/*
 * Ship of length 2, built by GetNewFleet for fleet entry 2.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvodex.BattleshipSL.Ships
{
    public class Submarine : Ship
    {
        public Submarine()
            : base(2)
        {
        }
    }
}
