/*
 * Stands in for the Silverlight plug-in in a web page: it starts BattleshipSL's App through the
 * stand-in runtime's host side and, since nothing is drawn, prints the screen as text after each
 * action, read from the visual tree. One action a line: "C R" (column and row, 0 to 9) clicks
 * that cell of the computer's board; restart, american, soviet and fullscreen click those
 * controls. The end of the input closes the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Evvodex.BattleshipSL;
using Evvodex.BattleshipSL.Ships;

static class Program
{
    static readonly Dictionary<string, string> Buttons = new Dictionary<string, string>
    {
        ["restart"] = "RestartGameButton", ["american"] = "AmericanFleet", ["soviet"] = "SovietFleet", ["fullscreen"] = "FullScreenButton",
    };

    static void Main()
    {
        var app = new App();
        Plugin.Start(app);
        var game = (FrameworkElement)app.RootVisual;
        Print(game);

        for (string line; (line = Console.ReadLine()) != null;)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string name;
            if (words.Length == 2 && int.TryParse(words[0], out int column) && int.TryParse(words[1], out int row))
            {
                var grid = (FrameworkElement)VisualTreeHelper.GetChild((DependencyObject)game.FindName("OpponentBoard"), 0);
                Plugin.Click(grid, new Point((column + 0.5) * grid.ActualWidth / 10, (row + 0.5) * grid.ActualHeight / 10));
            }
            else if (Buttons.TryGetValue(line.Trim(), out name))
            {
                var element = (FrameworkElement)game.FindName(name);
                Plugin.Click(element, new Point(element.ActualWidth / 2, element.ActualHeight / 2));
            }
            else
            {
                Console.WriteLine("Type a cell as column and row (0 to 9), or restart, american, soviet or fullscreen.");
                continue;
            }
            Plugin.RunUntilIdle();
            Print(game);
        }
        Plugin.Exit(app);
    }

    static IEnumerable<DependencyObject> Children(DependencyObject parent)
    {
        return Enumerable.Range(0, VisualTreeHelper.GetChildrenCount(parent)).Select(i => VisualTreeHelper.GetChild(parent, i));
    }

    static void Print(FrameworkElement game)
    {
        Console.WriteLine();
        Console.WriteLine(((TextBlock)game.FindName("Message")).Text);
        char[][] mine = Cells(game.FindName("PlayerBoard")), theirs = Cells(game.FindName("OpponentBoard"));
        Console.WriteLine("Your ships     My ships");
        for (int row = 0; row < 10; row++)
            Console.WriteLine(new string(mine[row]) + "     " + new string(theirs[row]));
        if (((UIElement)game.FindName("FleetTypeSelector")).Visibility == Visibility.Visible)
            Console.WriteLine("Choose: american (" + Label(game, "AmericanFleet") + ") or soviet (" + Label(game, "SovietFleet") + ")");
        Console.WriteLine("Full screen: " + (Application.Current.Host.Content.IsFullScreen ? "on" : "off"));
    }

    static string Label(FrameworkElement game, string name)
    {
        return ((TextBlock)Children((DependencyObject)game.FindName(name)).First()).Text;
    }

    /// <summary>'#' a ship shown on the board, 'X' a hit marker, 'o' a miss marker, '.' anything else.</summary>
    static char[][] Cells(object board)
    {
        char[][] cells = Enumerable.Range(0, 10).Select(_ => "..........".ToCharArray()).ToArray();
        var grid = Children((DependencyObject)board).First();
        foreach (UIElement child in Children(grid).OrderBy(c => c is Shot))
        {
            char mark;
            if (child is Shot)
            {
                var shown = Children(Children(child).First()).Cast<FrameworkElement>().First(p => p.Visibility == Visibility.Visible);
                mark = shown.Name == "PART_Hit" ? 'X' : 'o';
            }
            else if (child is Ship && child.Opacity > 0)
                mark = '#';
            else
                continue;

            int column = (int)child.GetValue(Grid.ColumnProperty), row = (int)child.GetValue(Grid.RowProperty);
            for (int c = column; c < column + (int)child.GetValue(Grid.ColumnSpanProperty); c++)
                for (int r = row; r < row + (int)child.GetValue(Grid.RowSpanProperty); r++)
                    cells[r][c] = mark;
        }
        return cells;
    }
}
