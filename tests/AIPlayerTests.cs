/*
 * Plays twenty games of the computer against a freshly dealt player board, one Shoot and one
 * drained dispatcher per turn, and checks every game ends within 100 turns. From the recorded
 * ShotFired events it then checks that no cell is fired at twice or inside a sunk ship's
 * territory, and that each shot lands next to an earlier hit while any are unsunk. The games run
 * on a worker task, so a turn that never ends fails the test after 30 seconds instead of hanging
 * the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Interop;
using Evvodex.BattleshipSL;
using Evvodex.BattleshipSL.Ships;
using Xunit;
using static BattleshipSL.Tests.Boards;

namespace BattleshipSL.Tests
{
    public class AIPlayerTests
    {
        /// <summary>Each turn is one tick of the computer's timer, as the game gives it.</summary>
        [Fact]
        public void ComputerHuntsNextToItsHitsNeverFiresAtAKnownCellAndFinishesEveryGame()
        {
            Task games = Task.Run(() =>
            {
                for (int game = 0; game < 20; game++)
                {
                    Board board = Shown(BoardMode.Player, SovietFleet());
                    var fired = new List<ShotFiredEventArgs>();
                    board.ShotFired += (sender, e) => fired.Add(e);
                    var computer = new AIPlayer();
                    for (int turn = 0; turn < 100 && !board.IsGameOver; turn++)
                    {
                        computer.Shoot(board);
                        Plugin.RunUntilIdle();
                    }
                    Assert.True(board.IsGameOver);

                    var known = new HashSet<(int, int)>();
                    var hits = new List<(int Column, int Row)>();
                    foreach (ShotFiredEventArgs shot in fired)
                    {
                        var cell = (shot.Column, shot.Row);
                        Assert.DoesNotContain(cell, known);
                        known.Add(cell);
                        // Hits gathered since the last sinking belong to a ship still afloat, so
                        // the shot must be at distance 1 from one of them: a hit at (4,5) allows
                        // (3,5), (5,5), (4,4) or (4,6).
                        if (hits.Count > 0)
                            Assert.Contains(hits, hit => Math.Abs(hit.Column - shot.Column) + Math.Abs(hit.Row - shot.Row) == 1);
                        if (shot.Result == ShotResult.Hit)
                            hits.Add(cell);
                        if (shot.Result == ShotResult.Sunken)
                        {
                            // The sunk ship's whole territory becomes known, so a later shot
                            // inside it fails the DoesNotContain check above.
                            hits.Clear();
                            known.UnionWith(TerritoryOf(OnBoard<Ship>(board).Single(s => CellsOf(s).Contains(cell))));
                        }
                    }
                }
            });
            Assert.True(games.Wait(TimeSpan.FromSeconds(30)), "the computer's turn never ended");
        }
    }
}
