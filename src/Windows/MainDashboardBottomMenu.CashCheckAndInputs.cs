/*
 * Adds the dashboard's cash-check, amount-entry and invoice logic. executeCheckMoney compares
 * counted amounts with the stored cash content, saves the variations as a check operation and
 * prints a report unless test mode is on. setCashWithdrawalDeposit, setPopUpNumpad, setNumpadPopUp
 * and clickButtonInputPopUp share the _currTextBoxPopUp and _currCaretIndexPopUp fields. Each new
 * numpad popup replaces that text box and resets the caret, so key presses always edit the most
 * recently built popup. setCashCounter keeps per-key counter controls and their last values in
 * _counters and _lastCounter. btnInvoice_Click runs a chain of checks before closing the current
 * bill as an invoice.
 */
using System;
using Common;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using CR_ClientManagerService;
using DbCashManager;
using DbManager;
using SymeLor.Classes;
using SymeLor.Db;
using SymeLor.Utility;
using NerpLabels._Labels;
using StandardHelper.Enum;
using StandardHelper.Models;
using Xceed.Wpf.Toolkit;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using StandardHelper;

namespace SymeLor.Windows
{
	public partial class MainDashboard
	{
		/// <summary>
		/// Records a cash check. For each tender whose counted value differs from cc, the variation
		/// is counted minus content, rounded to two decimals, and added to TotalVariation. Example:
		/// content cash 100.00 and counted 98.50 give CashVariation -1.50 and a total of -1.50.
		/// Returns false if the user declines or an exception escapes. Because of the finally
		/// block, checkCashLimit runs on every exit, including a declined confirmation.
		/// </summary>
		private bool executeCheckMoney(CashContentModel cc, double? cash, double? pos, double? ticket, double? coupon,
			double? credit, double? fidelity, string info, bool hasCashContent)
		{
			try
			{
				var TEST = GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.TestMode);
				var print    = new List<string>();
				var now      = DateTime.Now;
				// CreationDate holds DateTime ticks, not a formatted date.
				var cashOp = new CashOperations()
				{
					CreationDate   = now.Ticks,
					OperationType  = CashOperationType.Check.ToInt(),
					AdditionalInfo = info
				};
				// Strings wrapped in '@' appear to be markup lines for the printer; plain rows
				// come from addRow.
				print.Add($"@--{Labels.Check}--@");
				addInfoRow(print, info, true);
				// Each tender block runs only on a difference. Equal values add no rows and leave
				// their variation at its default.
				if (cash != cc.Cash)
				{
					cashOp.CashVariation = Math.Round(cash.Value - cc.Cash, 2);
					cashOp.TotalVariation =
						Math.Round(cashOp.TotalVariation + cashOp.CashVariation, 2);
					addRow(print, Labels.Cash, "");
					addRow(print, Labels.Cash + " " + Labels.Content, cc.Cash);
					addRow(print, Labels.Cash + " " + Labels.Counted, cash.Value);
					addRow(print, Labels.Cash + " " + Labels.Variation, cashOp.CashVariation);
				}

				if (pos != cc.Pos)
				{
					cashOp.PosVariation = Math.Round(pos.Value - cc.Pos, 2);
					cashOp.TotalVariation =
						Math.Round(cashOp.TotalVariation + cashOp.PosVariation, 2);
					addRow(print, Labels.PaymentElettronic, "");
					addRow(print, Labels.PaymentElettronic + " " + Labels.Content, cc.Pos);
					addRow(print, Labels.PaymentElettronic + " " + Labels.Counted, pos.Value);
					addRow(print, Labels.PaymentElettronic + " " + Labels.Variation, cashOp.PosVariation);
				}

				if (ticket != cc.Ticket)
				{
					cashOp.TicketVariation = Math.Round(ticket.Value - cc.Ticket, 2);
					cashOp.TotalVariation =
						Math.Round(cashOp.TotalVariation + cashOp.TicketVariation, 2);
					addRow(print, Labels.Ticket, "");
					addRow(print, Labels.Ticket + " " + Labels.Content, cc.Ticket);
					addRow(print, Labels.Ticket + " " + Labels.Counted, ticket.Value);
					addRow(print, Labels.Ticket + " " + Labels.Variation, cashOp.TicketVariation);
				}

				if (coupon != cc.Coupon)
				{
					cashOp.CouponVariation = Math.Round(coupon.Value - cc.Coupon, 2);
					cashOp.TotalVariation =
						Math.Round(cashOp.TotalVariation + cashOp.CouponVariation, 2);
					addRow(print, Labels.Coupon, "");
					addRow(print, Labels.Coupon + " " + Labels.Content, cc.Coupon);
					addRow(print, Labels.Coupon + " " + Labels.Counted, coupon.Value);
					addRow(print, Labels.Coupon + " " + Labels.Variation, cashOp.CouponVariation);
				}

				if (credit != cc.Credit)
				{
					cashOp.CreditVariation = Math.Round(credit.Value - cc.Credit, 2);
					cashOp.TotalVariation =
						Math.Round(cashOp.TotalVariation + cashOp.CreditVariation, 2);
					addRow(print, Labels.Credits, "");
					addRow(print, Labels.Credits + " " + Labels.Content, cc.Credit);
					addRow(print, Labels.Credits + " " + Labels.Counted, credit.Value);
					addRow(print, Labels.Credits + " " + Labels.Variation, cashOp.CreditVariation);
				}

				if (fidelity != cc.Fidelity)
				{
					cashOp.FidelityVariation = Math.Round(fidelity.Value - cc.Fidelity, 2);
					cashOp.TotalVariation =
						Math.Round(cashOp.TotalVariation + cashOp.FidelityVariation, 2);
					addRow(print, Labels.Fidelity, "");
					addRow(print, Labels.Fidelity + " " + Labels.Content, cc.Fidelity);
					addRow(print, Labels.Fidelity + " " + Labels.Counted, fidelity.Value);
					addRow(print, Labels.Fidelity + " " + Labels.Variation, cashOp.FidelityVariation);
					// This extra line is added only when fidelity differs, after the fidelity
					// rows.
					print.Add("@" + Labels.Ticket);
				}

				// The prompt shows the accumulated total formatted as "0.00 €", for example "-1.50
				// €". If the user answers no, nothing is saved or printed.
				if (hasCashContent)
				{
					var p1 = new PopUp(TypePopUp.YesNO,
						string.Format(Labels.HasVariationProceed, cashOp.TotalVariation.ToString("0.00 €")));
					p1.ShowEx();
					if (!p1.DialogResult.GetValueOrDefault())
						return false;
				}

				addRow(print, Labels.Total + " " + Labels.Variation, cashOp.TotalVariation);
				print.Add("@----@");

				// The operation is stored before printing, so a later printer failure cannot undo
				// the saved check.
				Queries.AddCashOperation(cashOp, GlobalPropertyCash.Instance().CashUser.Username);
				addSignatureRows(print);
				// Printing errors are only logged. The method still returns true because the
				// operation is already saved.
				try
				{
					if (!TEST)
					{
						if (_cashRt != null)
						{
							// The first print is the plain document. The copy marker is then
							// appended and the whole list printed again, so the second ticket
							// repeats every row plus the marker.
							_cashRt.PrintManageDocument(print.ToArray(), null);

							//print cashier copy
							print.Add("@COPIA CASSIERE@");
							print.Add("@----@");

							_cashRt.PrintManageDocument(print.ToArray(), null);
						}
						else if (_printer != null)
						{
							// The other printer takes the document once, with printCasherCopy()
							// passed as an argument.
							_printer.PrintManageDocument(print.ToArray(), null, null, printCasherCopy());
						}
					}
				}
				catch (Exception ex)
				{
					Logger.Error(ex);
				}

				return true;
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				return false;
			}
			finally
			{
				checkCashLimit();
			}
		}

