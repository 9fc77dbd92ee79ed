using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Evvodex.BattleshipSL.Ships
{
    public abstract class Ship : Control
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof(Orientation), typeof(Ship), new PropertyMetadata(Orientation.Horizontal, OrientationProperty_Changed));

        protected UIElement _shipVisual;

        private int _length;
        private int _column = -1;
        private int _row = -1;

        private bool[] _hitLog;

        protected Ship(int length)
        {
            DefaultStyleKey = this.GetType();
            Length = length;
            HitLog = new bool[Length];
            this.SetValue(Grid.ColumnSpanProperty, length);
            ClearHitLog();
        }

        public override void OnApplyTemplate()
        {
            _shipVisual = GetTemplateChild("PART_ShipVisual") as UIElement;
            if (_shipVisual == null)
                throw new ArgumentException("Missing ship visual in template. Should be named PART_ShipVisual.");
            _shipVisual.RenderTransformOrigin = new Point(0, 0);

            ApplyOrientation();
        }

        /// <summary>
        /// Gets the length of ship (how many cells it occupies on board)
        /// </summary>
        public int Length
        {
            get { return _length; }
            protected set { _length = value; }
        }

        /// <summary>
        /// Gets or sets the column index of ship position (on battleship board)
        /// </summary>
        public int Column
        {
            get { return _column; }
            set { _column = value; }
        }

        /// <summary>
        /// Gets or sets the row index of ship position (on battleship board)
        /// </summary>
        public int Row
        {
            get { return _row; }
            set { _row = value; }
        }

        /// <summary>
        /// Returns whether the ship is placed on board.
        /// </summary>
        public bool IsPlaced { get { return _row > -1 && _column > -1; } }

        #region Orientation 

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        static void OrientationProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Ship ship = d as Ship;
            ship.ApplyOrientation();
        }

        private void ApplyOrientation()
        {
            if (_shipVisual != null)
            {
                if (Orientation == Orientation.Horizontal)
                {
                    this.SetValue(Grid.ColumnSpanProperty, this.Length);
                    _shipVisual.RenderTransform = null;
                }
                else
                {
                    this.SetValue(Grid.RowSpanProperty, this.Length);
                    TransformGroup group = new TransformGroup();
                    group.Children.Add(new RotateTransform() { Angle = 90 });
                    group.Children.Add(new TranslateTransform() { X = 20 });
                    _shipVisual.RenderTransform = group;
                }
            }
        }

        #endregion

        #region "Battle Log" - when battleship is attacked - logs where was hit

        protected bool[] HitLog
        {
            get { return _hitLog; }
            set { _hitLog = value; }
        }

        /// <summary>
        /// Gets whether ship is sunken (all positions were shot)
        /// </summary>
        public bool IsSunken
        {
            get
            {
                for (int i = 0; i < HitLog.Length; i++)
                {
                    if (!HitLog[i])
                        return false;
                }
                return true;
            }
        }

        private void ClearHitLog()
        {
            for (int i = 0; i < HitLog.Length; i++)
                HitLog[i] = false;
        }

        #endregion

        /// <summary>
        /// Gets the bounds of ship "territory" (where other ship cannot be placed)
        /// </summary>
        public Rect GetTerritoryBounds()
        {
            return GetTerritoryBounds(this.Column, this.Row);
        }

        /// <summary>
        /// Gets the bounds of ship "territory" (where other ship cannot be placed)
        /// </summary>
        /// <param name="column">Start column</param>
        /// <param name="row">Start row</param>
        public Rect GetTerritoryBounds(int column, int row)
        {
            int left = Math.Max(0, column - 1);
            int top = Math.Max(0, row - 1);
            int right, bottom;
            if (this.Orientation == Orientation.Horizontal)
            {
                right = Math.Min(9, column + this.Length);
                bottom = Math.Min(9, row + 1);
            }
            else
            {
                right = Math.Min(9, column + 1);
                bottom = Math.Min(9, row + this.Length);
            }
            return new Rect(
                new Point(left, top),
                new Point(right, bottom));
        }

        /// <summary>
        /// Probes the position of ship, if ship was hit then returns true, otherwise false.
        /// </summary>
        public bool Probe(int column, int row)
        {
            if (!IsPlaced)
                return false;
            else if (Orientation == Orientation.Horizontal && row == this.Row && column >= this.Column && column < this.Column + Length)
            {
                HitLog[column - this.Column] = true;
                return true;
            }
            else if (Orientation == Orientation.Vertical && column == this.Column && row >= this.Row && row < this.Row + Length)
            {
                HitLog[row - this.Row] = true;
                return true;
            }
            else
            {
                return false;
            }
        }
    }

}
