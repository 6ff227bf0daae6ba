// Stand-in for the WPF assemblies PresentationFramework and PresentationCore, which Mono lacks: only
// the types the desktop's own types (and the Globalizer and Telerik stand-ins) derive from or hold in
// fields, empty, so that the desktop assembly's types load in the tests (EF lists them all to map
// the entities). Nothing here draws or runs; the tests hand this assembly to the loader when it asks
// for those two (tests/Desktop/WpfTypesResolver.cs). The application keeps the resources a test
// gives it, so that the program's texts are found by key as in WPF.
using System;
using System.Collections.Generic;

namespace System.Windows
{
    public class Application
    {
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public object TryFindResource(object resourceKey) => Resources.TryGetValue(resourceKey, out var value) ? value : null;
    }

    public class Window { }
    public class FrameworkElement { }
    public class ResourceDictionary : Dictionary<object, object> { }
    public class StartupEventArgs { }
    public class ExitEventArgs { }
    public class RoutedEventArgs { }
    public enum Visibility { Visible, Hidden, Collapsed }
    public struct Thickness { public double Left, Top, Right, Bottom; }
}

namespace System.Windows.Controls
{
    public class Page { }
    public class UserControl { }
    public class Button { }
    public class Canvas { }
    public class Frame { }
    public class Grid { }
    public class TextBlock { }
    public class TextBox { }
    public class Viewport3D { }
    public class WebBrowser { }
}

namespace System.Windows.Data
{
    public interface IValueConverter { }
}

namespace System.Windows.Input
{
    public class KeyEventArgs { }
}

namespace System.Windows.Media
{
    public abstract class Brush { }
    public class DrawingImage { }
    public class SolidColorBrush { }
}

namespace System.Windows.Media.Media3D
{
    public class AxisAngleRotation3D { }
    public class GeometryModel3D { }
    public class Model3DGroup { }
    public class OrthographicCamera { }
    public struct Vector3D { public double X, Y, Z; }
}

namespace System.Windows.Shapes
{
    public class Path { }
}
