/*
 * Tests Board on its own, each board shown and dealt through Boards.Shown: random dealing with no
 * two ship territories overlapping, the exception when a fleet cannot fit, the bounds check at a
 * ship's last cell, what Shoot does to markers, ship opacity and ShotFired, and when IsGameOver
 * turns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvodex.BattleshipSL;
using System.Windows.Controls;
using Evvodex.BattleshipSL.Ships;
using Xunit;
using static BattleshipSL.Tests.Boards;

namespace BattleshipSL.Tests
{
    public class BoardTests
    {
        [Fact]
        public void NewGamePlacesTheWholeFleetWithNoTerritoriesOverlapping()
        {
            var board = Shown(BoardMode.Player, new List<Ship>());
            // Placement is random, so the same board is dealt twenty times to give an overlap or
            // an out-of-range cell many chances to show.
            for (int game = 0; game < 20; game++)
            {
                board.NewGame(SovietFleet());
                var ships = OnBoard<Ship>(board);
                Assert.Equal(new[] { 4, 3, 3, 2, 2, 2, 1, 1, 1, 1 }, ships.Select(s => s.Length).OrderByDescending(l => l));
                Assert.All(ships.SelectMany(CellsOf), cell => Assert.InRange(cell.Column, 0, 9));
                Assert.All(ships.SelectMany(CellsOf), cell => Assert.InRange(cell.Row, 0, 9));
                // Each ordered pair is compared, so every pair of ships is checked twice; a single
                // cell shared by two territories fails the test.
                foreach (Ship ship in ships)
                    foreach (Ship other in ships.Where(s => s != ship))
                        Assert.Empty(TerritoryOf(ship).Intersect(TerritoryOf(other)));
            }
        }

        [Fact]
        public void NewGameThrowsWhenTheFleetCannotBePlaced()
        {
            var board = Shown(BoardMode.Player, new List<Ship>());
            // The test relies on twelve four-cell battleships not fitting; Assert.Throws matches
            // the exact type, so NewGame must throw a plain Exception, not a subclass, with this
            // message.
            var fleet = Enumerable.Range(0, 12).Select(_ => (Ship)new Battleship()).ToList();

            Assert.Equal("Board generation failed.", Assert.Throws<Exception>(() => board.NewGame(fleet)).Message);
        }

        [Fact]
        public void ShipsFitUpToTheLastColumnAndRow()
        {
            var board = Shown(BoardMode.Player, new List<Ship>());
            var battleship = new Battleship();

            // A horizontal battleship covers Column to Column+3, so at column 6 it ends in column
            // 9, the last, while at column 7 it would need column 10; the vertical case checks
            // rows the same way.
            Assert.True(board.CanPlaceShip(6, 9, battleship));
            Assert.False(board.CanPlaceShip(7, 9, battleship));
            battleship.Orientation = Orientation.Vertical;
            Assert.True(board.CanPlaceShip(9, 6, battleship));
            Assert.False(board.CanPlaceShip(9, 7, battleship));
        }

        [Fact]
        public void ShootMarksTheCellRevealsSunkShipsAndRaisesShotFired()
        {
            var destroyer = new Destroyer();
            var patrolBoat = new PatrolBoat();
            var board = Shown(BoardMode.Opponent, new List<Ship> { destroyer, patrolBoat });
            var fired = new List<ShotFiredEventArgs>();
            board.ShotFired += (sender, e) => fired.Add(e);
            // Water lists cells no ship covers, so its first cell is a sure miss.
            var water = Water(board)[0];

            Assert.Equal(ShotResult.Missed, board.Shoot(water.Column, water.Row));
            Assert.Equal("PART_Missed", MarkerAt(board, water.Column, water.Row));
            Assert.Equal(ShotResult.Hit, board.Shoot(destroyer.Column, destroyer.Row));
            Assert.Equal("PART_Hit", MarkerAt(board, destroyer.Column, destroyer.Row));
            // On an opponent board a hit but unsunk ship stays hidden at opacity 0, while a sunk
            // one is shown at opacity 1.
            Assert.Equal(0, destroyer.Opacity);
            Assert.Equal(ShotResult.Sunken, board.Shoot(patrolBoat.Column, patrolBoat.Row));
            Assert.Equal("PART_Hit", MarkerAt(board, patrolBoat.Column, patrolBoat.Row));
            Assert.Equal(1, patrolBoat.Opacity);
            // A repeat shot adds no marker and raises no event: four shots leave three markers and
            // three events, as checked below.
            Assert.Equal(ShotResult.RepeatShot, board.Shoot(water.Column, water.Row));

            Assert.Equal(3, OnBoard<Shot>(board).Count);
            Assert.Equal(new[] { (water.Column, water.Row, ShotResult.Missed), (destroyer.Column, destroyer.Row, ShotResult.Hit),
                (patrolBoat.Column, patrolBoat.Row, ShotResult.Sunken) }, fired.Select(e => (e.Column, e.Row, e.Result)));
        }

        [Fact]
        public void TheGameIsOverOnlyWhenEveryShipIsSunk()
        {
            var board = Shown(BoardMode.Opponent, new List<Ship>());
            // A board dealt an empty fleet is not over.
            Assert.False(board.IsGameOver);

            var destroyer = new Destroyer();
            board.NewGame(new List<Ship> { destroyer, new PatrolBoat() });
            var cells = OnBoard<Ship>(board).SelectMany(CellsOf).ToList();
            // Every ship cell except the destroyer's first is shot, so the one-cell patrol boat
            // sinks and the three-cell destroyer stays afloat with one cell left.
            foreach (var cell in cells.Where(c => c != (destroyer.Column, destroyer.Row)))
                board.Shoot(cell.Column, cell.Row);
            Assert.False(board.IsGameOver);

            board.Shoot(destroyer.Column, destroyer.Row);
            Assert.True(board.IsGameOver);
        }
    }
}