		/// <summary>
		/// Adds an amount field starting at 0. Only a transfer that is not a check may go negative,
		/// down to -maxVal. When maxVal is null, that minimum is null too. A non-null maxVal is
		/// shown beside the field as "/ 250.00".
		/// </summary>
		private DoubleUpDown setCashWithdrawalDeposit(PopUp popUp, string title, double? maxVal, bool transfer = false,
			bool check = false)
		{
			var dd = popUp.ControlWrapPanel.AddDoubleUpDown(title, DoubleUpDownDictionary.CashMove,
				LabelDictionary.CashMove);
			var sp = dd.Parent as StackPanel;
			dd.Value = 0;
			if (!check)
			{
				if (transfer)
					dd.Minimum = -maxVal;
			}

			if (maxVal != null)
				sp?.AddLabel("/ " + maxVal.Value.ToString("0.00"), LabelDictionary.CashMoveMaxValue);
			setPopUpNumpad(dd, title);
			return dd;
		}

		/// <summary>
		/// Double-clicking the field opens the numpad popup. On OK, the field takes the popup text
		/// parsed as a double, or 0 when it cannot be parsed.
		/// </summary>
		private void setPopUpNumpad(DoubleUpDown dd, string title)
		{
			dd.MouseDoubleClick += (sender, e) =>
			{
				try
				{
					var p = setNumpadPopUp(title);
					p.ShowDialog();
					if (p.DialogResult.GetValueOrDefault())
						dd.Value = _currTextBoxPopUp.Text.ToDoubleOrNull().GetValueOrDefault();
				}
				catch (Exception ex)
				{
					Logger.Error(ex);
				}
			};
		}

