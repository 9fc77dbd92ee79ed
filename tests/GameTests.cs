/*
 * End-to-end tests of the game as App starts it: each test gets a fresh App, its Game root and
 * both boards, then plays with simulated clicks on the opponent's grid and on named buttons.
 * Draining the dispatcher lets the computer's timed turns run, after which the status message,
 * markers, fleets and enabled boards are checked. Ship positions are read back from the boards so
 * clicks land on known ships or water, and cells become click points on a 20-pixel grid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Evvodex.BattleshipSL;
using Evvodex.BattleshipSL.Ships;
using Xunit;
using static BattleshipSL.Tests.Boards;

namespace BattleshipSL.Tests
{
    /// <summary>The jobs of shared/JOBS.md, played the way the start program plays them.</summary>
    public class GameTests
    {
        private readonly Game _game;
        private readonly Board _player, _opponent;

        public GameTests()
        {
            // xUnit constructs the class anew for every test, so each test starts from a freshly
            // started game.
            var app = new App();
            Plugin.Start(app);
            _game = (Game)app.RootVisual;
            _player = (Board)_game.FindName("PlayerBoard");
            _opponent = (Board)_game.FindName("OpponentBoard");
        }

        private string Message { get { return ((TextBlock)_game.FindName("Message")).Text; } }

        private void ClickCell((int Column, int Row) cell)
        {
            var grid = (FrameworkElement)VisualTreeHelper.GetChild(_opponent, 0);
            // Cells are 20 pixels square, so clicking cell (3,2) hits its centre at (70,50).
            Plugin.Click(grid, new Point(cell.Column * 20 + 10, cell.Row * 20 + 10));
        }

        private void ClickButton(string name)
        {
            var button = (FrameworkElement)_game.FindName(name);
            Plugin.Click(button, new Point(button.ActualWidth / 2, button.ActualHeight / 2));
        }

        private static int[] Fleet(Board board)
        {
            // Lengths sorted longest first, so fleets compare regardless of placement order.
            return OnBoard<Ship>(board).Select(s => s.Length).OrderByDescending(l => l).ToArray();
        }

        [Fact]
        public void StartDealsTheDefaultFleetsAndGivesThePlayerTheFirstTurn()
        {
            Assert.Equal("Shoot...", Message);
            Assert.Equal(new[] { 4, 3, 3, 2, 2, 2, 1, 1, 1, 1 }, Fleet(_player));
            Assert.Equal(new[] { 4, 3, 3, 2, 2, 2, 1, 1, 1, 1 }, Fleet(_opponent));
            Assert.All(OnBoard<Ship>(_player), s => Assert.Equal(1, s.Opacity));
            Assert.All(OnBoard<Ship>(_opponent), s => Assert.Equal(0, s.Opacity));
            Assert.True(_opponent.IsEnabled);
            Assert.False(_player.IsEnabled);
        }

        [Fact]
        public void PlayersClickFiresAtTheComputersBoard()
        {
            var ships = OnBoard<Ship>(_opponent);
            // First rather than Single for the patrol boat, since the default fleet holds four of
            // them.
            Ship battleship = ships.Single(s => s.Length == 4), patrolBoat = ships.First(s => s.Length == 1);
            var water = Water(_opponent);

            ClickCell((battleship.Column, battleship.Row));
            Assert.Equal("HIT! Shoot again.", Message);
            Assert.Equal("PART_Hit", MarkerAt(_opponent, battleship.Column, battleship.Row));
            // The patrol boat has one cell, so this shot sinks it while the battleship is only
            // hit; hits and sinkings both keep the player's turn.
            ClickCell((patrolBoat.Column, patrolBoat.Row));
            Assert.Equal("SUNKEN! Shoot again.", Message);
            Assert.Equal(1, patrolBoat.Opacity);
            Assert.Equal(0, battleship.Opacity);

            // Shooting the battleship's already hit cell again leaves the message from the
            // previous shot and adds no marker, so two markers remain.
            ClickCell((battleship.Column, battleship.Row));
            Assert.Equal("SUNKEN! Shoot again.", Message);
            Assert.Equal(2, OnBoard<Shot>(_opponent).Count);

            // The first water cell is in column 0: its top left corner lies on the grid's left edge.
            Plugin.Click((FrameworkElement)VisualTreeHelper.GetChild(_opponent, 0), new Point(0, water[0].Row * 20));
            Assert.Equal("MISSED! My turn...", Message);
            Assert.Equal("PART_Missed", MarkerAt(_opponent, water[0].Column, water[0].Row));
            // The miss hands the turn over and disables the opponent board, so the next click adds
            // nothing: three markers stay, two hits and the miss.
            Assert.False(_opponent.IsEnabled);
            ClickCell(water[1]);
            Assert.Equal(3, OnBoard<Shot>(_opponent).Count);
        }

        [Fact]
        public void ComputerFiresBackAfterAMissAndHandsTheTurnBackAfterItsOwnMiss()
        {
            var said = new List<(ShotResult, string)>();
            // Records each computer shot on the player's board with the message showing when
            // ShotFired is raised, so the text can be checked per result.
            _player.ShotFired += (sender, e) => said.Add((e.Result, Message));
            var water = Water(_opponent);

            ClickCell(water[0]);
            // The computer's shot comes between 1.4 and 1.5 seconds after the player's miss: none
            // at 1.4 seconds, one after 0.1 more.
            Plugin.RunUntilIdle(TimeSpan.FromSeconds(1.4));
            Assert.Empty(said);
            Plugin.RunUntilIdle(TimeSpan.FromSeconds(0.1));
            Assert.Single(said);
            // Drained with no limit, the computer keeps firing until a miss returns the turn, so
            // the last recorded result is Missed and every shot left a marker.
            Plugin.RunUntilIdle();
            Assert.Equal(ShotResult.Missed, said.Last().Item1);
            Assert.Equal(said.Count, OnBoard<Shot>(_player).Count);
            Assert.True(_opponent.IsEnabled);
            Assert.False(_player.IsEnabled);

            // The player keeps missing, starting from water[1] since water[0] is used, to hand
            // over turns until the computer has both hit and sunk at least once.
            for (int i = 1; !said.Any(s => s.Item1 == ShotResult.Sunken) || !said.Any(s => s.Item1 == ShotResult.Hit); i++)
            {
                ClickCell(water[i]);
                Plugin.RunUntilIdle();
            }
            var messages = new Dictionary<ShotResult, string>
            {
                [ShotResult.Missed] = "I've MISSED. Shoot!", [ShotResult.Hit] = "Gottcha!", [ShotResult.Sunken] = "SUNKEN! I shoot again.",
            };
            Assert.All(said, s => Assert.Equal(messages[s.Item1], s.Item2));
        }

        [Fact]
        public void SinkingTheComputersFleetWins()
        {
            // Only the computer's ship cells are clicked, so every shot hits or sinks and the
            // player never loses the turn.
            foreach (var cell in OnBoard<Ship>(_opponent).SelectMany(CellsOf).ToList())
                ClickCell(cell);

            Assert.Equal("Congratulations! YOU WIN!", Message);
            Assert.False(_player.IsEnabled);
            Assert.False(_opponent.IsEnabled);
        }

        [Fact]
        public void LosingTheWholeFleetLoses()
        {
            // The player only misses; TakeWhile checks the player's board before each click, and
            // draining after each click lets the computer finish its turn.
            foreach (var cell in Water(_opponent).TakeWhile(_ => !_player.IsGameOver))
            {
                ClickCell(cell);
                Plugin.RunUntilIdle();
            }

            Assert.Equal("Sorry but... YOU LOOSE!", Message);
            Assert.False(_player.IsEnabled);
            Assert.False(_opponent.IsEnabled);
        }

        [Fact]
        public void RestartDealsTheChosenFleet()
        {
            var ship = OnBoard<Ship>(_opponent)[0];
            // One hit first, so the restart has a marker to clear from the opponent board.
            ClickCell((ship.Column, ship.Row));
            var selector = (UIElement)_game.FindName("FleetTypeSelector");

            // Restart shows the fleet selector; picking a fleet hides it and deals that fleet to
            // both boards.
            ClickButton("RestartGameButton");
            Assert.Equal(Visibility.Visible, selector.Visibility);
            ClickButton("AmericanFleet");
            Plugin.RunUntilIdle();
            Assert.Equal(Visibility.Collapsed, selector.Visibility);
            Assert.Equal("Shoot...", Message);
            Assert.Empty(OnBoard<Shot>(_opponent));
            // The American fleet: five ships of lengths 5, 4, 3, 3 and 2.
            Assert.Equal(new[] { 5, 4, 3, 3, 2 }, Fleet(_player));
            Assert.Equal(new[] { 5, 4, 3, 3, 2 }, Fleet(_opponent));

            ClickButton("RestartGameButton");
            ClickButton("SovietFleet");
            Plugin.RunUntilIdle();
            Assert.Equal(Visibility.Collapsed, selector.Visibility);
            Assert.Equal(new[] { 4, 3, 3, 2, 2, 2, 1, 1, 1, 1 }, Fleet(_opponent));

            // A restart while the computer waits to fire drops that shot and gives the player the turn.
            ClickCell(Water(_opponent)[0]);
            ClickButton("RestartGameButton");
            ClickButton("SovietFleet");
            Plugin.RunUntilIdle();
            // Draining after the restart would run any pending computer shot, so an empty player
            // board shows the shot was dropped.
            Assert.Empty(OnBoard<Shot>(_player));
            Assert.True(_opponent.IsEnabled);
        }

        [Fact]
        public void FullScreenButtonTogglesFullScreen()
        {
            ClickButton("FullScreenButton");
            Assert.True(Application.Current.Host.Content.IsFullScreen);
            ClickButton("FullScreenButton");
            Assert.False(Application.Current.Host.Content.IsFullScreen);
        }

        [Fact]
        public void AnEscapedExceptionIsReportedToThePageAndTheGameGoesOn()
        {
            var page = new StringWriter();
            TextWriter console = Console.Out;
            // Console.Out is swapped to read the error report Plugin writes; the finally restores
            // it even when an assertion fails.
            Console.SetOut(page);
            try
            {
                // An exception thrown by a queued dispatcher action escapes to the application's
                // unhandled-error path.
                Deployment.Current.Dispatcher.BeginInvoke(() => throw new InvalidOperationException("Boom"));
                Plugin.RunUntilIdle();
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.StartsWith("HtmlPage.Window.Eval: throw new Error(\"Unhandled Error in Silverlight Application Boom", page.ToString());

            // The game still answers a click after the error.
            ClickCell(Water(_opponent)[0]);
            Assert.Equal("MISSED! My turn...", Message);
        }
    }
}
