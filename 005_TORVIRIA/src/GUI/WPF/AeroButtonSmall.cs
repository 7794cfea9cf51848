/*
 * A small WPF button built entirely in code: a grid stacks two rounded rectangles as border and
 * gradient background, with a content grid on top that holds an icon column and a caption column.
 * Releasing the left mouse button over the control raises Clicked. The hover look comes from
 * polling. A BackgroundWorker runs while the control is loaded and reports progress every 50 ms.
 * Each report compares IsMouseOver with the last state seen and restyles only on a change. Loaded
 * starts the worker, Unloaded and the finalizer request cancellation, and completion restarts it
 * if the control is loaded again.
 */
namespace TORVIRIA.GUI.WPF
{
	using System.ComponentModel;
	using System.Threading;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Media.Effects;
	using System.Windows.Shapes;

	public class AeroButtonSmall : UserControl
	{
		/// <summary>
		/// Raised with the control itself as sender, because the mouse handler is attached to this
		/// control.
		/// </summary>
		public event RoutedEventHandler Clicked;

		public AeroButtonSmall()
		{
			this.VerticalContentAlignment = VerticalAlignment.Stretch;
			this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
			this.MouseLeftButtonUp += this.AeroButtonSmall_MouseLeftButtonUp;

			this.MainGrid = new Grid();
			this.ContentBackgroundBorder = new Rectangle();
			this.ContentBackgroundBorder.Opacity = 0.4;
			this.ContentBackgroundBorder.Stroke = new SolidColorBrush(Color.FromArgb(241, 180, 205, 241));
			this.ContentBackgroundBorder.StrokeThickness = 0.5;
			this.ContentBackgroundBorder.RadiusX = 3.5;
			this.ContentBackgroundBorder.RadiusY = 3.5;
			this.MainGrid.Children.Add(this.ContentBackgroundBorder);
			this.ContentBackground = new Rectangle();
			this.ContentBackground.Opacity = 0.4;
			// The fill is inset by the border's stroke thickness so it sits inside the border;
			// BW_ProgressChanged keeps the two in step when the thickness changes.
			this.ContentBackground.Margin = new System.Windows.Thickness(this.ContentBackgroundBorder.StrokeThickness);
			this.ContentBackground.StrokeThickness = 1;
			this.ContentBackground.Stroke = new SolidColorBrush(Color.FromArgb(252, 226, 247, 252));
			LinearGradientBrush linearGradientBrush = new LinearGradientBrush(Color.FromArgb(230, 206, 239, 250), Color.FromArgb(250, 188, 215, 250), 90);
			this.ContentBackground.Fill = linearGradientBrush;
			this.ContentBackground.RadiusX = 3;
			this.ContentBackground.RadiusY = 3;
			this.MainGrid.Children.Add(this.ContentBackground);

			this.ContentGrid = new Grid();
			// Column 0 sizes to the icon and column 1 takes the remaining width for the caption.
			this.ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
			this.ContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			this.ContentGrid.Margin = new Thickness(10, 1, 10, 1);
			this.MainGrid.Children.Add(this.ContentGrid);

			this.ContentIcon = new Image();
			this.ContentIcon.Width = 22;
			this.ContentIcon.Height = 22;
			this.ContentIcon.VerticalAlignment = VerticalAlignment.Center;
			this.ContentIcon.Margin = new Thickness(5, 2, 5, 2);
			this.ContentGrid.Children.Add(this.ContentIcon);

			this.ContentText = new TextBlock();
			this.ContentText.VerticalAlignment = VerticalAlignment.Center;
			this.ContentText.HorizontalAlignment = HorizontalAlignment.Stretch;
			this.ContentText.TextAlignment = TextAlignment.Left;
			this.ContentText.Margin = new Thickness(0, 2, 5, 2);
			// A zero-depth white shadow with blur 5 draws a glow around the text instead of an
			// offset shadow.
			this.ContentText.Effect = new DropShadowEffect { RenderingBias = RenderingBias.Quality, ShadowDepth = 0, Direction = 0, BlurRadius = 5, Color = System.Windows.Media.Colors.White };
			this.ContentGrid.Children.Add(this.ContentText);
			Grid.SetColumn(this.ContentText, 1);

			this.Content = this.MainGrid;

			this.BW = new System.ComponentModel.BackgroundWorker();
			this.BW.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BW_DoWork);
			this.BW.WorkerReportsProgress = true;
			this.BW.WorkerSupportsCancellation = true;
			this.BW.ProgressChanged += new ProgressChangedEventHandler(this.BW_ProgressChanged);
			// The worker runs while the button is loaded; one still stopping when the button is
			// loaded again starts anew once it has ended.
			this.BW.RunWorkerCompleted += delegate { if (this.IsLoaded) this.BW.RunWorkerAsync(); };
			// RunWorkerAsync throws if the worker is still busy, so a worker left over from an
			// earlier load is not started twice; its completion handler restarts it instead.
			this.Loaded += delegate { if (!this.BW.IsBusy) this.BW.RunWorkerAsync(); };
			this.Unloaded += delegate { this.BW.CancelAsync(); };

		}
		/// <summary>
		/// Called when the mouse has been released.
		/// </summary>
		private void AeroButtonSmall_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// This fires for any left release over the control, even if the press began elsewhere.
			this.DoClick(sender, new RoutedEventArgs());
		}
		~AeroButtonSmall()
		{
			// The worker loop only ends once cancellation is requested, as Unloaded does too.
			this.BW.CancelAsync();
		}
		private void DoClick(object sender, RoutedEventArgs e)
		{
			if (Clicked != null)
			{
				Clicked(sender, e);
			}
		}
		#region Grid elements
		Grid MainGrid;
		Grid ContentGrid;
		Image ContentIcon;
		TextBlock ContentText;
		Rectangle ContentBackgroundBorder;
		Rectangle ContentBackground;
		private System.ComponentModel.BackgroundWorker BW;
		#endregion

		private void BW_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			var isMouseOver = this.IsMouseOver;
			// LastStatus starts false, so reports while the mouse stays away change nothing and
			// the constructor's 0.4 look remains.
			if (LastStatus != isMouseOver)
			{
				this.LastStatus = isMouseOver;
			}
			else
			{
				return;
			}
			// Hover raises opacity from 0.4 to 0.9 and thickens the border from 0.5 to 2. The fill
			// margin follows, moving from 0.5 to 2.
			if (LastStatus == true)
			{
				this.ContentBackground.Opacity = 0.9;
				this.ContentBackgroundBorder.Opacity = this.ContentBackground.Opacity;
				this.ContentBackgroundBorder.StrokeThickness = 2;
				this.ContentBackground.Margin = new System.Windows.Thickness(this.ContentBackgroundBorder.StrokeThickness);
			}
			else
			{
				this.ContentBackground.Opacity = 0.4;
				this.ContentBackgroundBorder.Opacity = this.ContentBackground.Opacity;
				this.ContentBackgroundBorder.StrokeThickness = 0.5;
				this.ContentBackground.Margin = new System.Windows.Thickness(this.ContentBackgroundBorder.StrokeThickness);
			}
		}
		private bool LastStatus;
		private void BW_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			int i = 0;
			// Cancellation is checked once per 50 ms pass, so stopping can lag a request by about
			// that long.
			while (!BW.CancellationPending)
			{
				System.Threading.Thread.Sleep(50);
				// The counter runs 1 to 99 and wraps. Its value is never read by
				// BW_ProgressChanged, which only needs the periodic call.
				BW.ReportProgress(++i);
				if (i == 99)
				{
					i = 0;
				}
			}
			// Marks the run as cancelled, since the loop only exits on a cancellation request.
			e.Cancel = true;
		}
		#region Properties
		public virtual Size IconSize
		{
			get
			{
				// Returns the laid-out size, which can differ from the Width and Height set below.
				// For example, it is 0 by 0 before the first layout.
				return this.ContentIcon.RenderSize;
			}
			set
			{
				ContentIcon.Width = value.Width;
				ContentIcon.Height = value.Height;
			}
		}
		public virtual ImageSource IconSource
		{
			get
			{
				return this.ContentIcon.Source;
			}
			set
			{
				ContentIcon.Source = value;
			}
		}
		public virtual string CaptionText
		{
			get
			{
				return ContentText.Text;
			}
			set
			{
				ContentText.Text = value;
			}
		}
		public virtual TextAlignment CaptionAlignment
		{
			get
			{
				return ContentText.TextAlignment;
			}
			set
			{
				ContentText.TextAlignment = value;
			}
		}
		public virtual bool CaptionIsBold
		{
			get
			{
				// Only exactly Bold reads as true; a weight such as SemiBold set through
				// ContentText would read false.
				return ContentText.FontWeight == FontWeights.Bold;
			}
			set
			{
				ContentText.FontWeight = value ? FontWeights.Bold : FontWeights.Normal;
			}
		}
		#endregion
	}
}