		/// <summary>
		/// Builds a 3-column grid of digit keys laid out like a calculator (7-8-9 on top, 0 . &lt;
		/// on the bottom row) above a text box. This text box becomes the shared _currTextBoxPopUp.
		/// The caller shows the popup and reads that text box afterwards.
		/// </summary>
		private PopUp setNumpadPopUp(string title, double? defaultValue = null)
		{
			var popUp = new PopUp(TypePopUp._2x2Bottoms, title);
			var dp1   = popUp.ControlWrapPanel.AddDockPanel(DockPanelDictionary.PopUpNumpad, false);
			popUp.ControlWrapPanel.Margin = new Thickness(0);
			dp1.Height     = 500;
			dp1.Width      = 400;
			dp1.Margin     = new Thickness(0, 0, 0, -100);
			// Replacing the shared text box here is what routes every later key press to this
			// popup.
			_currTextBoxPopUp = CiD.AddTextBox(null, "", TextBoxDictionary.CashMove, LabelDictionary.CashMove);
			_currTextBoxPopUp.FontSize = 18;
			_currCaretIndexPopUp   = 0;
			if (defaultValue != null)
				_currTextBoxPopUp.Text = defaultValue.Value.ToString("0.00");
			_currTextBoxPopUp.Margin = new Thickness(10);
			ResizedView.AddElementFont(_currTextBoxPopUp, StandardHelper.Enum.FontSize.Semibold);
			dp1.Children.Add(_currTextBoxPopUp);
			DockPanel.SetDock(_currTextBoxPopUp, Dock.Top);
			var grid = new Grid();

			var g1 = new ColumnDefinition();
			var g2 = new ColumnDefinition();
			var g3 = new ColumnDefinition();

			grid.ColumnDefinitions.Add(g1);
			grid.ColumnDefinitions.Add(g2);
			grid.ColumnDefinitions.Add(g3);

			grid.RowDefinitions.Add(new RowDefinition());
			grid.RowDefinitions.Add(new RowDefinition());
			grid.RowDefinitions.Add(new RowDefinition());
			grid.RowDefinitions.Add(new RowDefinition());
			grid.RowDefinitions.Add(new RowDefinition());
			// The sixth row gets no buttons here. It stays out of LastRow, which sizes the
			// dashboard keypad's last row.
			grid.RowDefinitions.Add(new RowDefinition());
			dp1.Children.Add(grid);
			int riga = 0;
			var b7 = createButtonNumTabPopUp(grid, "7", riga, 0);
			attachButtonInputPopUp(b7, "7");
			var b8 = createButtonNumTabPopUp(grid, "8", riga, 1);
			attachButtonInputPopUp(b8, "8");
			var b9 = createButtonNumTabPopUp(grid, "9", riga, 2);
			attachButtonInputPopUp(b9, "9");
			riga++;
			var b4 = createButtonNumTabPopUp(grid, "4", riga, 0);
			attachButtonInputPopUp(b4, "4");
			var b5 = createButtonNumTabPopUp(grid, "5", riga, 1);
			attachButtonInputPopUp(b5, "5");
			var b6 = createButtonNumTabPopUp(grid, "6", riga, 2);
			attachButtonInputPopUp(b6, "6");
			riga++;
			var b1 = createButtonNumTabPopUp(grid, "1", riga, 0);
			attachButtonInputPopUp(b1, "1");
			var b2 = createButtonNumTabPopUp(grid, "2", riga, 1);
			attachButtonInputPopUp(b2, "2");
			var b3 = createButtonNumTabPopUp(grid, "3", riga, 2);
			attachButtonInputPopUp(b3, "3");
			riga++;
			var b0 = createButtonNumTabPopUp(grid, "0", riga, 0);
			attachButtonInputPopUp(b0, "0");
			var bvir = createButtonNumTabPopUp(grid, ".", riga, 1);
			attachButtonInputPopUp(bvir, ".");
			var bb = createButtonNumTabPopUp(grid, "<", riga, 2);
			attachButtonInputPopUp(bb, "<");
			// With a default value, the whole text is selected. The first key press then replaces
			// the value instead of appending to it, because of the full-selection rule in
			// clickButtonInputPopUp.
			if (defaultValue != null)
			{
				_currTextBoxPopUp.Focus();
				_currTextBoxPopUp.SelectAll();
			}

			return popUp;
		}

