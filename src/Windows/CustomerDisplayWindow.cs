/*
 * Builds a borderless, non-resizable window that mirrors the current bill on a second screen, with
 * a themed header and clock, a read-only list of lines, and a footer with the discount and total.
 * The callers push data only through UpdateDisplay, which replaces the list snapshot and the two
 * amounts. A one-second timer refreshes two clock labels. When the screensaver setting is on, a
 * second timer shows a full-window overlay after the inactivity interval, but only while the list
 * is empty. Each UpdateDisplay call hides the overlay and restarts that countdown.
 * TryPositionOnSecondaryScreen can size the window to the first non-primary monitor before it is
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Common.Enum;
using Common.GlobalProperties;
using Common.Model;
using SymeLor.Classes;
using SymeLor.Db;
using SymeLor.Classes.CashControl;
using NerpLabels._Labels;
using StandardHelper.Enum;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.Extended;

namespace SymeLor.Windows {
	public class CustomerDisplayWindow : Window {

		/// <summary>
		/// The field initializer for _themeBrush runs before this body, so the header, footer and
		/// overlay can share it. The labels are created before the timers start, because the first
		/// clock tick and the final UpdateDisplay call write into them.
		/// </summary>
		public CustomerDisplayWindow() {
			base.WindowStyle = WindowStyle.None;
			base.ResizeMode = ResizeMode.NoResize;
			base.ShowInTaskbar = false;
			Background = Brushes.White;
			FontFamily = new FontFamily("Calibri");
			// Grid radice: su di esso si sovrappongono il contenuto principale e lo screensaver
			Grid root = new Grid();
			Content = root;
			Grid layout = new Grid();
			layout.RowDefinitions.Add(new RowDefinition {
				Height = GridLength.Auto
			});
			layout.RowDefinitions.Add(new RowDefinition {
				Height = new GridLength(1.0, GridUnitType.Star)
			});
			layout.RowDefinitions.Add(new RowDefinition {
				Height = GridLength.Auto
			});
			root.Children.Add(layout);
			Border headerBorder = new Border {
				Background = this._themeBrush,
				Padding = new Thickness(20.0, 12.0, 20.0, 12.0)
			};
			Grid.SetRow(headerBorder, 0);
			layout.Children.Add(headerBorder);
			Grid header = new Grid();
			headerBorder.Child = header;
			// The DockPanel and the optional logo share the single cell of the header grid, so the
			// logo is centred over the full width no matter what is docked left and right.
			DockPanel dockHeader = new DockPanel();
			header.Children.Add(dockHeader);
			StackPanel logoPanel = new StackPanel {
				Orientation = Orientation.Horizontal,
				VerticalAlignment = VerticalAlignment.Center
			};
			DockPanel.SetDock(logoPanel, Dock.Left);
			dockHeader.Children.Add(logoPanel);
			ResizedView.AddElementFont(CiD.AddImage(logoPanel, Labels.NERP_Img, ImageDictionary.Nerp_28Px), StandardHelper.Enum.FontSize.M, true);
			Label lblBrand = new Label {
				Content = Labels.Nerp.ToUpper(),
				Foreground = Brushes.White,
				FontWeight = FontWeights.Bold,
				VerticalAlignment = VerticalAlignment.Center
			};
			logoPanel.Children.Add(lblBrand);
			ResizedView.AddElementFont(lblBrand, StandardHelper.Enum.FontSize.M, true);
			this._lblClock = new Label {
				Foreground = Brushes.White,
				Opacity = 0.85,
				HorizontalAlignment = HorizontalAlignment.Right,
				VerticalAlignment = VerticalAlignment.Center,
				VerticalContentAlignment = VerticalAlignment.Center
			};
			DockPanel.SetDock(this._lblClock, Dock.Right);
			dockHeader.Children.Add(this._lblClock);
			ResizedView.AddElementFont(this._lblClock, StandardHelper.Enum.FontSize.XS, true);
			// addCeDiLogo returns null for any type it does not handle, and then the header has no
			// centre logo and this styling is skipped.
			Image ceDiLogo = this.addCeDiLogo(header);
			if(ceDiLogo != null) {
				ceDiLogo.HorizontalAlignment = HorizontalAlignment.Center;
				ceDiLogo.VerticalAlignment = VerticalAlignment.Center;
				ResizedView.AddElementFont(ceDiLogo, StandardHelper.Enum.FontSize.L, true);
			}
			// With both scrollbars disabled, rows that do not fit the middle row are cut off
			// rather than scrolled.
			ScrollViewer scrollViewer = new ScrollViewer {
				VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
				HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
				Background = Brushes.White
			};
			Grid.SetRow(scrollViewer, 1);
			layout.Children.Add(scrollViewer);
			this._itemControl = new ItemsControl {
				HorizontalContentAlignment = HorizontalAlignment.Stretch,
				Background = Brushes.White
			};
			scrollViewer.Content = this._itemControl;
			// Each row binds by property name to a DocumentLinesModel, so renaming those
			// properties silently leaves the labels empty. The quantity and total buttons ignore
			// clicks. The remove button is Hidden rather than Collapsed, so it still keeps its
			// space in the row layout.
			this._itemControl.ItemTemplate = VisualApplicationFramework.Controls.TemplateGenerator.CreateDataTemplate(delegate {
				BillRow row = new BillRow(ResizedView.FontM, ResizedView.FontS, ResizedView.FontXS, ResizedView.FontS, ResizedView.FontM, Labels.ItemDiscountRowBillFormat);
				FrameworkElementExt.SetBinding(row.LblQuantity, ContentProperty, "Quantity", null, BindingMode.OneWay, null, "", null);
				FrameworkElementExt.SetBinding(row.LblItemDescription, ContentProperty, "Description", null, BindingMode.OneWay, null, "", null);
				FrameworkElementExt.SetBinding(row.LblItemCode, ContentProperty, "ItemCode", null, BindingMode.OneWay, null, "", null);
				FrameworkElementExt.SetBinding(row.LblItemPrice, ContentProperty, "UnitPrice", null, BindingMode.OneWay, null, "", null);
				FrameworkElementExt.SetBinding(row.LblTotal, ContentProperty, "TotalLineVat", null, BindingMode.OneWay, null, "", null);
				FrameworkElementExt.SetBinding(row.LblItemUM, ContentProperty, "UM", null, BindingMode.OneWay, new Common.BindingConverter.BindConvEnumToText(typeof(UMs)), "", null);
				FrameworkElementExt.SetBinding(row.LblItemPriceDiscount, ContentProperty, "DiscountUnitPrice", null, BindingMode.OneWay, null, "", null);
				FrameworkElementExt.SetBinding(row.LblItemPriceDiscountPerc, ContentProperty, "_priceDiscountPerc", null, BindingMode.OneWay, null, "", null);
				row.BtnQuantity.IsHitTestVisible = false;
				row.BtnTotal.IsHitTestVisible = false;
				row.BtnRemove.Visibility = Visibility.Hidden;
				return row;
			});
			Border footerBorder = new Border {
				Background = this._themeBrush,
				Padding = new Thickness(20.0, 10.0, 20.0, 14.0)
			};
			Grid.SetRow(footerBorder, 2);
			layout.Children.Add(footerBorder);
			StackPanel footerPanel = new StackPanel();
			footerBorder.Child = footerPanel;
			Grid discountGrid = new Grid {
				Margin = new Thickness(0.0, 0.0, 0.0, 6.0)
			};
			discountGrid.ColumnDefinitions.Add(new ColumnDefinition());
			discountGrid.ColumnDefinitions.Add(new ColumnDefinition());
			footerPanel.Children.Add(discountGrid);
			Border discountSeparator = new Border {
				BorderBrush = new SolidColorBrush(Color.FromArgb(51, byte.MaxValue, byte.MaxValue, byte.MaxValue)),
				BorderThickness = new Thickness(0.0, 0.0, 0.0, 1.0),
				Padding = new Thickness(0.0, 0.0, 0.0, 6.0)
			};
			Grid.SetColumnSpan(discountSeparator, 2);
			discountGrid.Children.Add(discountSeparator);
			Label lblTotalDiscount = new Label {
				Content = Labels.TotalDiscount,
				Foreground = Brushes.White,
				Opacity = 0.85,
				FontWeight = FontWeights.Bold
			};
			Grid.SetColumn(lblTotalDiscount, 0);
			discountGrid.Children.Add(lblTotalDiscount);
			ResizedView.AddElementFont(lblTotalDiscount, StandardHelper.Enum.FontSize.S, true);
			this._lblDiscountValue = new Label {
				Foreground = new SolidColorBrush(Color.FromRgb(0xFF, 0x80, 0x80)),
				FontWeight = FontWeights.Bold,
				HorizontalContentAlignment = HorizontalAlignment.Right
			};
			Grid.SetColumn(this._lblDiscountValue, 1);
			discountGrid.Children.Add(this._lblDiscountValue);
			ResizedView.AddElementFont(this._lblDiscountValue, StandardHelper.Enum.FontSize.S, true);
			Grid totalGrid = new Grid();
			totalGrid.ColumnDefinitions.Add(new ColumnDefinition());
			totalGrid.ColumnDefinitions.Add(new ColumnDefinition());
			footerPanel.Children.Add(totalGrid);
			Label lblTotal = new Label {
				Content = Labels.Total,
				Foreground = Brushes.White,
				FontWeight = FontWeights.Bold
			};
			Grid.SetColumn(lblTotal, 0);
			totalGrid.Children.Add(lblTotal);
			ResizedView.AddElementFont(lblTotal, StandardHelper.Enum.FontSize.ML, true);
			this._lblTotalValue = new Label {
				Foreground = Brushes.White,
				FontWeight = FontWeights.Bold,
				HorizontalContentAlignment = HorizontalAlignment.Right
			};
			Grid.SetColumn(this._lblTotalValue, 1);
			totalGrid.Children.Add(this._lblTotalValue);
			ResizedView.AddElementFont(this._lblTotalValue, StandardHelper.Enum.FontSize.L, true);
			// Overlay screensaver: copre l'intera finestra; mostrato da showScreensaver quando il cliente non sta effettuando spese
			this._screensaverOverlay = new Border {
				Background = this._themeBrush,
				Visibility = Visibility.Hidden
			};
			root.Children.Add(this._screensaverOverlay);
			StackPanel screensaverContent = new StackPanel {
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Center
			};
			this._screensaverOverlay.Child = screensaverContent;
			Image screensaverCeDiLogo = this.addCeDiLogo(screensaverContent);
			if(screensaverCeDiLogo != null) {
				screensaverCeDiLogo.HorizontalAlignment = HorizontalAlignment.Center;
				screensaverCeDiLogo.Margin = new Thickness(0.0, 0.0, 0.0, 30.0);
				ResizedView.AddElementFont(screensaverCeDiLogo, StandardHelper.Enum.FontSize.L, true);
				// A LayoutTransform, unlike a render transform, also enlarges the space the logo
				// takes, so the greeting below is pushed down by the scaled size.
				screensaverCeDiLogo.LayoutTransform = new ScaleTransform(3.5, 3.5);
			}
			this._lblGreeting = new Label {
				Foreground = Brushes.White,
				FontWeight = FontWeights.Bold,
				HorizontalContentAlignment = HorizontalAlignment.Center
			};
			screensaverContent.Children.Add(this._lblGreeting);
			ResizedView.AddElementFont(this._lblGreeting, StandardHelper.Enum.FontSize.L, true);
			this._lblScreensaverClock = new Label {
				Foreground = Brushes.White,
				Opacity = 0.85,
				HorizontalContentAlignment = HorizontalAlignment.Center
			};
			screensaverContent.Children.Add(this._lblScreensaverClock);
			ResizedView.AddElementFont(this._lblScreensaverClock, StandardHelper.Enum.FontSize.M, true);
			this._lblWorkType = new Label {
				Foreground = Brushes.White,
				Opacity = 0.85,
				FontWeight = FontWeights.Bold,
				HorizontalContentAlignment = HorizontalAlignment.Center,
				Margin = new Thickness(0.0, 20.0, 0.0, 0.0)
			};
			screensaverContent.Children.Add(this._lblWorkType);
			ResizedView.AddElementFont(this._lblWorkType, StandardHelper.Enum.FontSize.S, true);
			StackPanel brandBlock = new StackPanel {
				Orientation = Orientation.Horizontal,
				HorizontalAlignment = HorizontalAlignment.Center,
				Margin = new Thickness(0.0, 50.0, 0.0, 0.0)
			};
			screensaverContent.Children.Add(brandBlock);
			Image screensaverNerpLogo = CiD.AddImage(brandBlock, Labels.NERP_Img, ImageDictionary.Nerp_28Px);
			ResizedView.AddElementFont(screensaverNerpLogo, StandardHelper.Enum.FontSize.S, true);
			screensaverNerpLogo.LayoutTransform = new ScaleTransform(1.5, 1.5);
			Label lblScreensaverBrand = new Label {
				Content = Labels.Nerp.ToUpper(),
				Foreground = Brushes.White,
				Opacity = 0.85,
				FontWeight = FontWeights.Bold,
				VerticalAlignment = VerticalAlignment.Center,
				Margin = new Thickness(8.0, 0.0, 0.0, 0.0)
			};
			brandBlock.Children.Add(lblScreensaverBrand);
			ResizedView.AddElementFont(lblScreensaverBrand, StandardHelper.Enum.FontSize.XS, true);
			// Both settings are read once here, so later changes to them take effect only in a new
			// window.
			GlobalPropertyCash gpCash = GlobalPropertyCash.Instance();
			this._screensaverEnabled = gpCash.GetSetting<bool>(CashSetting.CD_scrsvr_enabled);
			int inactivitySeconds = gpCash.GetSetting<int>(CashSetting.CD_scrsvr_inactivity_secs);
			this._clockTimer = new DispatcherTimer {
				Interval = TimeSpan.FromSeconds(1.0)
			};
			// updateClocks is also called once right away, so the labels are filled before the
			// first tick a second later.
			this._clockTimer.Tick += delegate(object s, EventArgs e) {
				this.updateClocks();
			};
			this.updateClocks();
			this._clockTimer.Start();
			if(this._screensaverEnabled) {
				// Math.Max keeps the interval at least one second: a setting of 0 or -5 becomes 1,
				// and 120 stays 120. When the screensaver is disabled, this timer is never created
				// and stays null.
				this._screensaverTimer = new DispatcherTimer {
					Interval = TimeSpan.FromSeconds((double)Math.Max(1, inactivitySeconds))
				};
				this._screensaverTimer.Tick += delegate(object s, EventArgs e) {
					this.showScreensaver();
				};
				this._screensaverTimer.Start();
			}
			// Without stopping them, both timers would keep ticking after the window closes.
			this.Closed += delegate(object s, EventArgs e) {
				this._clockTimer.Stop();
				this._screensaverTimer?.Stop();
			};
			this.UpdateDisplay(Enumerable.Empty<DocumentLinesModel>(), 0.0, 0.0);
		}

		private void updateClocks() {
			DateTime now = DateTime.Now;
			// The header shows minutes only, while the screensaver clock adds seconds. Both use
			// the same instant, so they never disagree.
			this._lblClock.Content = now.ToString("dd/MM/yyyy HH:mm");
			this._lblScreensaverClock.Content = now.ToString("dd/MM/yyyy HH:mm:ss");
		}

		private void showScreensaver() {
			// An open bill blocks the screensaver. The timer keeps running, so the check is
			// repeated on each interval until the list is empty.
			if(this._itemControl.HasItems) {
				return;
			}
			// The greeting follows local time: at hour 12 it is morning, at 13 afternoon, and at
			// 18 evening, which lasts until midnight.
			int hour = DateTime.Now.Hour;
			if(hour < 13) {
				this._lblGreeting.Content = Labels.GoodMorning;
			} else if(hour < 18) {
				this._lblGreeting.Content = Labels.GoodAfternoon;
			} else {
				this._lblGreeting.Content = Labels.GoodEvening;
			}
			// Unlike the enabled flag, the work type is read on every showing, so it follows the
			// current setting.
			this._lblWorkType.Content = GlobalPropertyCash.Instance().GetSetting<string>(CashSetting.WorkType);
			this._screensaverOverlay.Visibility = Visibility.Visible;
		}

		private void hideScreensaver() {
			this._screensaverOverlay.Visibility = Visibility.Hidden;
			// Stop and then Start restarts the countdown from the full interval, so the overlay
			// reappears only after a whole quiet period. The null checks cover the disabled case,
			// where no timer exists.
			this._screensaverTimer?.Stop();
			this._screensaverTimer?.Start();
		}

		/// <summary>
		/// The logo type is queried on each call, so the header and the screensaver each ask for it
		/// once during construction.
		/// </summary>
		private Image addCeDiLogo(Panel parent) {
			Image image;
			switch (Queries.GetCeDiType()) {
			case CeDiType.Ard:
				image = CiD.AddImage(parent, VisualApplicationFramework.LocalResources.Resources.Logo_Ard_Img, ImageDictionary.Nerp_26Px);
				break;
			case CeDiType.Coop:
				image = CiD.AddImage(parent, VisualApplicationFramework.LocalResources.Resources.Logo_Coop_Img, ImageDictionary.Nerp_26Px);
				break;
			case CeDiType.Cds:
				image = CiD.AddImage(parent, VisualApplicationFramework.LocalResources.Resources.Logo_Cds_Img, ImageDictionary.Nerp_26Px);
				break;
			case CeDiType.Sisa:
				image = CiD.AddImage(parent, VisualApplicationFramework.LocalResources.Resources.Logo_Sisa_Img, ImageDictionary.Nerp_26Px);
				break;
			default:
				image = null;
				break;
			}
			return image;
		}

		/// <summary>
		/// Returns false and leaves the position unchanged when no non-primary screen exists.
		/// Otherwise the first non-primary screen is used. Its position comes from the working
		/// area, and so does its size.
		/// </summary>
		public Boolean TryPositionOnSecondaryScreen() {
			System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.AllScreens.FirstOrDefault((System.Windows.Forms.Screen s) => !s.Primary);
			if(screen == null) {
				return false;
			}
			// Manual startup location is needed so that the Left and Top values set below are not
			// replaced by a computed startup position.
			this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
			this.Left = screen.WorkingArea.Left;
			this.Top = screen.WorkingArea.Top;
			this.Width = screen.WorkingArea.Width;
			this.Height = screen.WorkingArea.Height;
			return true;
		}

		/// <summary>
		/// The constructor calls this with no lines and zero amounts, so the window starts with an
		/// empty list and 0.00 € in both amount labels.
		/// </summary>
		public void UpdateDisplay(IEnumerable<DocumentLinesModel> lines, Double total, Double totalDiscount) {
			if(this._screensaverEnabled) {
				this.hideScreensaver();
			}
			// ToList takes a snapshot. Later changes to the caller's sequence are not shown until
			// the next call, and the HasItems check in showScreensaver looks at this snapshot.
			this._itemControl.ItemsSource = lines.ToList<DocumentLinesModel>();
			// The format gives two decimals followed by the euro sign, so 12.5 shows as 12.50 €.
			// The decimal separator follows the current culture.
			this._lblDiscountValue.Content = totalDiscount.ToString("0.00 €");
			this._lblTotalValue.Content = total.ToString("0.00 €");
		}

		/// <summary>
		/// Holds the bill lines. Its HasItems value decides whether the screensaver may appear.
		/// </summary>
		private readonly ItemsControl _itemControl;

		private readonly Label _lblClock;

		private readonly Label _lblDiscountValue;

		private readonly Label _lblTotalValue;

		private readonly DispatcherTimer _clockTimer;

		private readonly Border _screensaverOverlay;

		private readonly Label _lblGreeting;

		private readonly Label _lblScreensaverClock;

		private readonly Label _lblWorkType;

		/// <summary>
		/// This stays null when the screensaver setting is off, which is why every use goes through
		/// a null-conditional call.
		/// </summary>
		private readonly DispatcherTimer _screensaverTimer;

		/// <summary>
		/// One brush instance is shared by the header, the footer and the screensaver overlay, so
		/// changing it recolours all three together.
		/// </summary>
		private readonly SolidColorBrush _themeBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#183c59"));

		/// <summary>
		/// This is read from settings once in the constructor. It controls both whether the timer
		/// exists and whether UpdateDisplay hides the overlay.
		/// </summary>
		private readonly Boolean _screensaverEnabled;
	}
}
