/*
 * Player with empty Shoot and Reset overrides, so it fires no shot itself.
 */
using Evvodex.BattleshipSL.Ships;
using System.Windows.Controls;
using System.Windows;

namespace Evvodex.BattleshipSL
{
    public class HumanPlayer : Player
    {
        public override void Shoot(Board opponentBoard)
        {
        }

        public override void Reset()
        {
        }
    }
}
