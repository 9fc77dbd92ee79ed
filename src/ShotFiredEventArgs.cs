/*
 * Carries one shot's target cell and outcome to Board.ShotFired handlers; private setters fix the
 * values at construction.
 */
using System;

namespace Evvodex.BattleshipSL
{
    public class ShotFiredEventArgs : EventArgs
    {
        public ShotFiredEventArgs(int column, int row, ShotResult result)
        {
            this.Column = column;
            this.Row = row;
            this.Result = result;
        }

        public int Column { get; private set; }
        public int Row { get; private set; }
        public ShotResult Result { get; private set; }
    }
}
