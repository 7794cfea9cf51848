/*
 * Static WPF utilities: a recursive pass that writes each serialized dependency property of an
 * element tree back with its own current value, helpers that list an object's dependency or
 * attached properties through its markup serialization view, a window-handle getter, pack-URI
 * image loaders, and two ways to push pending layout and rendering through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Markup.Primitives;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Threading;

namespace TORVIRIA.GUI.WPF
{
    public static class Helper
    {
        /// <summary>
        /// Visual children are handled first and then the element itself. Visibility and
        /// VisualStateGroups are skipped. If SetValue throws for a property, that property's name
        /// is shown in a message box and the loop goes on with the next one.
        /// </summary>
        public static void CleanBindings(DependencyObject KillMe)
        {
            //Bindungen innerhalb des Steuerelements
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(KillMe); i++)
            {
                CleanBindings(VisualTreeHelper.GetChild(KillMe, i));
            }

            //Bindungen des Steuerelements
            foreach (DependencyProperty p in GetDependencyProperties(KillMe))
            {
                try
                {
                    if (p != UIElement.VisibilityProperty && p != VisualStateManager.VisualStateGroupsProperty)
                    {
                        KillMe.SetValue(p, KillMe.GetValue(p));
                    }
                }
                catch
                {
                    MessageBox.Show(p.ToString());
                }
            }
        }

        /// <summary>
        /// MarkupWriter.GetMarkupObjectFor exposes the properties XAML serialization would write,
        /// so only those backed by a DependencyProperty are returned, not every property registered
        /// on the type; the list is empty when it returns null.
        /// </summary>
        public static List<DependencyProperty> GetDependencyProperties(Object element)
        {
            List<DependencyProperty> Ret = new List<DependencyProperty>();
            MarkupObject MO = MarkupWriter.GetMarkupObjectFor(element);

            if (MO != null)
            {
                foreach (MarkupProperty MP in MO.Properties)
                {
                    if (MP.DependencyProperty != null)
                    {
                        Ret.Add(MP.DependencyProperty);
                    }
                }
            }
            return Ret;
        }

        /// <summary>
        /// Same walk as above, but it keeps only the properties flagged as attached.
        /// </summary>
        public static List<DependencyProperty> GetAttachedProperties(Object element)
        {
            List<DependencyProperty> Ret = new List<DependencyProperty>();
            MarkupObject MO = MarkupWriter.GetMarkupObjectFor(element);

            if (MO != null)
            {
                foreach (MarkupProperty MP in MO.Properties)
                {
                    if (MP.IsAttached)
                    {
                        Ret.Add(MP.DependencyProperty);
                    }
                }
            }
            return Ret;
        }

        /// <summary>
        /// EnsureHandle creates the native handle if it does not exist yet; if that throws,
        /// whatever Handle currently holds is returned, which may be IntPtr.Zero.
        /// </summary>
        public static IntPtr WindowToIntPtr(Window thisForm)
        {
            WindowInteropHelper ur_Wind = new System.Windows.Interop.WindowInteropHelper(thisForm);
            IntPtr Hand = IntPtr.Zero;
            try
            {
                Hand = ur_Wind.EnsureHandle();
            }
            catch
            {
                Hand = ur_Wind.Handle;
            }
            return Hand;
        }

        #region Image
        public static Image PathToImage(string path, double Size, string ProjectName)
        {
            // A square image whose side is Size.
            return new Image { Source = PathToImageSource(path, ProjectName), Width = Size, Height = Size };
        }
        public static BitmapImage PathToImageSource(string Path, string ProjectName)
        {
            BitmapImage _Image = new BitmapImage();
            _Image.BeginInit();
            _Image.UriSource = new Uri("pack://application:,,,/" + ProjectName + ";" + Path);
            _Image.EndInit();
            return _Image;
        }
        #endregion

        #region Dispatching
        /// <summary>
        /// ui updates itself. no loop needed
        /// </summary>
        public static void Refresh(UIElement _Element)
        {
            _Element.UpdateLayout();
            // Invoking an empty delegate at Render priority returns only after dispatcher work
            // already queued at that priority or higher has run, so pending layout and rendering
            // are done when the call returns.
            _Element.Dispatcher.Invoke(delegate() { }, DispatcherPriority.Render);
        }
        public static void Render(UIElement _Element)
        {
            // Runs on the element's dispatcher, so it can be called from other threads; it
            // measures with unlimited space and arranges at the desired size, which gives the
            // element a size even when no parent has laid it out.
            _Element.Dispatcher.Invoke(delegate
            {
                _Element.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                _Element.Arrange(new Rect(_Element.DesiredSize));
                _Element.UpdateLayout();
            }, DispatcherPriority.Render);
        }
        #endregion
    }
}
