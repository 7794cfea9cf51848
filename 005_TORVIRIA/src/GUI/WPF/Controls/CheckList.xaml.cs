/*
 * Shows a filterable list of checkable items drawn from two collections, with static items first
 * and general items after them. Each collection raises ItemCollectionChanged when it changes, and
 * the control answers by rebuilding _AllItems and the visible panel in UpdateGUI, which also
 * subscribes the control to each item's IsCheckedChanged. When an item is created, it subscribes
 * to the control's ModeChanging, ItemPresentationModeChanged and SelectionClicked events. In
 * response it swaps its toggle between a RadioButton and a CheckBox, or restyles its margin and
 * border. In single selection the control unchecks all other items whenever an item reports being
 * checked.
 */
#pragma warning disable 1591
namespace TORVIRIA.GUI.WPF.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Documents;
	using System.Windows.Media;
	using DrawingWPF =  System.Windows.Media;
	
	/// <summary>
	/// Interaktionslogik für CheckList.xaml
	/// </summary>
	public partial class CheckList : UserControl
	{
		/// <summary>
		/// SingleItemSelection gives radio buttons and hides the toolbar; MultiItemSelection gives
		/// check boxes and shows it.
		/// </summary>
		public enum CheckListMode
		{
			SingleItemSelection, MultiItemSelection
		}
	
		/// <summary>
		/// Empty has no panel case and is passed as the old mode by new items so that their styling
		/// is always applied; assigning Empty as the presentation mode leaves a vertical
		/// StackPanel.
		/// </summary>
		public enum DisplayMode
		{
			BottombyTop, SidebySide, InRows, InColumns, Empty
		}
	
		/// <summary>
		/// The three toolbar actions, broadcast to every item through SelectionClicked.
		/// </summary>
		public enum SelectionMode
		{
			All, None, Invert
		}
	
		/// <summary>
		/// Selection mode; it is separate from currentMode below, which holds the display mode.
		/// </summary>
		private CheckListMode CurrentMode = CheckListMode.SingleItemSelection;
		/// <summary>
		/// Raised before CurrentMode changes, with the old mode first and the new mode second.
		/// </summary>
		public event ModeChangedEventArgs ModeChanging;
		public delegate void ModeChangedEventArgs(CheckListMode LastMode, CheckListMode ActiveMode);
		public event SelectedItemsChangedEventArgs SelectedItemsChanged;
		public delegate void SelectedItemsChangedEventArgs();
	
		/// <summary>
		/// Reads true for any visibility other than Disabled; setting true gives Visible, which
		/// keeps the bar shown even when nothing scrolls.
		/// </summary>
		public virtual bool IsScrollBarVisisble
		{
			get
			{
				return !(scrollViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled);
			}
			set
			{
				scrollViewer.VerticalScrollBarVisibility = (value == true) ? ScrollBarVisibility.Visible : ScrollBarVisibility.Disabled;
			}
		}
		
		/// <summary>
		/// Only shows or hides the search bar; Filter still reads whatever text the box holds.
		/// </summary>
		public virtual bool IsFilterEnabled
		{
			get
			{
				return !(this.Searchbar.Visibility == Visibility.Collapsed);
			}
			set
			{
				this.Searchbar.Visibility = value == true ? Visibility.Visible : Visibility.Collapsed;
			}
		}
		/// <summary>
		/// Arguments are new mode then old mode, the reverse of ModeChanging, and the event fires
		/// before the panel is replaced.
		/// </summary>
		public event ItemPresentationModeChangingEventArgs ItemPresentationModeChanged;
		public delegate void ItemPresentationModeChangingEventArgs(DisplayMode NewMode, DisplayMode OldMode);
	
		private DisplayMode currentMode = DisplayMode.BottombyTop;
		public virtual DisplayMode ItemPresentationMode
		{
			get
			{
				return currentMode;
			}
			set
			{
				// Assigning the current mode does nothing, so the constructor's assignment of
				// BottombyTop keeps the initial StackPanel.
				if (value != currentMode)
				{
					if (ItemPresentationModeChanged != null)
						ItemPresentationModeChanged(value, currentMode);
	
					// Items are detached from the old panel first, because a WPF element can sit
					// in only one panel at a time.
					VisibleItems.Children.Clear();
					Panel _Panel = new StackPanel();
					switch (value)
					{
						case DisplayMode.BottombyTop:
							_Panel = new VirtualizingStackPanel() { Orientation = Orientation.Vertical };
							break;
						case DisplayMode.SidebySide:
							_Panel = new VirtualizingStackPanel() { Orientation = Orientation.Horizontal };
							break;
						case DisplayMode.InRows:
							_Panel = new WrapPanel() { Orientation = Orientation.Horizontal };
							break;
						case DisplayMode.InColumns:
							_Panel = new WrapPanel() { Orientation = Orientation.Vertical };
							break;
					}
	
					scrollViewer.Content = _Panel;
					VisibleItems = _Panel;
					// UpdateGUI refills the new panel with the filtered items; currentMode is
					// updated only after that rebuild.
					UpdateGUI();
					currentMode = value;
				}
			}
		}
	
		/// <summary>
		/// Every CheckListItem subscribes to this in its constructor and sets its own check state
		/// silently in response.
		/// </summary>
		protected event ChangeSelectionEventArgs SelectionClicked;
		protected delegate void ChangeSelectionEventArgs(SelectionMode NewMode);
	
		/// <summary>
		/// Snapshot of static items followed by general items, rebuilt by UpdateGUI and handed out
		/// as is by AllItems.
		/// </summary>
		List<CheckListItem> _AllItems = new List<CheckListItem>();
		Panel VisibleItems = new StackPanel();
	
		/// <summary>
		/// Empties the panel and unsubscribes from items, lets each item apply the action silently,
		/// then re-adds and re-subscribes them, and finally raises one SelectedItemsChanged for the
		/// whole action.
		/// </summary>
		private void SelectionClickedNotify(SelectionMode NewMode)
		{
			this.DisableRendering();
			if (this.SelectionClicked != null)
				this.SelectionClicked(NewMode);
			this.EnableRenderung();
	
			if(this.SelectedItemsChanged != null)
				this.SelectedItemsChanged();
		}
	
		private void EnableRenderung()
		{
			foreach (CheckListItem item in this._AllItems)
			{
				// Filter returns "" for the placeholder, and every string contains "", so the
				// placeholder shows every item; matching ignores case, so "AB" matches "cabin".
				if (item.Text.ToLower().Contains(this.Filter.ToLower()) || this.Filter == GetSearchTextDefault())
				{
					this.VisibleItems.Children.Add(item);
				}
				// DisableRendering removed this handler earlier, so each item ends with a single
				// subscription.
				item.IsCheckedChanged += new CheckListItem.IsCheckedChangedEventArgs(Item_IsCheckedChanged);
			}
	
			// The search box is highlighted only when the filter hides every item; an empty list
			// is never highlighted.
			if (this.VisibleItems.Children.Count == 0 && _AllItems.Count > 0)
			{
				// The current background is saved only when it is not already the highlight, so
				// repeated no-match rebuilds keep the original brush.
				if (SearchDefaultBrush == null || this.SearchText.Background != SystemColors.HotTrackBrush)
					this.SearchDefaultBrush = this.SearchText.Background;
				this.SearchText.Background = SystemColors.HotTrackBrush;
			}
			else
			{
				if (this.SearchDefaultBrush != null)
					this.SearchText.Background = SearchDefaultBrush;
			}
		}
	
		/// <summary>
		/// Removing a handler that is not subscribed has no effect, so this is harmless for items
		/// never wired up.
		/// </summary>
		private void DisableRendering()
		{
			this.VisibleItems.Children.Clear();
			foreach (var item in this._AllItems)
				item.IsCheckedChanged -= new CheckListItem.IsCheckedChangedEventArgs(Item_IsCheckedChanged);
		}
	
		private void All_Click(object sender, RoutedEventArgs e)
		{
			this.SelectionClickedNotify(SelectionMode.All);
		}
	
		private void None_Click(object sender, RoutedEventArgs e)
		{
			this.SelectionClickedNotify(SelectionMode.None);
		}
	
		private void Invert_Click(object sender, RoutedEventArgs e)
		{
			this.SelectionClickedNotify(SelectionMode.Invert);
		}
	
		public CheckList()
		{
			InitializeComponent();
	
            // The static collection keeps creation order, while the general collection sorts by
            // item text; both route changes to UpdateGUI.
            this._StaticItems = new CheckListItemCollection(this);
            this._GeneralItems = new CheckListItemCollection(this) {Order = CheckListItemCollection.OrderBy.ItemText};
			this._StaticItems.ItemCollectionChanged += new CheckListItemCollection.ItemCollectionChangedEventArgs(ItemsChanged);
			this._GeneralItems.ItemCollectionChanged += new CheckListItemCollection.ItemCollectionChangedEventArgs(ItemsChanged);
			this.scrollViewer.Content = this.VisibleItems;
			this.ItemPresentationMode = DisplayMode.BottombyTop;
			// The placeholder doubles as the empty filter, which Filter reads as "".
			this.SearchText.Text = CheckList.GetSearchTextDefault();
			// The Mode setter runs SetCheckListMode even for an unchanged value, so the toolbar
			// starts hidden.
			this.Mode = CheckListMode.SingleItemSelection;
			this.IsFilterEnabled = false;
	
			// Görde die Farbe des RahmenStreifens;
			this.BorderBrush = SystemColors.ActiveBorderBrush;
		}
	
		/// <summary>
		/// Any change to either collection rebuilds the whole list and panel.
		/// </summary>
		private void ItemsChanged()
		{
			UpdateGUI();
		}
	
		public virtual CheckListMode Mode
		{
			get
			{
				return this.CurrentMode;
			}
			set
			{
				SetCheckListMode(value);
			}
		}
	
		/// <summary>
		/// ModeChanging goes out first so each item swaps its toggle type, then CurrentMode is set
		/// so Item_IsCheckedChanged sees the new mode. For example, switching to single selection
		/// with items B and D checked keeps B, the first in _AllItems, and unchecks D.
		/// </summary>
		private void SetCheckListMode(CheckListMode _Mode)
		{
			if (ModeChanging != null)
				ModeChanging(this.CurrentMode, _Mode);
	
			CurrentMode = _Mode;
			if (_Mode == CheckListMode.SingleItemSelection)
			{
				if (this.SelectedItem != null)
					Item_IsCheckedChanged(SelectedItem, true);
	
				// The toolbar and row 0 of the grid collapse together in single selection and
				// return with Auto height in multi selection.
				this.grid.RowDefinitions[0].Height = new GridLength(0);
				this.Toolbar.Visibility = System.Windows.Visibility.Collapsed;
			}
			else
			{
				this.Toolbar.Visibility = System.Windows.Visibility.Visible;
				this.grid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Auto);
			}
		}
	
		/// <summary>
		/// Returns the first checked item in _AllItems order, so static items win, or null when
		/// nothing is checked.
		/// </summary>
		public virtual CheckListItem SelectedItem
		{
			get
			{
				CheckListItem _SelectedItem = null;
				foreach (CheckListItem Item in this._AllItems)
				{
					if (Item.IsChecked == true)
					{
						_SelectedItem = Item;
						break;
					}
				}
				return _SelectedItem;
			}
		}
	
		/// <summary>
		/// Builds a new list on each read; changing it does not touch the control.
		/// </summary>
		public virtual List<CheckListItem> SelectedItems
		{
			get
			{
				List<CheckListItem> items = new List<CheckListItem>();
				foreach (CheckListItem Item in this._AllItems)
				{
					if (Item.IsChecked == true)
					{
						items.Add(Item);
					}
				}
				return items;
			}
		}
		
		CheckListItemCollection _StaticItems;
		
	
		public virtual CheckListItemCollection StaticItems
		{
			get
			{
				return this._StaticItems;
			}
		}
	
		CheckListItemCollection _GeneralItems;
		public virtual CheckListItemCollection Items
		{
			get
			{
				return this._GeneralItems;
			}
		}
	
		/// <summary>
		/// Returns the live internal list, whose contents UpdateGUI replaces on every rebuild.
		/// </summary>
		public virtual List<CheckListItem> AllItems
		{
			get
			{
				return this._AllItems;
			}
		}
	
		/// <summary>
		/// Rebuilds from scratch: unsubscribes old entries, copies static then general items into
		/// _AllItems, adds the items matching the filter to the panel, subscribes to each item, and
		/// sets the search box highlight.
		/// </summary>
		private void UpdateGUI()
		{
			VisibleItems.Children.Clear();
			foreach (CheckListItem item in _AllItems)
			{
				// Old entries are unsubscribed before the list is cleared, so an item removed from
				// its collection stops reporting to this control.
				item.IsCheckedChanged -= new CheckListItem.IsCheckedChangedEventArgs(Item_IsCheckedChanged);
			}
	
			_AllItems.Clear();
			foreach (CheckListItem Item in this._StaticItems)
				_AllItems.Add(Item);
	
			foreach (CheckListItem Item in this._GeneralItems)
				_AllItems.Add(Item);
	
			foreach (CheckListItem Item in this._AllItems)
			{
				if (Item.Text.ToLower().Contains(Filter.ToLower()) || Filter == GetSearchTextDefault())
				{
					VisibleItems.Children.Add(Item);
				}
				Item.IsCheckedChanged += new CheckListItem.IsCheckedChangedEventArgs(Item_IsCheckedChanged);
			}
	
			if (this.VisibleItems.Children.Count == 0 && _AllItems.Count > 0)
			{
				if (SearchDefaultBrush == null || this.SearchText.Background != SystemColors.HotTrackBrush)
					this.SearchDefaultBrush = this.SearchText.Background;
				this.SearchText.Background = SystemColors.HotTrackBrush;
			}
			else
			{
				if (this.SearchDefaultBrush != null)
					this.SearchText.Background = SearchDefaultBrush;
			}
		}
	
		/// <summary>
		/// Single selection reacts only to an item becoming checked; it unchecks the rest and
		/// raises SelectedItemsChanged. Multi selection raises the event for every toggle.
		/// </summary>
		private void Item_IsCheckedChanged(CheckListItem sender, bool IsCheckedValue)
		{
			if (this.Mode == CheckListMode.SingleItemSelection)
			{
				if (IsCheckedValue)
				{
					foreach (CheckListItem Item in this._AllItems)
					{
						// Each uncheck fires that item's Unchecked event, which returns here with
						// false and is ignored in single selection.
						if (Item != sender)
							Item.IsChecked = false;
					}
					if (this.SelectedItemsChanged != null)
						this.SelectedItemsChanged();
				}
			}
			else
			{
				if(this.SelectedItemsChanged != null)
					this.SelectedItemsChanged();
			}
		}
	
		private void SearchText_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// Selecting the whole text on click means typing replaces the placeholder or the
			// previous filter.
			this.SearchText.SelectAll();
		}
	
		private void ResetFilter_Click(object sender, RoutedEventArgs e)
		{
			Filter = CheckList.GetSearchTextDefault();
		}
	
		private static string GetSearchTextDefault()
		{
			return "Geben Sie hier ihren Text ein um zu Filtern.";
		}
	
		/// <summary>
		/// The getter maps the placeholder to "". The setter writes the box text and rebuilds, so
		/// assigning the placeholder clears the filter.
		/// </summary>
		public virtual string Filter
		{
			get
			{
				if (this.SearchText.Text == GetSearchTextDefault())
					return "";
				else
					return this.SearchText.Text;
			}
			set
			{
				this.SearchText.Text = value;
				UpdateGUI();
			}
		}
		
		/// <summary>
		/// Stays null until the first no-match highlight saves the search box's normal background.
		/// </summary>
		DrawingWPF.Brush SearchDefaultBrush = null;
		/// <summary>
		/// Ignores the placeholder and empty text; any other text is applied by a rebuild.
		/// </summary>
		private void SetFilter_Click(object sender, RoutedEventArgs e)
		{
			if (this.SearchText.Text == GetSearchTextDefault() || this.SearchText.Text.Length == 0)
				return;
			UpdateGUI();
		}
	
		private void SearchText_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Enter with text applies it as the filter; Enter on an empty box restores the
			// placeholder, which shows every item.
			if (e.Key == System.Windows.Input.Key.Enter)
			{
				if (this.SearchText.Text.Length > 0)
					this.SetFilter_Click(sender, new RoutedEventArgs());
				else
					this.Filter = GetSearchTextDefault();
			}
		}
	
		/// <summary>
		/// An item is a Grid layering a filled rectangle under a toggle button. CompareTo orders
		/// items by Text, which the collections' Sort relies on.
		/// </summary>
		public class CheckListItem : Grid, IComparable
		{
			public int CompareTo(object obj)
			{
				if (obj is CheckListItem)
				{
					CheckListItem _Item = (CheckListItem)obj;
					// Uses culture-sensitive string comparison; comparing with any other type
					// throws.
					return this.Text.CompareTo(_Item.Text);
				}
				else
					throw new ArgumentException("object is not a CheckListItem");
			}
	
			public event IsCheckedChangedEventArgs IsCheckedChanged;
	
			public delegate void IsCheckedChangedEventArgs(CheckListItem sender, bool IsCheckedValue);
	
			/// <summary>
			/// Filled with the item background and bordered according to display mode; it is added
			/// to the grid before the toggle, so it is drawn beneath it.
			/// </summary>
			System.Windows.Shapes.Rectangle HinterGrund = new System.Windows.Shapes.Rectangle();
			/// <summary>
			/// A placeholder ToggleButton that UpdateMode replaces with a RadioButton or CheckBox
			/// during construction.
			/// </summary>
			ToggleButton VorderGrund = new ToggleButton();
			private CheckListItemCollection parent;
	
			public virtual bool IsChecked {
				get { return VorderGrund.IsChecked.Value; }
				set { VorderGrund.IsChecked = value; }
			}
	
			/// <summary>
			/// Passing false for _NotifyIsCheckedChanged silences this one change only; later
			/// toggles of this item notify again.
			/// </summary>
			public void SetCheckedStatus(bool isChecked, bool _NotifyIsCheckedChanged = true)
			{
				// An unchanged state returns at once, raising no event and leaving the flag alone.
				if (VorderGrund.IsChecked == isChecked)
					return;
				this.NotifiyCheckedChanged = _NotifyIsCheckedChanged;
				// Checked or Unchecked fires synchronously inside this assignment, so the
				// temporary flag governs that one notification.
				VorderGrund.IsChecked = isChecked;
				this.NotifiyCheckedChanged = true;
			}
	
			bool NotifiyCheckedChanged = true;
	
			private void NotifiyCheckChanged()
			{
				if (NotifiyCheckedChanged == false)
					return;
	
				if (IsCheckedChanged != null)
					IsCheckedChanged(this, this.IsChecked);
			}
	
			/// <summary>
			/// Holds the text, the object given to AddItem, or the DataRow when the item was added
			/// from a table.
			/// </summary>
			public virtual object Data { get; set; }

			public virtual string Text {
				get { return text; }
				set {
					text = value;
					// The text is shown in a wrapping TextBlock, replacing the plain string
					// content that UpdateMode sets.
					VorderGrund.Content = new TextBlock() { Text = text, TextWrapping = TextWrapping.Wrap };
				}
			}
			string text = "";
			public CheckListItem(CheckListItemCollection _Parent)
			{
				this.parent = _Parent;
				// The toggle does not exist yet, so the computed foreground is kept in a field and
				// applied when UpdateMode builds it.
				BackgroundColor = System.Drawing.SystemColors.Control;
				
				// Globaler Handler 
				this.parent.Parent.ModeChanging += new ModeChangedEventArgs(Parent_ModeChanging);
				this.parent.Parent.ItemPresentationModeChanged += new ItemPresentationModeChangingEventArgs(Parent_ItemPresentationModeChanged);
				this.parent.Parent.SelectionClicked += new ChangeSelectionEventArgs(Parent_SelectionClicked);
				// Empty as the old mode avoids the rows-to-columns early return, so the current
				// mode's margin and border are applied at once.
				Parent_ItemPresentationModeChanged(this.parent.Parent.ItemPresentationMode, DisplayMode.Empty);
				InitializeComponents();
			}
	
			/// <summary>
			/// Changes are silenced here because the control raises one SelectedItemsChanged after
			/// all items have been updated.
			/// </summary>
			private void Parent_SelectionClicked(SelectionMode NewMode)
			{
				switch (NewMode)
				{
					case CheckList.SelectionMode.All:
						this.SetCheckedStatus(true, false);
						break;
					case CheckList.SelectionMode.Invert:
						this.SetCheckedStatus(!this.IsChecked, false);
						break;
					case CheckList.SelectionMode.None:
						this.SetCheckedStatus(false, false);
						break;
				}
			}
	
			void Parent_ItemPresentationModeChanged(DisplayMode NewMode, DisplayMode OldMode)
			{
	
				#region Inherted Margin
				// Switching between rows and columns keeps the existing border and margin.
				if (NewMode == DisplayMode.InColumns && OldMode == DisplayMode.InRows || NewMode == DisplayMode.InRows && OldMode == DisplayMode.InColumns)
					return;
	
				// Margin is not set for rows or columns, so it keeps the value of the earlier
				// mode: 3,0,3,0 after SidebySide, or 0 after BottombyTop.
				if (NewMode == DisplayMode.InColumns || NewMode == DisplayMode.InRows)
				{
					HinterGrund.Stroke = SystemColors.ActiveBorderBrush;
					HinterGrund.StrokeThickness = 0.5;
				}
				#endregion
	
	
				if (NewMode == DisplayMode.BottombyTop)
				{
					this.Margin = new Thickness(0);
					HinterGrund.StrokeThickness = 0;
				}
				else if (NewMode == DisplayMode.SidebySide)
				{
					this.Margin = new Thickness(3, 0, 3, 0);
					HinterGrund.Stroke = SystemColors.ActiveBorderBrush;
					HinterGrund.StrokeThickness = 0.5;
				}
			}
	
			void Parent_ModeChanging(CheckListMode _LastMode, CheckListMode ActiveMode)
			{
				// Uses ActiveMode because the control's CurrentMode still holds the old value
				// while this event runs.
				UpdateMode(ActiveMode);
			}
	
			/// <summary>
			/// Aktualisiert den Vordergrund
			/// </summary>
			/// <param name="NewMode"></param>
			private void UpdateMode(CheckListMode NewMode)
			{
				// Detaches the old toggle, builds a radio button or check box carrying the current
				// check state, restyles it and adds it after the background rectangle.
				ToggleButton __Vordergrund = new ToggleButton();
				VorderGrund.Checked -= new RoutedEventHandler(VorderGrund_Checked);
				VorderGrund.Unchecked -= new RoutedEventHandler(VorderGrund_Checked);
	
				switch (NewMode)
				{
					case CheckListMode.SingleItemSelection:
						// IsChecked is set before any handler is attached, so the swap itself
						// raises no IsCheckedChanged.
						__Vordergrund = new RadioButton() { IsChecked = IsChecked, Content = this.Text };
						break;
					case CheckListMode.MultiItemSelection:
						__Vordergrund = new CheckBox() { IsChecked = IsChecked, Content = Text };
						break;
				}
	
				// Only the toggle is replaced; the background rectangle stays as the grid's first
				// child.
				if (this.Children.Contains(this.VorderGrund))
					this.Children.Remove(this.VorderGrund);
	
				
				__Vordergrund.Foreground = this.foreground;
				VorderGrund = __Vordergrund;
				// Items belonging to the control's static collection are shown in demibold.
				if (this.parent.Parent.StaticItems == this.parent)
					VorderGrund.FontWeight = System.Windows.FontWeights.DemiBold;
				
				// Both Checked and Unchecked go to one handler, which reads IsChecked for the new
				// value.
				VorderGrund.Checked += new RoutedEventHandler(VorderGrund_Checked);
				VorderGrund.Unchecked += new RoutedEventHandler(VorderGrund_Checked);
				VorderGrund.Padding = new Thickness(5, 2, 5, 2);
				VorderGrund.Margin = new Thickness(10,2,10, 2);
				VorderGrund.VerticalContentAlignment = VerticalAlignment.Center;
				this.Children.Add(VorderGrund);
			}
	
	
			public virtual System.Drawing.Color BackgroundColor
			{
				get
				{
					// Alpha is dropped here, so the returned colour is always opaque.
					return System.Drawing.Color.FromArgb(this.background.Color.R, this.background.Color.G, this.background.Color.B);
				}
				set
				{
					this.background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(value.A, value.R, value.G, value.B)); ;
					// Text is black when R+G+B reaches 255 and white below that; (100,100,100)
					// sums to 300 and gives black, while (0,0,128) sums to 128 and gives white.
					if (this.background.Color.B + this.background.Color.G + this.background.Color.R >= 255)
						this.foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
					else
						this.foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
					HinterGrund.Fill = this.background;
					VorderGrund.Foreground = this.foreground;
				}
			}
	
			public virtual CheckListItemCollection ParentList
			{
				get { return parent; }
			}
	
			SolidColorBrush background;
			SolidColorBrush foreground;
	
			private void InitializeComponents()
			{
				this.Children.Add(HinterGrund);
				// The toggle is built for the control's current mode, after the background
				// rectangle has been added.
				UpdateMode(this.ParentList.Parent.Mode);
			}
	
			private void VorderGrund_Checked(object sender, RoutedEventArgs e)
			{
				// Events already marked handled do not produce a notification.
				if (e.Handled == true)
					return;
	
				NotifiyCheckChanged();
			}
		}
	
		/// <summary>
		/// A List subclass that raises ItemCollectionChanged after adds, removes and sorts. Its
		/// hiding members take effect only when called through this type, and batch methods
		/// suppress sorting and events until the end.
		/// </summary>
		public class CheckListItemCollection : List<CheckListItem>
		{
	        public delegate void ItemCollectionChangedEventArgs();
	
	        public event ItemCollectionChangedEventArgs ItemCollectionChanged;

			/// <summary>
			/// Gibt die Möglichkeit der Sortierung der Elemente der Liste der Anzeige.
			/// <para>Dazu gehört: 1. Nach ItemText</para>
			/// <para>2. Nach der Erstellungsreihenfolge</para>
			/// </summary>
			public enum OrderBy
			{
				/// <summary>
				/// Sortierung nach dem Text des Elements, welcher in der Oberfläche erscheint.
				/// </summary>
				ItemText,
				/// <summary>
				/// Sortierung nach der Erstellungsreihenfolge.
				/// </summary>
				CreationOrder,
			}
	
			/// <summary>
			/// Setting true raises ItemCollectionChanged, even when it was already true; setting
			/// false suppresses the event until it is re-enabled.
			/// </summary>
			public virtual bool IsItemCollectionChangedEventEnabled {
				get { return _IsItemAddedEventEnabled; }
				set {
					_IsItemAddedEventEnabled = value;
					ItemCollectionChangedEventTrigger();
				}
			}
				
			public void ItemCollectionChangedEventTrigger()
			{
				if (!this.IsItemCollectionChangedEventEnabled)
					return;

				if (this.ItemCollectionChanged != null)
					this.ItemCollectionChanged();
			}
			/// <summary>
			/// Cleared by batch methods so that the Sort call after each single add does not
			/// reorder the list.
			/// </summary>
			bool IsSortEnabled = true;
			public virtual OrderBy Order
			{
				get { return orderby; }
				// Choosing ItemText sorts at once without raising the event; choosing
				// CreationOrder leaves the current order as it is.
				set {
					orderby = value;
					if (this.orderby == OrderBy.ItemText)
						base.Sort();
				}
			}
			bool _IsItemAddedEventEnabled = true;
			OrderBy orderby = OrderBy.CreationOrder;
	
			/// <summary>
			/// Sorts by item text whenever sorting is enabled, whatever Order says, and raises the
			/// change event in either case.
			/// </summary>
			public new void Sort()
			{
	            if (this.IsSortEnabled)
					base.Sort();
				this.ItemCollectionChangedEventTrigger();
			}
	
			public CheckListItemCollection(CheckList _Parent)
			{
				this.parent = _Parent;
				this.orderby = OrderBy.CreationOrder;
			}
			CheckList parent;
			public virtual CheckList Parent
			{
				get { return parent; }
			}
			/// <summary>
			/// Being private, it is reached only through AddItem; a caller outside this class that
			/// calls Add gets List.Add, which neither sorts nor raises the event.
			/// </summary>
			private CheckListItem Add(CheckListItem Item)
			{
				base.Add(Item);
				if (this.Order == OrderBy.ItemText)
					this.Sort();
				this.ItemCollectionChangedEventTrigger();
				return Item;
			}
			public CheckListItem AddItem(string text)
			{
				// The caption also becomes the item's Data.
				return this.Add(new CheckListItem(this) { Text = text, Data = text });
			}
			public CheckListItem AddItem(string text, System.Drawing.Color Color)
			{
				return this.Add(new CheckListItem(this) { Text = text, Data = text, BackgroundColor = Color });
			}
			public CheckListItem AddItem(object data, string text)
			{
				return this.Add(new CheckListItem(this) { Text = text, Data = data });
			}
			public CheckListItem AddItem(object data, string text, System.Drawing.Color Color)
			{
				return this.Add(new CheckListItem(this) { Text = text, Data = data, BackgroundColor = Color });
			}
			// Verschiedene Koversionen
	
			public void AddItems(List<string> Strings)
			{
				// The strings go through a one-column table, so each item's Data is a DataRow of
				// that table rather than the string. The inner call re-enables the event, so
				// ItemCollectionChanged is raised inside it as well as at the final Sort and the
				// re-enable.
				this.IsItemCollectionChangedEventEnabled = false;
				this.IsSortEnabled = false;
				DataTable _DummyTable = new DataTable("DummyTable");
				_DummyTable.Columns.Add("Caption", typeof(string));
				foreach (string s in Strings)
				{
					_DummyTable.Rows.Add(s);
				}
				this.AddItems(_DummyTable, 0);
				this.IsSortEnabled = true;
				this.Sort();
				this.IsItemCollectionChangedEventEnabled = true;
			}
	
			public void AddItems(DataTable Table, int ColumnIndexCaption)
			{
				this.AddItems(Table, ColumnIndexCaption, -1);
			}
			public void AddItems(DataTable Table, string ColumnNameCaption, string ColumnNameColor)
			{
				// Returns without adding anything when either named column is missing.
				if (!Table.Columns.Contains(ColumnNameCaption) || !Table.Columns.Contains(ColumnNameColor))
					return;
				this.AddItems(Table, Table.Columns.IndexOf(ColumnNameCaption), Table.Columns.IndexOf(ColumnNameColor));
			}
			/// <summary>
			/// A colour index of -1 means no colour column. During the loop, Add's Sort neither
			/// sorts nor raises the event; re-enabling and then sorting raises it twice at the end.
			/// </summary>
			public void AddItems(DataTable Table, int ColumnIndexCaption, int ColumnIndexColor)
			{
				this.IsItemCollectionChangedEventEnabled = false;
				this.IsSortEnabled = false;
	
	
				if (ColumnIndexColor != -1)
				{
					foreach (DataRow Row in Table.Rows)
					{
						this.AddItem(Row, Row[ColumnIndexCaption].ToString(), ConvertColorString(Row[ColumnIndexColor].ToString()));
					}
				}
				else
				{
					foreach (DataRow Row in Table.Rows)
						this.AddItem(Row, Row[ColumnIndexCaption].ToString());
				}
				this.IsSortEnabled = true;
				this.IsItemCollectionChangedEventEnabled = true;
				this.Sort();
			}
	
	
			private System.Drawing.Color ConvertColorString(string Color)
			{
				System.Drawing.Color _ResultColor;
	
				// A seven-character "#RRGGBB" value is parsed directly; for example "#FF8000"
				// gives (255,128,0). Any other form is passed to ColorTranslator.FromHtml. An
				// empty string gives Color.Empty.
				if (Color.StartsWith("#") && Color.Length == 7)
					_ResultColor = System.Drawing.Color.FromArgb(int.Parse(Color.Substring(1, 2), System.Globalization.NumberStyles.HexNumber), int.Parse(Color.Substring(3, 2), System.Globalization.NumberStyles.HexNumber), int.Parse(Color.Substring(5, 2), System.Globalization.NumberStyles.HexNumber));
				else
					_ResultColor = System.Drawing.ColorTranslator.FromHtml(Color);
				return _ResultColor;
			}
	
			public void UpdateItems(DataTable Table, DataColumn Caption, DataColumn Color)
			{
				// IndexOf gives -1 for a column not in the table; for the colour column this means
				// colours are left untouched.
				UpdateItems(Table, Table.Columns.IndexOf(Caption), Table.Columns.IndexOf(Color));
			}
			public void UpdateItems(DataTable Table, string ColumnNameCaption, string ColumnNameColor)
			{
				if (!Table.Columns.Contains(ColumnNameCaption) || !Table.Columns.Contains(ColumnNameColor))
					return;
				UpdateItems(Table, Table.Columns.IndexOf(ColumnNameCaption), Table.Columns.IndexOf(ColumnNameColor));
			}
			public void UpdateItems(DataTable Table, int ColumnIndexCaption)
			{
				UpdateItems(Table, ColumnIndexCaption, -1);
			}
			public CheckListItem Find(string Caption)
			{
				// Returns the first item whose Text equals the caption exactly, case included, or
				// null.
				return this.Find(new Predicate<CheckListItem>(a => a.Text == Caption));
			}
			public void UpdateItems(DataTable Table, int ColumnIndexCaption, int ColumnIndexColor)
			{
				// Returns without change when either index lies beyond the last column.
				if (Table.Columns.Count - 1 < ColumnIndexCaption || Table.Columns.Count - 1 < ColumnIndexColor)
					return;

				this.IsItemCollectionChangedEventEnabled = false;
				this.IsSortEnabled = false;
	
				// An empty collection is simply filled from the table.
				if (this.Count == 0)
				{
					this.AddItems(Table, ColumnIndexCaption, ColumnIndexColor);
					this.IsSortEnabled = true;
					this.Sort();
				}
				else
				{
					// Collects every item matched or added for this table; all others are removed
					// afterwards.
					List<CheckListItem> SynchronizedItems = new List<CheckListItem>();
	
	
					foreach (DataRow Row in Table.Rows)
					{
	
						CheckListItem Item = this.Find(Row[ColumnIndexCaption].ToString());
						// An existing item found by caption is updated once, with the row as its
						// new Data; a row with no such item, or a second row with that caption,
						// is added as a new item.
						if (Item != null && !SynchronizedItems.Contains(Item))
						{
							Item.Data = Row;
							if (ColumnIndexColor != -1)
							{
								Item.BackgroundColor = this.ConvertColorString(Row[ColumnIndexColor].ToString());
							}
							SynchronizedItems.Add(Item);
						}
						else
						{
							if (ColumnIndexColor != -1)
								SynchronizedItems.Add(this.AddItem(Row, Row[ColumnIndexCaption].ToString(), ConvertColorString(Row[ColumnIndexColor].ToString())));
							else
								SynchronizedItems.Add(this.AddItem(Row, Row[ColumnIndexCaption].ToString()));
						}
					}
	
	                // Iterates over a copy because removing from the list while enumerating it
	                // would throw.
	                CheckListItem[] allitems = new CheckListItem[this.Count];
					this.CopyTo(allitems);
					
					foreach (CheckListItem Item in allitems)
					{
						// For example, items A and B synchronized with rows B and C keep B, add C
						// and remove A, and B keeps its check state.
						if (!SynchronizedItems.Contains(Item) && this.Contains(Item))
							this.Remove(Item);
					}
					this.IsSortEnabled = true;
					this.Sort();
				}
				// Sort ran while the event was disabled, so re-enabling raises the single change
				// event for the update.
				this.IsItemCollectionChangedEventEnabled = true;
			}
	
			public new void Remove(CheckListItem Item)
			{
				// Raises ItemCollectionChanged unless a batch has disabled it.
				base.Remove(Item);
				this.ItemCollectionChangedEventTrigger();
			}
			public new void RemoveAt(int index)
			{
				CheckListItem Item = this[index];
				base.RemoveAt(index);
				this.ItemCollectionChangedEventTrigger();
			}
			public new void RemoveAll(Predicate<CheckListItem> match)
			{
				throw new NotImplementedException("The Method RemoveAll does not work!");
				
			}
			public new void Clear()
			{
				// An empty collection returns without raising an event.
				if (this.Count == 0)
					return;
	
				this.IsItemCollectionChangedEventEnabled = false;
	
				// Removes items one by one from a snapshot with the event suppressed; re-enabling
				// then raises a single change event.
				foreach (CheckListItem Item in this.ToArray())
				{
					this.Remove(Item);
				}
	            IsItemCollectionChangedEventEnabled = true;
			}
	    }
	}
}
#pragma warning restore 1591
