/*
 * Defines the turn contract for players and an automated opponent that fires at the human's board.
 * AIPlayer.Shoot stores the target board and starts a 1.5-second DispatcherTimer; its tick stops
 * the timer and calls MakeShot until the board answers with something other than RepeatShot.
 * MakeShot reads the 10 by 10 _logBoard, indexed [column, row]. It either extends the longest run
 * of logged hits or fires at a random Unknown cell, then records the result in the log. Reset
 * stops the pending timer and clears the log, so a delayed shot is not fired into the next game.
 */
using System;
using System.Linq;
using System.Windows.Threading;

namespace Evvodex.BattleshipSL
{
    #region AIPlayer

    public abstract class Player
    {
        public abstract void Shoot(Board opponentBoard);
        public abstract void Reset();
    }

    public class AIPlayer : Player
    {
        public enum CellStatus
        {
            /// <summary>
            /// Unknown is zero, so a newly allocated log already reads as all Unknown; only Unknown
            /// cells are picked as targets.
            /// </summary>
            Unknown = 0,
            Missed = 1,
            ImplicitMissed = 2, // for example, around the sunken ship
            Hit = 3,
            Sunken = 4
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public AIPlayer()
        {
            ResetLogBoard();
        }

        public override void Reset()
        {
            if (_timer != null)
                _timer.Stop();
            ResetLogBoard();
        }

        Board _board;
        /// <summary>
        /// Holds only the latest timer started by Shoot, which Reset stops.
        /// </summary>
        DispatcherTimer _timer;

        public override void Shoot(Board opponentBoard)
        {
            _board = opponentBoard;

            // A new one-shot delay per turn; timer_Tick stops it on its first tick.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(1500);
            timer.Tick += timer_Tick;
            timer.Start();
            _timer = timer;
        }

        /// <summary>
        /// The loop starts at RepeatShot, so MakeShot always runs at least once.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            (sender as DispatcherTimer).Stop();

            // make a shot, if repeat shot, then shoot again
            for (ShotResult result = ShotResult.RepeatShot; result == ShotResult.RepeatShot /* repeat shot */; result = MakeShot())
            {
            }
        }

        Random _randomizer = new Random();

        /// <summary>
        /// Filled only from this player's own shot results.
        /// </summary>
        CellStatus[,] _logBoard = new CellStatus[10, 10];

        /// <summary>
        /// Clear the AI player log board
        /// </summary>
        private void ResetLogBoard()
        {
            for (int row = 0; row < 10; row++)
            {
                for (int column = 0; column < 10; column++)
                {
                    _logBoard[column, row] = CellStatus.Unknown;
                }
            }
        }

