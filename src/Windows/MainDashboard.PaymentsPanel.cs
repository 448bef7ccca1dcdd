/*
 * Builds the payments column of the cash dashboard and keeps the customer, points and gift card
 * labels in line with the current bill. drawingPayments lays out one grid in which a running row
 * counter places each payment row, so the order of its create calls must match the row definitions
 * it adds. The fidelity, coupon and credit rows start at zero height and are stored in fields so
 * other code can show them later. The ticket, electronic and cash rows are shown or hidden once,
 * from cash settings read at build time. The ticket navigation handlers pass _currentOpenBillIndex
 * to setTicketAsync, and the discovery handler first asks the user to pick a ticket by date in a
 * popup.
 */
using System;
using StandardHelper.Enum;
using Common.Helper.Extention;
using Common.Model;
using SymeLor.Db;
using SymeLor.Classes;
using VisualApplicationFramework;
using System.Windows.Controls;
using System.Windows;
using Xceed.Wpf.Toolkit;
using Common.StringFormat;
using System.Windows.Media;
using Common.Model.Internal;
using Common.Helper;
using SymeLor.Windows;
using _Labels = NerpLabels._Labels;
using Common.GlobalProperties;
using System.Printing;
using System.Collections.Concurrent;
using PosManager;

namespace SymeLor.Windows
{
	public partial class MainDashboard : PageCashAncestral
	{
		/// <summary>
		/// With a fidelity code on the bill, shows the gift card line and the customer line with
		/// points when data is present, and otherwise leaves those labels as they were. Without a
		/// code, it clears and collapses the customer, points and gift card labels.
		/// </summary>
		private void drawFidelityNerp(GiftCardsModel giftCardsModel)
		{
			if (!_currBill.FidelityCode.IsNullOrEmpties())
			{
				if (giftCardsModel != null && !giftCardsModel.CardCode.IsNullOrEmpties())
				{
					// Residual is formatted with the custom format "0.00 €", so 12.5 becomes
					// "12.50 €", with the decimal separator taken from the current culture.
					_custGiftCard.Content = _Labels.Labels.GiftCard + ": ***" + giftCardsModel.CardCode.Right(3) +" - " + _Labels.Labels.ResidualGiftCard + ": " + giftCardsModel.Residual.ToString("0.00 €");
					_custGiftCard.Visibility = Visibility.Visible;
				}
				// A card with no customer leaves the customer label as it was.
				if (_currBill.Customer?.ID > 0)
				{
					// Reached only for a non-null customer with a positive ID, because the lifted
					// comparison on a null Customer is false.
					_custBill.Content = _Labels.Labels.Customer + ": " + _currBill.Customer.Customer;
					_custBill.Visibility = Visibility.Visible;
					// Points are refreshed only here and in updatePoints' own callers, so a card
					// without a customer keeps the previous points text.
					updatePoints();
				}
			}
			else
			{
				// Removing the fidelity code hides all three customer labels, including a gift
				// card label left visible by an earlier call.
				_custBill.Content = null;
				_custBill.Visibility = Visibility.Collapsed;
				_custPoint.Content = null;
				_custPoint.Visibility = Visibility.Collapsed;
				_custGiftCard.Content = null;
				_custGiftCard.Visibility = Visibility.Collapsed;
			}
		}
		/// <summary>
		/// Shows the generic fidelity customer caption, with the card code appended when one is
		/// given. The no-code branch clears the customer and points labels but leaves the gift card
		/// label untouched.
		/// </summary>
		private void drawFidelityArd(string cardCode)
		{

			if (!_currBill.FidelityCode.IsNullOrEmpties())
			{
                // Both a null and an empty card code give the caption without the ": code" suffix.
                if (cardCode.IsNullOrEmpties())
                {
                    _custBill.Content = _Labels.Labels.FidelityCustomer;
                }
                else
                {
                    _custBill.Content = _Labels.Labels.FidelityCustomer + ": " + cardCode;
                }

				_custBill.Visibility = Visibility.Visible;
			}
			else
			{
				_custBill.Content = null;
				_custBill.Visibility = Visibility.Collapsed;
				_custPoint.Content = null;
				_custPoint.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Shows the customer's stored points followed by the bill's TotalPoint in brackets: Points
		/// 120 and TotalPoint 15 give "&lt;Points&gt;: 120 (15)". Without a customer with a
		/// positive ID it does nothing, so the label keeps its old text and visibility.
		/// </summary>
		private void updatePoints()
		{
			if (_currBill.Customer != null && _currBill.Customer.ID > 0)
			{
				_custPoint.Content = _Labels.Labels.Points + ": " + _currBill.Customer.Points.ToString() + $" ({_currBill.TotalPoint})";
				_custPoint.Visibility = Visibility.Visible;
			}
		}
		private void btnTicketPrevius_Click(object sender, RoutedEventArgs e)
		{
			// The third argument is false here, true in the next-ticket handler and null in the
			// discovery handler, which also passes the chosen ticket value.
			setTicketAsync(true, _currentOpenBillIndex, false, true);
		}

		private void btnTicketDiscovery_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// A null result means no ticket was chosen, and then nothing is loaded. Any
				// exception from the popup or the load call is logged and not rethrown.
				var data = ticketDiscovery();
				if (data != null)
					setTicketAsync(true, _currentOpenBillIndex, null, true, data.Value);
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
			}
		}

