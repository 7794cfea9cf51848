using System.ComponentModel;
using System.Windows;

using TORVIRIA.IO;

namespace TORVIRIA.Modules.WindowPositioning
{
    /// <summary>
    /// Stellt Position und Größe eines Fensters beim Öffnen wieder her und speichert sie beim Schließen.
    /// </summary>
    public static class WindowPositioning
    {
        public static void ApplyFor(Window window)
        {
            WindowPosition Position = WindowPositionStorage.Current[window];

            // Nothing is restored before the window was closed once; it then opens where its XAML says.
            double Width = Position.GetWindowProperty<double>("Width", double.NaN);
            if (!double.IsNaN(Width))
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = Position.GetWindowProperty<double>("Left", window.Left);
                window.Top = Position.GetWindowProperty<double>("Top", window.Top);
                window.Width = Width;
                window.Height = Position.GetWindowProperty<double>("Height", window.Height);
                if (Position.GetWindowProperty<bool>("Maximized", false))
                    window.WindowState = WindowState.Maximized;
            }

            window.Closing += delegate(object sender, CancelEventArgs e)
            {
                // RestoreBounds holds the normal size and place also while the window is maximized.
                Rect Bounds = window.RestoreBounds;
                Position.SetWindowProperty("Left", Bounds.Left);
                Position.SetWindowProperty("Top", Bounds.Top);
                Position.SetWindowProperty("Width", Bounds.Width);
                Position.SetWindowProperty("Height", Bounds.Height);
                Position.SetWindowProperty("Maximized", window.WindowState == WindowState.Maximized);
            };
        }
    }

    /// <summary>
    /// Gives each window its WindowPosition.
    /// </summary>
    public class WindowPositionStorage
    {
        public static WindowPositionStorage Current { get; } = new WindowPositionStorage();

        public WindowPosition this[Window window]
        {
            get { return new WindowPosition(window); }
        }
    }

    /// <summary>
    /// Named values of one window class, kept in the user's registry by ObjectBrain.
    /// </summary>
    public class WindowPosition
    {
        private ObjectBrain Brain;

        public WindowPosition(Window window)
        {
            Brain = new ObjectBrain(window);
        }

        public T GetWindowProperty<T>(string Key, T DefaultValue)
        {
            return Brain.Value<T>(Key, DefaultValue);
        }

        public void SetWindowProperty(string Key, object Value)
        {
            Brain[Key] = Value;
        }
    }
}