        /// <summary>
        /// Fires a shot towards the opponent's board. AI algorithm:
        /// / If previous shot was hit, we should try to hit a cell near previous shot
        /// </summary>
        private ShotResult MakeShot()
        {
            // use log board to make the decision about the next move
            // if there was hit scan in horisontal and vertical direction
            int maxHits = 0; // determine the longest found ship
            // Inclusive bounds of the longest run of consecutive Hit cells; they stay -1 while no
            // hit is logged.
            int hBeginColumn = -1, hBeginRow = -1, hEndColumn = -1, hEndRow = -1;

            // The first pass looks for vertical runs. A run replaces the best one only when it is
            // strictly longer, so on ties the earlier one is kept, and a vertical run is kept over
            // an equal horizontal one.
            for (int column = 0; column < 10; column++)
            {
                int hits = 0;
                for (int row = 0; row < 10; row++)
                {
                    if (_logBoard[column, row] == CellStatus.Hit)
                    {
                        // found the possible spot
                        hits++;
                        if (hits > maxHits)
                        {
                            maxHits = hits;
                            hBeginColumn = column;
                            hEndColumn = column;
                            hEndRow = row;
                            // Worked back from the run's end: 3 hits ending at row 6 begin at row
                            // 4.
                            hBeginRow = row - (hits - 1);
                        }
                    }
                    else
                    {
                        hits = 0;
                    }
                }
            }

            // Horizontal runs are found here. Example: Hits at (3,5) and (4,5) give a length-1 run
            // in the column pass, then a length-2 run here, columns 3 to 4 in row 5.
            for (int row = 0; row < 10; row++)
            {
                int hits = 0;
                for (int column = 0; column < 10; column++)
                {
                    if (_logBoard[column, row] == CellStatus.Hit)
                    {
                        hits++;
                        if (hits > maxHits)
                        {
                            maxHits = hits;
                            hBeginColumn = column - (hits - 1);
                            hEndColumn = column;
                            hEndRow = row;
                            hBeginRow = row;
                        }
                    }
                    else
                    {
                        hits = 0;
                    }
                }
            }

            // attack a cell near a hit
            ShotResult result;
            int column2Shoot, row2Shoot;
            if (maxHits > 0)
            {
                column2Shoot = -1;
                row2Shoot = -1;
                // A single hit has no known direction, so it is tried horizontally and then
                // vertically. A longer run is extended only along its own axis, before its start
                // first and then past its end, and only into Unknown cells; the example run tries
                // (2,5) and then (5,5).
                if (column2Shoot < 0 && (hBeginColumn < hEndColumn || maxHits == 1)) // horizontal
                {
                    if (hBeginColumn > 0 &&
                          _logBoard[hBeginColumn - 1, hBeginRow] == CellStatus.Unknown)
                    {
                        column2Shoot = hBeginColumn - 1;
                        row2Shoot = hBeginRow;
                    }
                    else if (hEndColumn < 9 &&
                              _logBoard[hEndColumn + 1, hBeginRow] == CellStatus.Unknown)
                    {
                        column2Shoot = hEndColumn + 1;
                        row2Shoot = hBeginRow;
                    }
                }
                if (column2Shoot < 0 && (hBeginRow < hEndRow || maxHits == 1)) // vertical
                {
                    if (hBeginRow > 0 &&
                          _logBoard[hBeginColumn, hBeginRow - 1] == CellStatus.Unknown)
                    {
                        column2Shoot = hBeginColumn;
                        row2Shoot = hBeginRow - 1;
                    }
                    else if (hEndRow < 9 && _logBoard[hBeginColumn, hEndRow + 1] == CellStatus.Unknown)
                    {
                        column2Shoot = hBeginColumn;
                        row2Shoot = hEndRow + 1;
                    }
                }
                result = _board.Shoot(column2Shoot, row2Shoot);
            }
            else
            {
                // make a random shot (and avoid repeated shot)
                column2Shoot = _randomizer.Next(10);
                row2Shoot = _randomizer.Next(10);
                // Redraws until the cell is Unknown, so cells already shot or ruled out beside a
                // sunken ship are skipped.
                while (_logBoard[column2Shoot, row2Shoot] != CellStatus.Unknown)
                {
                    column2Shoot = _randomizer.Next(10);
                    row2Shoot = _randomizer.Next(10);
                }
                // Makes the run just the shot cell, so sinking a one-cell ship is logged the same
                // way as sinking a ship after earlier hits.
                hBeginColumn = hEndColumn = column2Shoot;
                hBeginRow = hEndRow = row2Shoot;

                result = _board.Shoot(column2Shoot, row2Shoot);
            }

            // update the log
            switch (result)
            {
                // Any other result, such as RepeatShot, leaves the log unchanged.
                case ShotResult.Hit:
                    _logBoard[column2Shoot, row2Shoot] = CellStatus.Hit;
                    break;
                case ShotResult.Missed:
                    _logBoard[column2Shoot, row2Shoot] = CellStatus.Missed;
                    break;
                // The run and the finishing cell become Sunken, so the scans stop treating them as
                // Hit. Unknown cells bordering either then become ImplicitMissed, matching the
                // territory Ship.GetTerritoryBounds reserves. Example: if a shot at (5,5) sinks
                // the run at columns 3 to 4 of row 5, columns 2 to 6 of rows 4 to 6 get marked.
                case ShotResult.Sunken:
                    // mark all cells of sunken ship
                    for (int column = hBeginColumn; column <= hEndColumn; column++)
                    {
                        for (int row = hBeginRow; row <= hEndRow; row++)
                        {
                            _logBoard[column, row] = CellStatus.Sunken;
                        }
                    }
                    _logBoard[column2Shoot, row2Shoot] = CellStatus.Sunken;

                    // mark all cells surrounding the sunken ship
                    if (hBeginColumn > -1)
                    {
                        for (int column = System.Math.Max(0, hBeginColumn - 1); column <= System.Math.Min(9, hEndColumn + 1); column++)
                        {
                            for (int row = System.Math.Max(0, hBeginRow - 1); row <= System.Math.Min(9, hEndRow + 1); row++)
                            {
                                if (_logBoard[column, row] == CellStatus.Unknown)
                                    _logBoard[column, row] = CellStatus.ImplicitMissed;
                            }
                        }
                    }
                    // The finishing cell gets its own border because it lies outside the logged
                    // run.
                    for (int column = System.Math.Max(0, column2Shoot - 1); column <= System.Math.Min(9, column2Shoot + 1); column++)
                    {
                        for (int row = System.Math.Max(0, row2Shoot - 1); row <= System.Math.Min(9, row2Shoot + 1); row++)
                        {
                            if (_logBoard[column, row] == CellStatus.Unknown)
                                _logBoard[column, row] = CellStatus.ImplicitMissed;
                        }
                    }
                    break;
            }

            return result;
        }
    }

    #endregion
}