		/// <summary>
		/// Builds a popup with a date picker, a ticket combo and a code text box, and reads the
		/// choice after ShowEx returns. It returns the combo's selected item only when the code box
		/// is empty and a ticket is selected, and null in every other case.
		/// </summary>
		private KeyValueLong ticketDiscovery()
		{
			PopUp popUp = new PopUp(TypePopUp.MessageWithArticle, _Labels.Labels.SelectTicket, this, TextBlockDictionary.Default, LabelDictionary.body1, WindowsDictionary.White);

			var dtpDate = popUp.ControlWrapPanel.AddDateTimePicker(_Labels.Labels.Date, LabelDictionary.body1);
			// The value is set before the ValueChanged handler is attached, so the combo stays
			// empty until the user changes the date.
			dtpDate.Value = DateTime.Now;
			dtpDate.Format = Xceed.Wpf.Toolkit.DateTimeFormat.ShortDate;
			dtpDate.FormatString = Common.StringFormat.LR_StringFormat.YearMonthDay;
			var cmbTicket = popUp.ControlWrapPanel.AddComboBox(_Labels.Labels.TicketNo, LabelDictionary.body1, ComboboxDictionary.Default);
			// Any text typed here makes the method return null, even if a ticket is selected in
			// the combo.
			var tbxScontrino = popUp.ControlWrapPanel.AddTextBox(_Labels.Labels.Code, VisualApplicationFramework.TextBoxDictionary.Default, LabelDictionary.body1);
			dtpDate.ValueChanged += (ss, ee) =>
			{

				try
				{
					// Starting from an empty array means a cleared date empties the combo instead
					// of keeping the tickets of the previous date.
					var listTicket = new KeyValueLong[0];
					if (dtpDate.Value.HasValue)
						listTicket = Queries.GetTicketsFromDatetime(dtpDate.Value.Value.Date);

					// Binds KeyValueLong.Value as the selected value and Display as the shown
					// text, which is what the SelectedValue check after the popup relies on.
					cmbTicket.AddSource(listTicket, nameof(KeyValueLong.Value), nameof(KeyValueLong.Display));

				}
				catch (Exception ex)
				{
					// Errors from the query or the binding are logged inside the event handler and
					// go no further.
					Logger.Error(ex);
				}
			};

			popUp.ShowEx();
			if ((string.IsNullOrEmpty(tbxScontrino.Text) && cmbTicket.SelectedValue != null))
			{
				// The as cast yields null if the selected item is not a KeyValueLong, which the
				// caller treats as no choice.
				return cmbTicket.SelectedItem as KeyValueLong;
			}
			return null;

		}

		private void btnTicketNext_Click(object sender, RoutedEventArgs e)
		{
			setTicketAsync(true, _currentOpenBillIndex, true, true);
		}

