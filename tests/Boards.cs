/*
 * Helpers shared by the test classes: the default ten-ship fleet, a board put on screen and then
 * dealt, and readers that take ships, cells, territories, water and shot markers from the grid
 * inside the board's template.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Evvodex.BattleshipSL;
using Evvodex.BattleshipSL.Ships;
using Xunit;

// The stand-in runtime's dispatcher and application are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BattleshipSL.Tests
{
    /// <summary>Reads boards the way the player sees them: the children of the board's template grid.</summary>
    static class Boards
    {
        public static List<Ship> SovietFleet()
        {
            return new List<Ship> { new Battleship(), new Destroyer(), new Destroyer(), new Submarine(), new Submarine(),
                new Submarine(), new PatrolBoat(), new PatrolBoat(), new PatrolBoat(), new PatrolBoat() };
        }

        public static Board Shown(BoardMode mode, List<Ship> fleet)
        {
            var board = new Board { Mode = mode };
            Plugin.Show(board);
            board.NewGame(fleet);
            return board;
        }

        public static List<T> OnBoard<T>(Board board)
        {
            // The template's first visual child is taken to be a Grid whose children include the
            // ships and shot markers, placed by Grid.Column and Grid.Row.
            var grid = (Grid)VisualTreeHelper.GetChild(board, 0);
            return grid.Children.OfType<T>().ToList();
        }

        public static IEnumerable<(int Column, int Row)> CellsOf(Ship ship)
        {
            // A horizontal ship of length 3 at (2,5) covers (2,5), (3,5) and (4,5); a vertical one
            // covers (2,5), (2,6) and (2,7).
            return Enumerable.Range(0, ship.Length).Select(i =>
                ship.Orientation == Orientation.Horizontal ? (ship.Column + i, ship.Row) : (ship.Column, ship.Row + i));
        }

        public static IEnumerable<(int Column, int Row)> TerritoryOf(Ship ship)
        {
            Rect bounds = ship.GetTerritoryBounds();
            // Bounds are read as inclusive cell indices, hence the +1: Left 1 and Width 2 give
            // columns 1, 2 and 3.
            return from column in Enumerable.Range((int)bounds.Left, (int)bounds.Width + 1)
                   from row in Enumerable.Range((int)bounds.Top, (int)bounds.Height + 1)
                   select (column, row);
        }

        public static List<(int Column, int Row)> Water(Board board)
        {
            var ships = OnBoard<Ship>(board).SelectMany(CellsOf).ToList();
            // Column-major order: all free rows of column 0 come first, so index 0 is (0,0) unless
            // a ship covers it.
            return (from column in Enumerable.Range(0, 10) from row in Enumerable.Range(0, 10)
                    where !ships.Contains((column, row)) select (column, row)).ToList();
        }

        /// <summary>The name of the marker's template part that is shown, or null for no marker.</summary>
        public static string MarkerAt(Board board, int column, int row)
        {
            // SingleOrDefault expects at most one marker per cell, which holds because a repeat
            // shot adds none.
            Shot shot = OnBoard<Shot>(board).SingleOrDefault(s =>
                (int)s.GetValue(Grid.ColumnProperty) == column && (int)s.GetValue(Grid.RowProperty) == row);
            if (shot == null) return null;
            var parts = (Panel)VisualTreeHelper.GetChild(shot, 0);
            // The marker's template holds one part per result and exactly one may be visible; its
            // name, such as PART_Hit or PART_Missed, is returned.
            return parts.Children.Cast<FrameworkElement>().Single(p => p.Visibility == Visibility.Visible).Name;
        }
    }
}
