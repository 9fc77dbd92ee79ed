/*
 * Ship of length 5, built by GetNewFleet for fleet entry 5.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvodex.BattleshipSL.Ships
{
    public class AircraftCarrier : Ship
    {
        public AircraftCarrier()
            : base(5)
        {
        }
    }
}