		/// <summary>
		/// Both mouse clicks and stylus lifts send the key, and each handler marks its event
		/// handled.
		/// </summary>
		private void attachButtonInputPopUp(Button button, string sendChar)
		{
			button.Click += (sender, e) =>
			{
				clickButtonInputPopUp(sendChar);
				e.Handled = true;
			};
			button.StylusUp += (sender, e) =>
			{
				clickButtonInputPopUp(sendChar);
				e.Handled = true;
			};
		}

		/// <summary>
		/// Edits the shared text box at the stored caret index, not at wherever the box's own caret
		/// happens to be. Example: with "12.5" and caret 4, "&lt;" gives "12." and caret 3. A
		/// second "." is ignored, and only one "*" is allowed.
		/// </summary>
		private void clickButtonInputPopUp(string sendChar)
		{
			// If the whole non-empty text is selected, it is cleared first, so the key starts a
			// new value.
			if (_currTextBoxPopUp.Text.Length > 0 && _currTextBoxPopUp.SelectionStart == 0 &&
				_currTextBoxPopUp.SelectionLength == _currTextBoxPopUp.Text.Length)
			{
				_currTextBoxPopUp.Text = "";
				_currCaretIndexPopUp = 0;
			}

			if (sendChar == "<")
			{
				if (_currCaretIndexPopUp > 0)
				{
					_currTextBoxPopUp.Text = _currTextBoxPopUp.Text.Remove(_currCaretIndexPopUp - 1, 1);
					_currCaretIndexPopUp--;
				}
			}
			else if (sendChar == "C")
			{
				// "C" delegates to resetVariable instead of clearing the box directly.
				resetVariable(false, false);
			}
			else if (sendChar == "X")
			{
				if (!_currTextBoxPopUp.Text.Contains("*"))
				{
					_currTextBoxPopUp.Text = _currTextBoxPopUp.Text.Insert(_currCaretIndexPopUp, "*");
					_currCaretIndexPopUp++;
				}
			}
			else if (sendChar == ".")
			{
				if (!_currTextBoxPopUp.Text.Contains("."))
				{
					_currTextBoxPopUp.Text = _currTextBoxPopUp.Text.Insert(_currCaretIndexPopUp, ".");
					_currCaretIndexPopUp++;
				}
			}
			else
			{
				_currTextBoxPopUp.Text = _currTextBoxPopUp.Text.Insert(_currCaretIndexPopUp, sendChar);
				_currCaretIndexPopUp++;
			}

			// Focus and the caret are restored after each key so the box shows where the next
			// character will go.
			_currTextBoxPopUp.Focus();
			_currTextBoxPopUp.CaretIndex = _currCaretIndexPopUp;
		}

