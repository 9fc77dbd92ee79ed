/*
 * Stands in for the Silverlight plug-in's runtime: controls, templates, panels and shapes.
 * A control's style comes from Themes/generic.xaml of its DefaultStyleKey type's assembly.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows.Controls
{
    public enum Orientation { Horizontal, Vertical }

    public class UIElementCollection : Collection<UIElement>
    {
        private readonly UIElement _owner;

        internal UIElementCollection(UIElement owner) { _owner = owner; }

        protected override void InsertItem(int index, UIElement item)
        {
            _owner.Adopt(item);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].VisualParent = null;
            base.RemoveItem(index);
        }
    }

    /// <summary>Keeps its XAML and builds a fresh tree of it for each control.</summary>
    public class ControlTemplate
    {
        internal XElement Content;

        public Type TargetType { get; set; }
    }

    public class Control : FrameworkElement
    {
        private static readonly Dictionary<Assembly, ResourceDictionary> Themes = new Dictionary<Assembly, ResourceDictionary>();
        private Dictionary<string, object> _templateNames;

        internal UIElement TemplateRoot;

        protected object DefaultStyleKey { get; set; }
        public ControlTemplate Template { get; set; }
        public bool IsEnabled { get; set; } = true;

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return TemplateRoot == null ? Enumerable.Empty<UIElement>() : new[] { TemplateRoot }; }
        }

        public virtual void OnApplyTemplate() { }

        protected DependencyObject GetTemplateChild(string childName)
        {
            object child = null;
            _templateNames?.TryGetValue(childName, out child);
            return child as DependencyObject;
        }

        internal void ApplyTemplate()
        {
            var key = DefaultStyleKey as Type;
            // A locally set Template skips the theme style as a whole, so its other setters are
            // lost too; in Silverlight the default style still applies, with local values winning.
            if (Template == null && key != null)
            {
                ResourceDictionary theme;
                if (!Themes.TryGetValue(key.Assembly, out theme))
                    Themes[key.Assembly] = theme = (ResourceDictionary)XamlLoader.Load(key.Assembly, "Themes/generic.xaml", null, new Dictionary<string, object>());
                object style = null;
                theme?.TryGetValue(key, out style);
                foreach (Setter setter in (style as Style)?.Setters ?? new List<Setter>())
                    GetType().GetProperty(setter.Property).SetValue(this, setter.Value);
            }
            if (Template == null) return;

            _templateNames = new Dictionary<string, object>();
            TemplateRoot = (UIElement)XamlLoader.Load(Template.Content, null, _templateNames);
            Adopt(TemplateRoot);
            OnApplyTemplate();
        }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        private UIElement _content;

        public UIElement Content
        {
            get { return _content; }
            set { Adopt(value); _content = value; }
        }

        internal override IEnumerable<UIElement> VisualChildren { get { return _content == null ? Enumerable.Empty<UIElement>() : new[] { _content }; } }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        /// <summary>
        /// Content is only kept here: it is never adopted, shown, found by FindName or hit, while
        /// Silverlight's ContentPresenter puts content in the visual tree.
        /// </summary>
        public object Content { get; set; }
    }

    public class Button : Primitives.ButtonBase { }

    [ContentProperty("Children")]
    public abstract class Panel : FrameworkElement
    {
        protected Panel() { Children = new UIElementCollection(this); }

        public UIElementCollection Children { get; private set; }
        public Brush Background { get; set; }
        internal override IEnumerable<UIElement> VisualChildren { get { return Children; } }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));
        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ZIndexProperty = DependencyProperty.RegisterAttached("ZIndex", typeof(int), typeof(Canvas), new PropertyMetadata(0));
    }

    public class ColumnDefinition
    {
        /// <summary>
        /// A plain number defaulting to 0, not a GridLength defaulting to one star as in
        /// Silverlight, so an unsized column, like an unsized row, adds nothing to the host's cell
        /// sums.
        /// </summary>
        public double Width { get; set; }
    }

    public class RowDefinition
    {
        public double Height { get; set; }
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), new PropertyMetadata(0));
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), new PropertyMetadata(0));
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));

        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
    }

    public class Border : FrameworkElement
    {
        public Brush Background { get; set; }
    }

    [ContentProperty("Text")]
    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>
        /// The host calls this as soon as the left button goes down on the button, with no press,
        /// release or ClickMode handling as in Silverlight.
        /// </summary>
        internal void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class ToggleButton : ButtonBase { }
}

namespace System.Windows.Shapes
{
    public abstract class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
    }

    public class Path : Shape { }

    public class Rectangle : Shape { }
}
