/*
 * Runs one Battleship match between a human and an AI player on two boards. On load, both boards'
 * ShotFired events go to one handler, and Restart builds fresh fleets and plays
 * GameStartAnimation, whose completion calls NextMove to hand the turn to CurrentPlayer. Each shot
 * result comes back through Board_ShotFired. It shows a message, passes the turn only on a miss,
 * and then either disables both boards or calls NextMove again. Choosing a fleet in the selector
 * replaces _fleetType and restarts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Evvodex.BattleshipSL.Ships;

namespace Evvodex.BattleshipSL
{
    public partial class Game : UserControl
    {
        /// <summary>
        /// Each entry is a ship length that GetNewFleet turns into a ship; the fleet selector
        /// handlers swap in a new array before calling Restart.
        /// </summary>
        private int[] _fleetType = new int[] { 4, 3, 3, 2, 2, 2, 1, 1, 1, 1 }; // default starting fleet

        Player LocalPlayer { get; set; }
        Player OpponentPlayer { get; set; }
        Player CurrentPlayer { get; set; }

        public Game()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ((Storyboard)Resources["WavingStoryboard"]).Begin();
            ((Storyboard)Resources["CloudsStoryboard"]).Begin();

            LocalPlayer = new HumanPlayer();
            OpponentPlayer = new AIPlayer();
            // One handler serves both boards; it tells the shooter apart only by CurrentPlayer,
            // and the finished board by the sender.
            PlayerBoard.ShotFired += Board_ShotFired;
            OpponentBoard.ShotFired += Board_ShotFired;

            ((Storyboard)Resources["GameStartAnimation"]).Completed += GameStartAnimation_Completed;

            Restart();
        }

        /// <summary>
        /// The first turn starts only here, once the intro animation has finished.
        /// </summary>
        private void GameStartAnimation_Completed(object sender, EventArgs e)
        {
            NextMove();
        }

        private void Restart()
        {
            this.CurrentPlayer = this.LocalPlayer;
            LocalPlayer.Reset();
            OpponentPlayer.Reset();

            // Each board gets its own list of new ship instances built from the current
            // _fleetType.
            PlayerBoard.NewGame(GetNewFleet());
            OpponentBoard.NewGame(GetNewFleet());

            Message.Text = "Shoot...";
            ((Storyboard)Resources["GameStartAnimation"]).Begin();
        }

        private void Board_ShotFired(object sender, ShotFiredEventArgs e)
        {
            // CurrentPlayer is still the shooter at this point, because the turn switch happens
            // below, so this picks the wording for who fired.
            if (this.CurrentPlayer == this.LocalPlayer)
            {
                switch (e.Result)
                {
                    case ShotResult.Missed:
                        Message.Text = "MISSED! My turn...";
                        break;
                    case ShotResult.Hit:
                        Message.Text = "HIT! Shoot again.";
                        break;
                    case ShotResult.Sunken:
                        Message.Text = "SUNKEN! Shoot again.";
                        break;
                }
            }
            else
            {
                switch (e.Result)
                {
                    case ShotResult.Missed:
                        Message.Text = "I've MISSED. Shoot!";
                        break;
                    case ShotResult.Hit:
                        Message.Text = "Gottcha!";
                        break;
                    case ShotResult.Sunken:
                        Message.Text = "SUNKEN! I shoot again.";
                        break;
                }
            }
            (Resources["MessageAnimation"] as Storyboard).Begin();

            if (e.Result == ShotResult.Missed)
            {
                // switch the player
                CurrentPlayer = (CurrentPlayer == this.LocalPlayer) ? this.OpponentPlayer : this.LocalPlayer;
            }

            // Because only a miss changes the turn, after a finishing hit or sink CurrentPlayer is
            // still the one who fired, and that picks the win or lose text.
            if (((Board)sender).IsGameOver)
            {
                if (this.CurrentPlayer == this.LocalPlayer)
                {
                    Message.Text = "Congratulations! YOU WIN!";
                }
                else
                {
                    Message.Text = "Sorry but... YOU LOOSE!";
                }

                PlayerBoard.Disable();
                OpponentBoard.Disable();
            }
            else
            {
                // Otherwise the next turn starts at once: the same shooter after a hit or sink,
                // the other player after a miss.
                NextMove();
            }
        }

        /// <summary>
        /// Generates a new fleet from current fleet type
        /// </summary>
        List<Ship> GetNewFleet()
        {
            // Values 1 to 5 map to PatrolBoat, Submarine, Destroyer, Battleship and
            // AircraftCarrier, whose lengths are 1 to 5; any other value adds nothing. The default
            // array gives one 4, two 3s, three 2s and four 1s, 20 cells in all.
            List<Ship> fleet = new List<Ship>();
            foreach (var item in _fleetType)
            {
                switch (item)
                {
                    case 1:
                        fleet.Add(new PatrolBoat());
                        break;
                    case 2:
                        fleet.Add(new Submarine());
                        break;
                    case 3:
                        fleet.Add(new Destroyer());
                        break;
                    case 4:
                        fleet.Add(new Battleship());
                        break;
                    case 5:
                        fleet.Add(new AircraftCarrier());
                        break;
                }
            }
            return fleet;
        }

        private void NextMove()
        {
            // The board being shot at is enabled and the shooter's own board is disabled, so the
            // AI's turn enables PlayerBoard and the human's turn enables OpponentBoard; that same
            // board is passed to Shoot.
            if(this.CurrentPlayer == OpponentPlayer)
            {
                PlayerBoard.Enable();
                OpponentBoard.Disable();
            }
            else
            {
                PlayerBoard.Disable();
                OpponentBoard.Enable();
            }
            this.CurrentPlayer.Shoot(this.CurrentPlayer == this.LocalPlayer ? OpponentBoard : PlayerBoard);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Starts a new match at once with the current fleet; unlike Restart, it skips
            // GameStartAnimation and the message reset and calls NextMove directly.
            this.CurrentPlayer = this.LocalPlayer;
            OpponentPlayer.Reset();
            PlayerBoard.NewGame(GetNewFleet());
            OpponentBoard.NewGame(GetNewFleet());
            NextMove();
        }

        private void RestartButton_Click(object sender, RoutedEventArgs e)
        {
            // Only shows the selector; the restart happens when a fleet is picked.
            FleetTypeSelector.Visibility = System.Windows.Visibility.Visible;
        }

        private void FullScreenButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Application.Current.Host.Content.IsFullScreen = !System.Windows.Application.Current.Host.Content.IsFullScreen;
        }

        private void AmericanFleet_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FleetTypeSelector.Visibility = System.Windows.Visibility.Collapsed;
            // Five ships of lengths 5, 4, 3, 3 and 2, 17 cells in all.
            _fleetType = new int[] { 5, 4, 3, 3, 2 };
            Restart();
        }

        private void SovietFleet_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FleetTypeSelector.Visibility = System.Windows.Visibility.Collapsed;
            _fleetType = new int[] { 4, 3, 3, 2, 2, 2, 1, 1, 1, 1 };
            Restart();
        }
    }
}