		/// <summary>
		/// Adds an integer counter under key. A non-null maxVal is appended to the title, as in
		/// "Title / 50", and also becomes the Maximum. The control replaces any earlier one stored
		/// under the same key, and its value starts from the last remembered value for that key, or
		/// 0.
		/// </summary>
		private IntegerUpDown setCashCounter(PopUp popUp, string title, int key, int? maxVal)
		{
			if (maxVal != null)
				title = string.Format("{0} / {1}", title, maxVal);
			var dd = popUp.ControlWrapPanel.AddIntegerUpDownBase(title, IntegerUpDownDictionary.CashMove,
				LabelDictionary.CashMove);
			_counters.AddOrUpdate(key, dd, (k, o) => dd);
			dd.Value   = _lastCounter.GetOrAdd(key, 0);
			dd.Maximum = maxVal;
			dd.ValueChanged += (sender, e) =>
			{
				// A cleared field gives a non-int value. It is remembered as 0 so that
				// reCalCounter never sees a missing entry.
				if (e.NewValue is int)
				{
					var nv = (int) e.NewValue;
					_lastCounter.AddOrUpdate(key, nv, (k, o) => nv);
				}
				else
				{
					_lastCounter.AddOrUpdate(key, 0, (k, o) => 0);
				}

				// Every change recalculates the totals in _withdrawalDepositModel from the
				// counters.
				reCalCounter(_withdrawalDepositModel);
			};
			return dd;
		}

		private TextBox setAdditionalInfo(PopUp popUp, string defaultValue)
		{
			var txt = popUp.ControlWrapPanel.AddTextBox(Labels.Info, TextBoxDictionary.CashMove, LabelDictionary.CashMove);
			txt.Text = defaultValue;
			return txt;
		}

		#region invoice

		/// <summary>
		/// Turns the current bill into an invoice. The checks run in order: permission, payments
		/// accepted for an invoice, user confirmation, a default invoice numeration from the
		/// service, then a customer id other than 0. Any failure shows a popup and stops before
		/// closeDocument.
		/// </summary>
		private void btnInvoice_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!UtilityModules.CashPermissionAuth(CashPriviledge.CurrentCashierRefund))
					return;
				var payments = GetPayments(_currBill);
				if (!checkPaymentForInvoice(payments))
				{
					new PopUp(TypePopUp.Warning, Labels.OnlyOneKindOfPaymentForInvoice, this).ShowEx();
					return;
				}

				var p = new PopUp(TypePopUp.YesNO, Labels.ConfirmInvoice, this);
				p.ShowEx();
				if (!p.DialogResult.GetValueOrDefault())
					return;
				var response = _client.EncryptedClient.Post(
					new Common.Service.ServiceModel.Documents.GetDefaultNumerationDefaultRequest(NumerationType.Ivoice,
						true));
				// A null response or a Result that is not true both count as "numeration not
				// found".
				if (response?.Result != true)
				{
					new PopUp(TypePopUp.Error, Labels.NumerationNotFound, this).ShowEx();
					return;
				}

				// The customer is checked only after the service call, so a bill with customer id
				// 0 still triggers the numeration request.
				if (_currBill._custId == 0)
				{
					new PopUp(TypePopUp.Error, Labels.CustomerNotValidForInvoice, this).ShowEx();
					return;
				}

				// The numeration response is handed to closeDocument. The operational popup is
				// closed afterwards, if one exists.
				closeDocument(true, response);
				_operationalPopUp?.Close();
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
			}
		}
		#endregion
	}
}
