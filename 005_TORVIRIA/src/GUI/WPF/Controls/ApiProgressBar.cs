/*
 * Mirrors a WPF ProgressBar's state onto the taskbar button of the window that hosts it. On load
 * it finds that window, creates a TaskbarItemInfo if the window has none, pushes the current state
 * and fraction, and then subscribes to enabled, visible, indeterminate and value changes. Unload
 * removes those subscriptions. The SupportsTaskbarItemInfo flag gates every update, so changes
 * that arrive before load, or when no window was found, are ignored. Minimum and Maximum changes
 * arrive through overrides rather than events, so the same flag gates them as well.
 */
using System;
using System.Windows.Controls;
using System.Windows.Shell;
using System.ComponentModel;
using System.Windows;

namespace TORVIRIA.GUI.WPF.Controls
{
    public class ApiProgressBar : ProgressBar
    {
        /// <summary>
        /// Set to true only after a load that found a window, and set to false on unload; every
        /// update handler returns early while it is false.
        /// </summary>
        private bool SupportsTaskbarItemInfo;
        /// <summary>
        /// The taskbar info of the window found at load, shared by every handler that writes state
        /// or value.
        /// </summary>
        private TaskbarItemInfo currentInfo;
        private DependencyPropertyDescriptor DPDIsIndeterminate;
        public ApiProgressBar()
        {
            this.Loaded += new RoutedEventHandler(ApiProgressBar_Loaded);
            this.Unloaded += new RoutedEventHandler(ApiProgressBar_Unloaded);
            // The descriptor is how IsIndeterminate changes are observed; AddValueChanged in the
            // Loaded handler attaches to it and RemoveValueChanged on unload detaches.
            DPDIsIndeterminate = DependencyPropertyDescriptor.FromProperty(ProgressBar.IsIndeterminateProperty, typeof(ApiProgressBar));
        }

        private void ApiProgressBar_Unloaded(object sender, RoutedEventArgs e)
        {
            // The flag is cleared first because the Minimum and Maximum overrides cannot be
            // unsubscribed, and only the flag keeps them from writing to the old window's taskbar
            // info.
            SupportsTaskbarItemInfo = false;
            this.IsEnabledChanged -= new DependencyPropertyChangedEventHandler(ApiProgressBar_IsEnabledOrVisibleChanged);
            this.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(ApiProgressBar_IsEnabledOrVisibleChanged);
            DPDIsIndeterminate.RemoveValueChanged(this, IsIndeterminateChanged);
            this.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(ApiProgressBar_ValueChanged);
        }

        private void ApiProgressBar_Loaded(object sender, RoutedEventArgs e)
        {
            // GetWindow returns null when the control is not inside a Window; nothing is
            // subscribed then, so the flag stays false and the taskbar is never touched.
            var win = Window.GetWindow(this);
            if (win == null) return;
            if (win.TaskbarItemInfo == null)
                win.TaskbarItemInfo = new System.Windows.Shell.TaskbarItemInfo();
            currentInfo = win.TaskbarItemInfo;
            // None when disabled or hidden; otherwise Indeterminate or Normal, chosen by
            // IsIndeterminate.
            currentInfo.ProgressState = IsEnabled && IsVisible ? (IsIndeterminate ? TaskbarItemProgressState.Indeterminate : TaskbarItemProgressState.Normal) : TaskbarItemProgressState.None;
            // Fraction of the range, e.g. Value 30 with Minimum 10 and Maximum 60 gives
            // (30-10)/(60-10) = 0.4; if Maximum equals Minimum, the double division yields NaN or
            // infinity and that is passed on as is.
            currentInfo.ProgressValue = (Value - Minimum) / (Maximum - Minimum);
            SupportsTaskbarItemInfo = true;


            //EventHandler
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(ApiProgressBar_IsEnabledOrVisibleChanged);
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ApiProgressBar_IsEnabledOrVisibleChanged);
            // Subscriptions are added per load and removed per unload, so a control that is loaded
            // again gets one subscription each time.
            DPDIsIndeterminate.AddValueChanged(this, IsIndeterminateChanged);
            this.ValueChanged += new RoutedPropertyChangedEventHandler<double>(ApiProgressBar_ValueChanged);
        }

        private void ApiProgressBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!SupportsTaskbarItemInfo) return;
            // Recomputes the same fraction as at load whenever Value moves.
            currentInfo.ProgressValue = (Value - Minimum) / (Maximum - Minimum);
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);
            if (!SupportsTaskbarItemInfo) return;
            currentInfo.ProgressValue = (Value - Minimum) / (Maximum - Minimum);
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            if (!SupportsTaskbarItemInfo) return;
            currentInfo.ProgressValue = (Value - Minimum) / (Maximum - Minimum);
        }

        private void IsIndeterminateChanged(object sender, EventArgs e)
        {
            // Reuses the state logic; the called handler reads only the control's properties and
            // ignores its arguments, so empty event args are enough.
            ApiProgressBar_IsEnabledOrVisibleChanged(this, new DependencyPropertyChangedEventArgs());
        }

        private void ApiProgressBar_IsEnabledOrVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!SupportsTaskbarItemInfo) return;
            currentInfo.ProgressState = IsEnabled && IsVisible ? (IsIndeterminate ? TaskbarItemProgressState.Indeterminate : TaskbarItemProgressState.Normal) : TaskbarItemProgressState.None;
        }
    }
}
