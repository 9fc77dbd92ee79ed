/*
 * Stands in for the Silverlight plug-in's runtime: the host's side, what the plug-in itself does.
 * It starts an Application, shows a root visual, runs the dispatcher until it is idle and delivers
 * left clicks. There is no layout pass: a Grid's children sit in their cells, a Canvas's at
 * Canvas.Left and Canvas.Top, and any other child over its parent.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Content Content { get; } = new Content();
    }

    public class Content
    {
        public bool IsFullScreen { get; set; }
    }

    public static class Plugin
    {
        /// <summary>Raises Startup with a fresh dispatcher, shows the root visual and runs the dispatcher.</summary>
        public static void Start(Application application)
        {
            Deployment.Current.Dispatcher = new Threading.Dispatcher();
            Run(application.RaiseStartup);
            Show(application.RootVisual);
            RunUntilIdle();
        }

        public static void Exit(Application application)
        {
            application.RaiseExit();
        }

        /// <summary>Applies the templates of the tree and raises Loaded.</summary>
        public static void Show(UIElement root)
        {
            Run(root.Show);
        }

        /// <summary>Runs queued work and timer ticks in the order they fall due, moving the clock to
        /// each, until nothing is left or, with within, until that much time has passed.</summary>
        public static void RunUntilIdle(TimeSpan? within = null)
        {
            var dispatcher = Deployment.Current.Dispatcher;
            TimeSpan end = within == null ? TimeSpan.MaxValue : dispatcher.Now + within.Value;
            while (true)
            {
                if (dispatcher.Queue.Count > 0)
                {
                    Run(dispatcher.Queue.Dequeue());
                    continue;
                }
                var timer = dispatcher.Timers.OrderBy(t => t.Due).FirstOrDefault();
                if (timer == null || timer.Due > end) break;
                dispatcher.Now = timer.Due;
                Run(timer.RaiseTick);
            }
            if (within != null) dispatcher.Now = end;
        }

        /// <summary>A left click at a point of the element, delivered to the topmost element under it
        /// and bubbled up; dropped under a disabled control.</summary>
        public static void Click(UIElement element, Point point)
        {
            Run(() =>
            {
                Point origin = Origin(element);
                var at = new Point(origin.X + point.X, origin.Y + point.Y);
                UIElement root = element;
                while (root.VisualParent != null) root = root.VisualParent;

                UIElement target = HitTest(root, at.X, at.Y);
                for (UIElement e = target; e != null; e = e.VisualParent)
                    if (e is Control control && !control.IsEnabled) return;

                var args = new MouseButtonEventArgs(at);
                for (UIElement e = target; e != null && !args.Handled; e = e.VisualParent)
                {
                    e.RaiseMouseLeftButtonDown(args);
                    if (e is ButtonBase button)
                    {
                        args.Handled = true;
                        button.OnClick();
                    }
                }
            });
        }

        /// <summary>An exception that escapes goes to Application.UnhandledException; left
        /// unhandled, it stops the application.</summary>
        private static void Run(Action work)
        {
            try
            {
                work();
            }
            catch (Exception exception) when (Application.Current != null && Application.Current.Handle(exception))
            {
            }
        }

        internal static Point Origin(UIElement element)
        {
            double x = 0, y = 0;
            for (UIElement e = element; e != null; e = e.VisualParent)
            {
                Rect slot = Slot(e);
                x += slot.X;
                y += slot.Y;
            }
            return new Point(x, y);
        }

        /// <summary>The element's place in its parent's coordinates.</summary>
        private static Rect Slot(UIElement element)
        {
            var e = (FrameworkElement)element;
            Rect area;
            if (e.VisualParent is Grid grid)
            {
                int column = (int)e.GetValue(Grid.ColumnProperty), row = (int)e.GetValue(Grid.RowProperty);
                var columns = grid.ColumnDefinitions.Select(c => c.Width);
                var rows = grid.RowDefinitions.Select(r => r.Height);
                area = new Rect(columns.Take(column).Sum(), rows.Take(row).Sum(),
                    columns.Skip(column).Take((int)e.GetValue(Grid.ColumnSpanProperty)).Sum(),
                    rows.Skip(row).Take((int)e.GetValue(Grid.RowSpanProperty)).Sum());
            }
            else if (e.VisualParent is Canvas)
                area = new Rect((double)e.GetValue(Canvas.LeftProperty), (double)e.GetValue(Canvas.TopProperty), 0, 0);
            else if (e.VisualParent != null)
            {
                Rect parent = Slot(e.VisualParent);
                area = new Rect(0, 0, parent.Width, parent.Height);
            }
            else
                area = new Rect();
            return new Rect(area.X, area.Y, double.IsNaN(e.Width) ? area.Width : e.Width, double.IsNaN(e.Height) ? area.Height : e.Height);
        }

        private static UIElement HitTest(UIElement element, double x, double y)
        {
            if (element.Visibility == Visibility.Collapsed) return null;
            Rect slot = Slot(element);
            x -= slot.X;
            y -= slot.Y;
            foreach (UIElement child in element.VisualChildren.OrderBy(c => (int)c.GetValue(Canvas.ZIndexProperty)).Reverse())
            {
                UIElement hit = HitTest(child, x, y);
                if (hit != null) return hit;
            }
            bool surface = element is ButtonBase || (element as Panel)?.Background != null
                || (element as Border)?.Background != null || (element as Shape)?.Fill != null;
            return surface && x >= 0 && y >= 0 && x <= slot.Width && y <= slot.Height ? element : null;
        }
    }
}
