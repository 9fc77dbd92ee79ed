/*
 * Stands in for the Silverlight plug-in's runtime: brushes, transforms, storyboards, mouse input,
 * the dispatcher and its timers, and the web page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interop;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public static class Colors
    {
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
    }

    public abstract class Brush { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }

        public Color Color { get; set; }
    }

    public abstract class Transform { }

    public class TransformGroup : Transform
    {
        public List<Transform> Children { get; } = new List<Transform>();
    }

    public class RotateTransform : Transform
    {
        public double Angle { get; set; }
    }

    public class TranslateTransform : Transform
    {
        public double X { get; set; }
    }

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            return ((UIElement)reference).VisualChildren.Count();
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((UIElement)reference).VisualChildren.ElementAt(childIndex);
        }
    }
}

namespace System.Windows.Media.Animation
{
    /// <summary>Animates nothing: Begin raises Completed afterwards, through the dispatcher.</summary>
    public class Storyboard
    {
        public event EventHandler Completed;

        public void Begin()
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => Completed?.Invoke(this, EventArgs.Empty));
        }
    }
}

namespace System.Windows.Input
{
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class MouseButtonEventArgs : RoutedEventArgs
    {
        private readonly Point _point;

        internal MouseButtonEventArgs(Point point) { _point = point; }

        public bool Handled { get; set; }

        public Point GetPosition(UIElement relativeTo)
        {
            Point origin = Plugin.Origin(relativeTo);
            return new Point(_point.X - origin.X, _point.Y - origin.Y);
        }
    }
}

namespace System.Windows.Threading
{
    /// <summary>Queues work and keeps timers on a clock that the host moves on (see Plugin.RunUntilIdle).</summary>
    public class Dispatcher
    {
        internal readonly Queue<Action> Queue = new Queue<Action>();
        internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        internal TimeSpan Now;

        /// <summary>
        /// Returns nothing, where Silverlight's BeginInvoke returns a DispatcherOperation.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            Queue.Enqueue(a);
        }
    }

    public class DispatcherTimer
    {
        private readonly Dispatcher _dispatcher = Deployment.Current.Dispatcher;
        internal TimeSpan Due;

        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        public void Start()
        {
            Due = _dispatcher.Now + Interval;
            if (!_dispatcher.Timers.Contains(this)) _dispatcher.Timers.Add(this);
        }

        public void Stop()
        {
            _dispatcher.Timers.Remove(this);
        }

        internal void RaiseTick()
        {
            Due += Interval;
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    /// <summary>The web page: a script given to Eval is printed.</summary>
    public class HtmlWindow
    {
        public object Eval(string code)
        {
            Console.WriteLine("HtmlPage.Window.Eval: " + code);
            // Nothing is run and null comes back for any script, where a browser would run it and
            // give back its result.
            return null;
        }
    }
}