		/// <summary>
		/// The six columns have star widths 6:1:1:1:1:6 out of 16. Labels span columns 0-3, which
		/// is 9/16 of the width, and amount buttons span columns 4-5, which is 7/16. Rows 0 to 12
		/// hold, in order: other payments, fidelity, coupon, credits, ticket, electronic, cash,
		/// discount, total (1.5*), total discount, sunken, rest, and clear/bill (1.2*).
		/// </summary>
		private void drawingPayments()
		{
			_numPaymentsPanel = _operativePanel.AddDockPanel();

			_titlePayments = new Label
			{
				Margin = new Thickness(5, 0, 0, 0),
				Content = _Labels.Labels.Payments,
				FontWeight = FontWeights.Bold,
				Foreground = Brushes.White
			};
			ResizedView.AddElementFont(_titlePayments, StandardHelper.Enum.FontSize.Medium);

			var view = _numPaymentsPanel.AddBorder();
			view.CornerRadius = new CornerRadius(20, 0, 0, 0);
			view.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#183c59"));
			view.Child = _titlePayments;
			// The header border is docked to the top, and the grid's border added below is the
			// panel's last child, so it takes the remaining space.
			DockPanel.SetDock(view, Dock.Top);

			var grid = new Grid();
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(6, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(6, GridUnitType.Star) });

			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0) }); // Fidelity
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0) });  // Coupon
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0) });  // Credits
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.5, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.2, GridUnitType.Star) });

			var border = new Border() { BorderThickness = new Thickness(1, 0, 0, 0), BorderBrush = Brushes.Gray };
			border.Child = grid;
			_numPaymentsPanel.Children.Add(border);
			// Each create call uses row++ in turn, so inserting or reordering a call shifts every
			// row after it and must be mirrored in the row definitions above.
			int row = 0;

			_btnOtherPayments = createRowPayment(grid, _Labels.Labels.OtherPayments, row++);
			_btnOtherPayments.Click += btnOtherPayments_Click;

			// This replaces the "0.00 €" amount that createRowPayment puts on the button.
			_btnOtherPayments.Content = "   +   ";

			// The button is created and its handler wired before the row is built, because
			// createCollapsibleRowPayment only styles and places a button it receives.
			_btnFidelity = new Button();
			_btnFidelity.Click += btnFidelity_Click;
			(_rowFidelity, _fidelityRowElements) = createCollapsibleRowPayment(grid, _Labels.Labels.Fidelity, row++, _btnFidelity);
			// Fidelity, coupon and credits keep their row definition and elements in fields so
			// they can be toggled later. They start hidden, matching the zero heights given to
			// rows 1-3.
			setRowVisible(_rowFidelity, _fidelityRowElements, false);

			_btnCoupon = new Button();
			_btnCoupon.Click += btnCoupon_Click;
			(_rowCoupon, _couponRowElements) = createCollapsibleRowPayment(grid, _Labels.Labels.Coupon, row++, _btnCoupon);
			setRowVisible(_rowCoupon, _couponRowElements, false);

			_btnCredits = new Button();
			_btnCredits.Click += btnCredits_Click;
			(_rowCredits, _creditsRowElements) = createCollapsibleRowPayment(grid, _Labels.Labels.Credits, row++, _btnCredits);
			setRowVisible(_rowCredits, _creditsRowElements, false);

			var global = GlobalPropertyCash.Instance();

			_btnTicket = new Button();
			_btnTicket.Click += btnTicket_Click;
			var (ticketRow, ticketElements) = createCollapsibleRowPayment(grid, _Labels.Labels.Ticket, row++, _btnTicket);
			// Ticket, electronic and cash rows keep their row data only in locals, so their
			// visibility is fixed by the settings read here.
			setRowVisible(ticketRow, ticketElements, global.GetSetting<bool>(CashSetting.ShowElectronicWidget));

			_btnElectronic = new Button();
			_btnElectronic.Click += btnBancomat_Click;
			var (electronicRow, electronicElements) = createCollapsibleRowPayment(grid, _Labels.Labels.PaymentElettronic, row++, _btnElectronic);
			setRowVisible(electronicRow, electronicElements, global.GetSetting<bool>(CashSetting.ShowEletectronicPayment));

			_btnCash = new Button();
			_btnCash.Click += btnCash_Click;
			var (cashRow, cashElements) = createCollapsibleRowPayment(grid, _Labels.Labels.Cash, row++, _btnCash);
			setRowVisible(cashRow, cashElements, global.GetSetting<bool>(CashSetting.ShowCashPayment));

			_btnDiscount = createRowPayment(grid, _Labels.Labels.Discount, row++);
			_btnDiscount.Click += btnDiscount_Click;

			// The returned value labels are kept in fields so totals can be written into them
			// later. The clear/bill row returns nothing.
			_lblTotal = createRowTotal(grid, row++);
			_lblTotalDiscount = createRowDiscount(grid, row++);
			_lblSunken = createRowSunken(grid, row++);
			_lblRest = createRowRest(grid, row++);
			createRowClearAndBill(grid, row++);
		}

		/// <summary>
		/// Puts a label inside a styled button and places it in the grid. The style is looked up by
		/// the enum member's name. A null span leaves the grid's default span of 1.
		/// </summary>
		private Button createButtonNumTab(Grid grid, string text, int row, int col, int? spanCol = null, int? spanRow = null, ButtonDictionary buttonDictionary = ButtonDictionary.ButtonTransMenuDefault)
		{
			var txtDescription = new Label
			{
				Content = text,
				FontWeight = FontWeights.DemiBold,
			};
			ResizedView.AddElementFont(txtDescription, StandardHelper.Enum.FontSize.Large);

			var btnKey = new Button()
			{
				Content = txtDescription,
				Style = CiD.GetStyle(buttonDictionary.ToString()),
			};
			grid.Children.Add(btnKey);
			Grid.SetColumn(btnKey, col);
			Grid.SetRow(btnKey, row);
			if (spanCol != null)
				Grid.SetColumnSpan(btnKey, spanCol.Value);
			if (spanRow != null)
				Grid.SetRowSpan(btnKey, spanRow.Value);
			return btnKey;
		}

		/// <summary>
		/// Same as createButtonNumTab except that the font is a fixed 18 instead of being
		/// registered with ResizedView, and the default style differs.
		/// </summary>
		private Button createButtonNumTabPopUp(Grid grid, string text, int row, int col, int? spanCol = null, int? spanRow = null, ButtonDictionary buttonDictionary = ButtonDictionary.ButtonTransMenuResize)
		{
			var txtDescription = new Label
			{
				Content = text,
				FontWeight = FontWeights.DemiBold,
				FontSize = 18
			};
			var btnKey = new Button()
			{
				Content = txtDescription,
				Style = CiD.GetStyle(buttonDictionary.ToString()),
			};
			grid.Children.Add(btnKey);
			Grid.SetColumn(btnKey, col);
			Grid.SetRow(btnKey, row);
			if (spanCol != null)
				Grid.SetColumnSpan(btnKey, spanCol.Value);
			if (spanRow != null)
				Grid.SetRowSpan(btnKey, spanRow.Value);
			return btnKey;
		}

        // Crea riga pagamento generica
        private Button createRowPayment(Grid grid, string text, int row)
        {
            // Each payment row is three elements stacked in the same row: a border across all six
            // columns that draws only a bottom line, a caption in columns 0-3 and an amount button
            // in columns 4-5. The border is added first so it renders behind the other two.
            var border = new Border()
            {
                BorderThickness = new Thickness(0, 0, 0, 1),
                BorderBrush = Brushes.Black,
                Margin = new Thickness(10, 0, 10, 5),
                Background = Brushes.Transparent
            };
            grid.Children.Add(border);
            Grid.SetRow(border, row);
            Grid.SetColumn(border, 0);
            Grid.SetColumnSpan(border, 6);

            var label = new Label()
            {
                Content = text,
                FontWeight = FontWeights.DemiBold,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, -5, 0, 0)
            };
            // The -5 top margin lifts the caption slightly above the row's centre.
            ResizedView.AddElementFont(label, StandardHelper.Enum.FontSize.Large);
            grid.Children.Add(label);
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            Grid.SetColumnSpan(label, 4);

            var button = new Button() { Content = "0.00 €" };
            button.Style = CiD.GetStyle(ButtonDictionary.ButtonBasePayment.ToString());
            ResizedView.AddElementFont(button, StandardHelper.Enum.FontSize.Large);
            Grid.SetRow(button, row);
            Grid.SetColumn(button, 4);
            Grid.SetColumnSpan(button, 2);
            grid.Children.Add(button);

            return button;
        }

        // Crea riga pagamento collassabile con il bottone indicato.
        // Restituisce il RowDefinition della riga e gli elementi della riga (per Collapsed/Visible).
        private (RowDefinition, UIElement[]) createCollapsibleRowPayment(Grid grid, string text, int row, Button button)
        {
            // Same layout as createRowPayment, but it uses the caller's button and keeps its
            // content. grid.RowDefinitions[row] requires the row to be defined already, or the
            // indexer throws.
            var border = new Border()
            {
                BorderThickness = new Thickness(0, 0, 0, 1),
                BorderBrush = Brushes.Black,
                Margin = new Thickness(10, 0, 10, 5),
                Background = Brushes.Transparent
            };
            grid.Children.Add(border);
            Grid.SetRow(border, row);
            Grid.SetColumn(border, 0);
            Grid.SetColumnSpan(border, 6);

            var label = new Label()
            {
                Content = text,
                FontWeight = FontWeights.DemiBold,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, -5, 0, 0)
            };
            ResizedView.AddElementFont(label, StandardHelper.Enum.FontSize.Large);
            grid.Children.Add(label);
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            Grid.SetColumnSpan(label, 4);

            button.Style = CiD.GetStyle(ButtonDictionary.ButtonBasePayment.ToString());
            ResizedView.AddElementFont(button, StandardHelper.Enum.FontSize.Large);
            Grid.SetRow(button, row);
            Grid.SetColumn(button, 4);
            Grid.SetColumnSpan(button, 2);
            grid.Children.Add(button);
            // The row definition and all three elements are returned together because
            // setRowVisible needs both to hide the row.
            return (grid.RowDefinitions[row], new UIElement[] { border, label, button });
        }

        private void setRowVisible(RowDefinition rowDef, UIElement[] elements, bool visible)
        {
            // Showing always restores a 1* height, whatever height the row had before. Hiding both
            // zeroes the height and collapses the elements, so no space or content remains.
            rowDef.Height = visible
                ? new GridLength(1, GridUnitType.Star)
                : new GridLength(0);
            foreach (var el in elements)
                el.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        // Totale (riga sotto widget)
        private Label createRowTotal(Grid grid, int row)
        {
            // Builds a dark row with a white "Total" caption on the left and a right-aligned value
            // label. Only the value label is returned. Its Content is left unset, so the row shows
            // no amount until the caller assigns one, formatted through SF_Currency.
            var border = new Border()
            {
                BorderThickness = new Thickness(0.5),
                BorderBrush = Brushes.Black,
                Margin = new Thickness(0, 0, 0, 0),
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#183c59"))
            };
            grid.Children.Add(border);
            Grid.SetRow(border, row);
            Grid.SetColumn(border, 0);
            Grid.SetColumnSpan(border, 6);

            var lbl = new Label()
            {
                Content = _Labels.Labels.Total,
                FontWeight = FontWeights.DemiBold,
                Foreground = Brushes.White,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0)
            };
            ResizedView.AddElementFont(lbl, StandardHelper.Enum.FontSize.Normal);
            grid.Children.Add(lbl);
            Grid.SetRow(lbl, row);
            Grid.SetColumn(lbl, 0);
            Grid.SetColumnSpan(lbl, 4);

            // The variable is reused for the value label. The caption label has already been added
            // to the grid, so it is not lost.
            lbl = new Label()
            {
                ContentStringFormat = _Labels.Labels.SF_Currency,
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.White,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, 10, 0)
            };
            ResizedView.AddElementFont(lbl, StandardHelper.Enum.FontSize.Normal);
            Grid.SetRow(lbl, row);
            Grid.SetColumn(lbl, 4);
            Grid.SetColumnSpan(lbl, 2);
            grid.Children.Add(lbl);
            return lbl;
        }

        // Sconto Totale riga
        private Label createRowDiscount(Grid grid, int row)
        {
            // Same pattern as createRowTotal, with a Large font instead of Normal and the amount
            // shown in a light red foreground.
            var border = new Border()
            {
                BorderThickness = new Thickness(0.5),
                BorderBrush = Brushes.Black,
                Margin = new Thickness(0, 0, 0, 0),
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#183c59"))
            };
            grid.Children.Add(border);
            Grid.SetRow(border, row);
            Grid.SetColumn(border, 0);
            Grid.SetColumnSpan(border, 6);

            var lbl = new Label()
            {
                Content = _Labels.Labels.TotalDiscount,
                FontWeight = FontWeights.DemiBold,
                Foreground = Brushes.White,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0)
            };
            ResizedView.AddElementFont(lbl, StandardHelper.Enum.FontSize.Large);
            grid.Children.Add(lbl);
            Grid.SetRow(lbl, row);
            Grid.SetColumn(lbl, 0);
            Grid.SetColumnSpan(lbl, 4);

            lbl = new Label()
            {
                ContentStringFormat = _Labels.Labels.SF_Currency,
                FontWeight = FontWeights.DemiBold,
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF8080")),
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, 10, 0)
            };
            ResizedView.AddElementFont(lbl, StandardHelper.Enum.FontSize.Large);
            Grid.SetRow(lbl, row);
            Grid.SetColumn(lbl, 4);
            Grid.SetColumnSpan(lbl, 2);
            grid.Children.Add(lbl);
            return lbl;
        }
    }
}
