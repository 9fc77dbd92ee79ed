/*
 * Stands in for the Silverlight plug-in's runtime: dependency properties, the element tree, the
 * application and its start-up events. Nothing is drawn and there is no layout pass.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) : this(defaultValue, null) { }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }

        public object DefaultValue { get; private set; }
        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public class DependencyProperty
    {
        internal Type PropertyType;
        internal PropertyMetadata Metadata;

        /// <summary>
        /// Name and owner type are dropped, so a property is reached only through the returned
        /// object, not by name as in Silverlight.
        /// </summary>
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty { PropertyType = propertyType, Metadata = typeMetadata };
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }
    }

    /// <summary>
    /// Carries no property, old value or new value, unlike Silverlight's, so a callback must read
    /// the current value itself.
    /// </summary>
    public class DependencyPropertyChangedEventArgs { }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return _values.TryGetValue(dp, out value) ? value : dp.Metadata.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            object old = GetValue(dp);
            // The value is stored without checking it against the property type, where Silverlight
            // throws ArgumentException on a mismatch.
            _values[dp] = value;
            if (!Equals(old, value) && dp.Metadata.PropertyChangedCallback != null)
                dp.Metadata.PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs());
        }
    }

    public enum Visibility { Visible, Collapsed }

    public struct Point
    {
        public Point(double x, double y) : this() { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height) : this()
        {
            X = x; Y = y; Width = width; Height = height;
        }

        public Rect(Point point1, Point point2)
            : this(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y), Math.Abs(point2.X - point1.X), Math.Abs(point2.Y - point1.Y)) { }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get { return X; } }
        public double Top { get { return Y; } }
        public double Right { get { return X + Width; } }
        public double Bottom { get { return Y + Height; } }
    }

    public class RoutedEventArgs : EventArgs { }

    public class ResourceDictionary : Dictionary<object, object> { }

    public abstract class UIElement : DependencyObject
    {
        private bool _shown;

        /// <summary>
        /// Visibility and Opacity are plain properties here, not dependency properties as in
        /// Silverlight, so no DependencyProperty object exists for them.
        /// </summary>
        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1;
        public Media.Transform RenderTransform { get; set; }
        public Point RenderTransformOrigin { get; set; }
        public event MouseButtonEventHandler MouseLeftButtonDown;

        internal UIElement VisualParent;
        internal virtual IEnumerable<UIElement> VisualChildren { get { return Enumerable.Empty<UIElement>(); } }

        /// <summary>Joins the shown tree: templates are applied, then children are shown, then Loaded.</summary>
        internal void Show()
        {
            if (_shown) return;
            _shown = true;
            (this as Control)?.ApplyTemplate();
            foreach (UIElement child in VisualChildren.ToList())
                child.Show();
            (this as FrameworkElement)?.RaiseLoaded();
        }

        internal void Adopt(UIElement child)
        {
            if (child.VisualParent != null)
                throw new InvalidOperationException("Element is already the child of another element.");
            child.VisualParent = this;
            if (_shown) child.Show();
        }

        internal void RaiseMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            MouseLeftButtonDown?.Invoke(this, e);
        }
    }

    public abstract class FrameworkElement : UIElement
    {
        internal Dictionary<string, object> NameScope;

        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        /// <summary>
        /// With no layout pass the actual size is just the set Width or Height, or 0 when unset,
        /// rather than the measured size Silverlight reports.
        /// </summary>
        public double ActualWidth { get { return double.IsNaN(Width) ? 0 : Width; } }
        public double ActualHeight { get { return double.IsNaN(Height) ? 0 : Height; } }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            object found;
            for (UIElement e = this; e != null; e = e.VisualParent)
                if ((e as FrameworkElement)?.NameScope?.TryGetValue(name, out found) == true)
                    return found;
            return null;
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class StartupEventArgs : EventArgs { }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        internal ApplicationUnhandledExceptionEventArgs(Exception exception) { ExceptionObject = exception; }

        public Exception ExceptionObject { get; private set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application() { Current = this; }

        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public SilverlightHost Host { get; } = new SilverlightHost();

        public event EventHandler<StartupEventArgs> Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>Loads a page's XAML, addressed as /Assembly;component/Path, into the component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(";component/");
            var assembly = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == parts[0]);
            var names = new Dictionary<string, object>();
            XamlLoader.Load(assembly, parts[1], component, names);
            if (component is FrameworkElement element) element.NameScope = names;
        }

        internal void RaiseStartup() { Startup?.Invoke(this, new StartupEventArgs()); }
        internal void RaiseExit() { Exit?.Invoke(this, EventArgs.Empty); }

        internal bool Handle(Exception exception)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(exception);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();
        public Dispatcher Dispatcher { get; internal set; } = new Dispatcher();
    }

    [ContentProperty("Setters")]
    public class Style
    {
        public Type TargetType { get; set; }
        public List<Setter> Setters { get; } = new List<Setter>();
    }

    /// <summary>Property names the target's CLR property that the value is given to.</summary>
    public class Setter
    {
        public string Property { get; set; }
        public object Value { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TemplateVisualStateAttribute : Attribute
    {
        public string Name { get; set; }
        public string GroupName { get; set; }
    }

    [ContentProperty("Storyboard")]
    public class VisualState
    {
        public string Name { get; set; }
        public Media.Animation.Storyboard Storyboard { get; set; }
    }

    [ContentProperty("States")]
    public class VisualStateGroup
    {
        public string Name { get; set; }
        public List<VisualState> States { get; } = new List<VisualState>();
        public VisualState CurrentState { get; internal set; }
    }

    public static class VisualStateManager
    {
        private static readonly DependencyProperty VisualStateGroupsProperty =
            DependencyProperty.RegisterAttached("VisualStateGroups", typeof(List<VisualStateGroup>), typeof(VisualStateManager), new PropertyMetadata(null));

        public static List<VisualStateGroup> GetVisualStateGroups(DependencyObject obj)
        {
            var groups = (List<VisualStateGroup>)obj.GetValue(VisualStateGroupsProperty);
            if (groups == null) obj.SetValue(VisualStateGroupsProperty, groups = new List<VisualStateGroup>());
            return groups;
        }

        /// <summary>Moves the control to the named state of its template root's groups.</summary>
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            if (control.TemplateRoot == null) return false;
            // useTransitions is ignored and the storyboard is started again even when the group is
            // already in that state, where Silverlight returns true at once.
            foreach (VisualStateGroup group in GetVisualStateGroups(control.TemplateRoot))
                foreach (VisualState state in group.States.Where(s => s.Name == stateName))
                {
                    group.CurrentState = state;
                    state.Storyboard?.Begin();
                    return true;
                }
            return false;
        }
    }
}
