/*
 * Runs one side's ten-by-ten game board. It keeps the fleet, a matrix of cells still open for
 * placement and a matrix of cells already fired at, and mirrors ships and shot markers as children
 * of the templated grid PART_Grid. NewGame clears both matrices and the grid, then places the
 * fleet at random with the longest ships first, rebuilding the availability matrix after each
 * placement. Ships are added to the grid only once the template exists, so a layout made before
 * OnApplyTemplate is drawn when it runs. In Opponent mode a transparent overlay turns clicks into
 * Shoot calls, which mark the cell, reveal sunk ships and raise ShotFired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvodex.BattleshipSL.Ships;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

namespace Evvodex.BattleshipSL
{

    [TemplateVisualState(Name = "Enabled", GroupName = "ShootingStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "ShootingStates")]
    public class Board : Control
    {
        /// <summary>
        /// Column and row pair for one candidate start cell during random placement; Column matches
        /// the first index of the matrices.
        /// </summary>
        private class CellIndex
        {
            private int _column, _row;

            public CellIndex(int column, int row)
            {
                this.Column = column;
                this.Row = row;
            }

            public int Column
            { get { return _column; } set { _column = value; } }

            public int Row
            { get { return _row; } set { _row = value; } }
        }

        /// <summary>
        /// Static, so every board draws from one shared random sequence.
        /// </summary>
        static Random randomizer = new Random();

        private Grid _grid;

        /// <summary>
        /// Indexed [column, row]; true means no placed ship's territory covers the cell, so a new
        /// ship may use it.
        /// </summary>
        private bool[,] _cellAvailabilityMatrix = new bool[10, 10];
        /// <summary>
        /// Indexed [column, row]; true once the cell has been fired at, which turns any later shot
        /// there into RepeatShot.
        /// </summary>
        private bool[,] _shotMatrix = new bool[10, 10];

        private List<Ship> _ships = new List<Ship>();
        private BoardMode _mode = BoardMode.Player;

        public Board()
        {
            this.DefaultStyleKey = typeof(Board);

            ClearCellAvailabilityMatrix();
            ClearShotMatrix();
        }

        /// <summary>
        /// Read by OnApplyTemplate and PlaceShipsOnTheBoard, so it should be set before the
        /// template is applied; changing it later neither adds nor removes the click overlay.
        /// </summary>
        public BoardMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public override void OnApplyTemplate()
        {
            // Fails at once because every ship and shot marker is drawn into this grid.
            _grid = this.GetTemplateChild("PART_Grid") as Grid;
            if (_grid == null)
                throw new ArgumentException("Invalid template: PART_Grid not found or invalid.");

            if (Mode == BoardMode.Opponent)
            {
                // A transparent brush rather than no background lets the border take clicks over
                // its whole area. Spanning all ten rows and columns at ZIndex 1000 keeps it above
                // ships and shot markers, which use ZIndex 10.
                Border mouseCatcher = new Border() { Background = new SolidColorBrush(Colors.Transparent) };
                mouseCatcher.MouseLeftButtonDown += new MouseButtonEventHandler(mouseCatcher_MouseLeftButtonDown);
                mouseCatcher.SetValue(Grid.ColumnSpanProperty, 10);
                mouseCatcher.SetValue(Grid.RowSpanProperty, 10);
                mouseCatcher.SetValue(Canvas.ZIndexProperty, 1000);
                _grid.Children.Add(mouseCatcher);
            }

            // Draws any ships placed by an earlier NewGame, which could not be added while the
            // grid was missing.
            PlaceShipsOnTheBoard();
        }

        void mouseCatcher_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point position = e.GetPosition(_grid);

            // Maps the click to a 0-based cell. On a 300-pixel-wide grid, x = 45 gives 45/300*10 =
            // 1.5, floor 1, so column 1.
            int column = (int)Math.Floor(position.X / _grid.ActualWidth * 10);
            int row = (int)Math.Floor(position.Y / _grid.ActualHeight * 10);

            Shoot(column, row);
        }
            
        private void ClearCellAvailabilityMatrix()
        {
            for (int i = 0; i < 10; i++)
                for (int j = 0; j < 10; j++)
                    _cellAvailabilityMatrix[i, j] = true;
        }

        private void ClearShotMatrix()
        {
            for (int i = 0; i < 10; i++)
                for (int j = 0; j < 10; j++)
                    _shotMatrix[i, j] = false;
        }

        /// <summary>
        /// Rebuilds availability from scratch: every cell inside each placed ship's territory
        /// rectangle, edges included, becomes unavailable.
        /// </summary>
        private void SetCellAvailabilityMatrix()
        {
            ClearCellAvailabilityMatrix();

            Rect bounds;

            foreach (Ship ship in _ships)
            {
                bounds = ship.GetTerritoryBounds();

                for (int i = (int)bounds.Left; i <= (int)bounds.Right; i++)
                    for (int j = (int)bounds.Top; j <= (int)bounds.Bottom; j++)
                        _cellAvailabilityMatrix[i, j] = false;
            }
        }

        /// <summary>
        /// A horizontal ship is refused when column plus length exceeds 10, and a vertical one when
        /// row plus length does, so a length-4 ship may start at column 6 at most. After that,
        /// every cell of its territory rectangle at that position must still be available.
        /// </summary>
        public bool CanPlaceShip(int column, int row, Ship ship)
        {
            if (ship.Orientation == Orientation.Horizontal && column + ship.Length > 10) return false;
            if (ship.Orientation == Orientation.Vertical && row + ship.Length > 10) return false;

            Rect bounds = ship.GetTerritoryBounds(column, row);

            for (int i = (int)bounds.Left; i <= (int)bounds.Right; i++)
                for (int j = (int)bounds.Top; j <= (int)bounds.Bottom; j++)
                    if (!_cellAvailabilityMatrix[i, j])
                        return false;

            return true;
        }

        public bool PlaceShip(int column, int row, Ship ship)
        {
            if (CanPlaceShip(column, row, ship))
            {
                // The position is written to the ship before it joins the list, and the matrix is
                // rebuilt from all ships, so the next CanPlaceShip sees this ship's territory.
                ship.Column = column;
                ship.Row = row;
                _ships.Add(ship);
                SetCellAvailabilityMatrix();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the ship's position to -1; the availability matrix is left for the caller to clear.
        /// </summary>
        private void RemoveShip(Ship ship)
        {
            _ships.Remove(ship);
            ship.Column = -1;
            ship.Row = -1;
        }

        private void RemoveAllShips()
        {
            // Walks backwards because RemoveShip shrinks the list.
            for (int i = _ships.Count - 1; i >= 0; i--)
                RemoveShip(_ships[i]);

            ClearCellAvailabilityMatrix();
        }

        /// <summary>
        /// Ship controls must leave the grid before AutoPlaceShips adds them back, since an element
        /// can have only one parent.
        /// </summary>
        public void NewGame(List<Ship> fleet)
        {
            ClearShotMatrix();
            RemoveAllShips();
            RemoveShotsFromBoard();
            RemoveShipsFromBoard();
            AutoPlaceShips(fleet);
        }

        /// <summary>
        /// Tries up to 1000 full layouts. Each one clears the board and places ships longest first,
        /// because long ships need the most free room. It throws if any ship is still unplaced at
        /// the end.
        /// </summary>
        private void AutoPlaceShips(List<Ship> fleet)
        {
            int maxIterations = 0;

            // The IsPlaced value of each fleet ship decides whether another full layout is needed.
            while (fleet.Count(p => !p.IsPlaced) > 0 && maxIterations++ < 1000)
            {
                RemoveAllShips();
                ClearCellAvailabilityMatrix();

                var battleFleetOrdered = fleet.OrderByDescending(p => p.Length).ToList<Ship>();

                foreach(Ship ship in battleFleetOrdered)
                {
                    // Candidate start cells are those not covered by the territory of ships
                    // already placed in this layout.
                    List<CellIndex> availableCells = new List<CellIndex>();

                    for (int i = 0; i < 10; i++)
                        for (int j = 0; j < 10; j++)
                            if (_cellAvailabilityMatrix[i, j]) availableCells.Add(new CellIndex(i, j));

                    int maxPlacementIterations = 0;

                    // Stops when the ship is placed, when no candidate cell is left, or after 1000
                    // tries; an unplaced ship makes the outer loop start a fresh layout.
                    while (!ship.IsPlaced && availableCells.Count > 0 && maxPlacementIterations++ < 1000)
                    {
                        int cell = randomizer.Next(availableCells.Count);

                        // Starts with a random orientation. If that fails, the other orientation
                        // is tried at the same cell before the cell is dropped from the
                        // candidates.
                        ship.Orientation = (Orientation)randomizer.Next(2);

                        PlaceShip(availableCells[cell].Column, availableCells[cell].Row, ship);

                        if (!ship.IsPlaced)
                        {
                            ship.Orientation = ship.Orientation == Orientation.Horizontal ? Orientation.Vertical : Orientation.Horizontal;
                            PlaceShip(availableCells[cell].Column, availableCells[cell].Row, ship);

                            if (!ship.IsPlaced)
                            {
                                availableCells.RemoveAt(cell);
                            }
                        }
                    }
                }
            }

            if (fleet.Count(p => !p.IsPlaced) > 0)
            {
                throw new Exception("Board generation failed.");
            }

            PlaceShipsOnTheBoard();
        }

        /// <summary>
        /// Does nothing without a grid and is called again from OnApplyTemplate. Opponent ships are
        /// added fully transparent, so they stay hidden until Shoot reveals a sunk one.
        /// </summary>
        private void PlaceShipsOnTheBoard()
        {
            if (_grid != null)
            {
                foreach (Ship ship in _ships)
                {
                    ship.SetValue(Grid.ColumnProperty, ship.Column);
                    ship.SetValue(Grid.RowProperty, ship.Row);

                    if (ship.Orientation == Orientation.Horizontal)
                    {
                        ship.SetValue(Grid.ColumnSpanProperty, ship.Length);
                    }
                    else
                    {
                        ship.SetValue(Grid.ColumnSpanProperty, 1);
                    }

                    if (Mode == BoardMode.Player)
                    {
                        ship.Opacity = 1;
                    }
                    else
                    {
                        ship.Opacity = 0;
                    }

                    _grid.Children.Add(ship);
                }
            }
        }

        private void RemoveShipsFromBoard()
        {
            if (_grid != null)
            {
                // Backward iteration keeps the indices valid while removing.
                for (int i = _grid.Children.Count - 1; i >= 0; i--)
                {
                    if (_grid.Children[i] is Ship)
                        _grid.Children.RemoveAt(i);
                }
            }
        }

        private void RemoveShotsFromBoard()
        {
            if (_grid != null)
            {
                for (int i = _grid.Children.Count - 1; i >= 0; i--)
                {
                    if (_grid.Children[i] is Shot)
                        _grid.Children.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Column and row must be 0 to 9 and the template must be applied, because the matrix and
        /// grid are used without checks. A repeat shot returns before anything changes.
        /// </summary>
        public ShotResult Shoot(int column, int row)
        {
            if (_shotMatrix[column, row])
                return ShotResult.RepeatShot;

            ShotResult shotResult = ShotResult.Missed;

            _shotMatrix[column, row] = true;

            // Only the first ship whose Probe reports a hit counts. A sunk ship is made opaque, so
            // an opponent board reveals it.
            foreach (Ship ship in _ships)
            {
                if (ship.Probe(column, row))
                {
                    shotResult = ship.IsSunken ? ShotResult.Sunken : ShotResult.Hit;
                    if (ship.IsSunken) ship.Opacity = 1;
                    break;
                }
            }

            // ZIndex 10 puts the marker over ships but under the click overlay at 1000.
            Shot shot = new Shot(shotResult);
            shot.SetValue(Grid.ColumnProperty, column);
            shot.SetValue(Grid.RowProperty, row);
            shot.SetValue(Canvas.ZIndexProperty, 10);
            _grid.Children.Add(shot);

            // Raised after the marker is added, so handlers see the board already updated.
            if (ShotFired != null)
            {
                ShotFired(this, new ShotFiredEventArgs(column, row, shotResult));
            }

            return shotResult;
        }

        /// <summary>
        /// False for an empty board, so a board before NewGame is never over; true only when every
        /// ship reports IsSunken.
        /// </summary>
        public bool IsGameOver
        {
            get
            {
                if (_ships.Count == 0) return false;

                foreach(Ship ship in _ships)
                {
                    if (!ship.IsSunken)
                        return false;
                }

                return true;
            }
        }

        public void Disable()
        {
            this.IsEnabled = false;
            UpdateVisualState();
        }

        public void Enable()
        {
            this.IsEnabled = true;
            UpdateVisualState();
        }

        /// <summary>
        /// Switches between the Enabled and Disabled states of the ShootingStates group declared on
        /// the class, using transitions.
        /// </summary>
        private void UpdateVisualState()
        {
            if (this.IsEnabled)
                VisualStateManager.GoToState(this, "Enabled", true);
            else
                VisualStateManager.GoToState(this, "Disabled", true);
        }

        public event EventHandler<ShotFiredEventArgs> ShotFired;
    }
}
