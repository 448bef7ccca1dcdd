/*
 * Connects the fiscal printer's status and error events to the screen, builds the automatic cash
 * drawer from settings, and runs the settings popup. Printer events arrive off the UI thread, so
 * they are handed to the Dispatcher before popups are shown or setBusy is called. setBusy is the
 * single place that changes the shared _busy flag and sends the matching command to the scanner.
 * drawSettings resets _settings, createBody fills it with one editor control per setting, and on
 * confirmation saveSettings reads each control back. Each value is turned into a string by
 * SettedValue and written with Db.Queries.SetSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AutomaticCashManager;
using AutomaticCashManager.Glory;
using CashRt;
using Common;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Internal;
using SymeLor.Classes;
using StandardHelper.Enum;
using StandardHelper.ExceptionH;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using Xceed.Wpf.Toolkit;

namespace SymeLor.Windows;

public partial class MainDashboard : PageCashAncestral
{
	/// <summary>
	/// Branches are tested in order and the first flag found in newState wins, so one popup is
	/// shown per change even when several flags are set. Error states set busy, near-end paper only
	/// warns, and no matching flag clears busy.
	/// </summary>
	private void cashRt_OnStatusChanged(object sender, RtState oldState, RtState newState)
	{
		// Task.Run lets the event source return at once; Dispatcher.Invoke then runs the UI work
		// on the window's thread. If Dispatcher is null, the update is silently skipped.
		Task.Run(delegate
		{
			base.Dispatcher?.Invoke(delegate
			{
				if (newState.HasFlag(RtState.Cocoa))
				{
					setBusy(busy: true);
					// The same label is sent to the printer's own display and, on the next line,
					// shown in an on-screen popup.
					_cashRt.SendToDisplay(CynerenLabels._Labels.Labels.RtCoverOpenError, " ", CynerenLabels._Labels.Labels.RtCoverOpenError, " ");
					new PopUp(TypePopUp.Error, CynerenLabels._Labels.Labels.RtCoverOpenError, this, TextBlockDictionary.Default, LabelDictionary.PopUpBig, WindowsDictionary.CwmUr1).ShowEx();
				}
				else if (newState.HasFlag(RtState.Carta))
				{
					setBusy(busy: true);
					_cashRt.SendToDisplay(CynerenLabels._Labels.Labels.RtEndPaper, " ", CynerenLabels._Labels.Labels.RtEndPaper, " ");
					new PopUp(TypePopUp.Error, CynerenLabels._Labels.Labels.RtEndPaper, this, TextBlockDictionary.Default, LabelDictionary.PopUpBig, WindowsDictionary.CwmUr1).ShowEx();
				}
				else if (newState.HasFlag(RtState.FinCarta))
				{
					// Near-end paper leaves the busy state as it was and uses an Alert popup, so
					// sales can go on while the operator is warned.
					_cashRt.SendToDisplay(CynerenLabels._Labels.Labels.RtNearEndPaper, " ", CynerenLabels._Labels.Labels.RtNearEndPaper, " ");
					new PopUp(TypePopUp.Alert, CynerenLabels._Labels.Labels.RtNearEndPaper, this, TextBlockDictionary.Default, LabelDictionary.PopUpBig, WindowsDictionary.CwmUr1).ShowEx();
				}
				else if (newState.HasFlag(RtState.Cocoa))
				{
					setBusy(busy: true);
					_cashRt.SendToDisplay(CynerenLabels._Labels.Labels.RtCoverOpenError, " ", CynerenLabels._Labels.Labels.RtCoverOpenError, " ");
					new PopUp(TypePopUp.Error, CynerenLabels._Labels.Labels.RtCoverOpenError, this, TextBlockDictionary.Default, LabelDictionary.PopUpBig, WindowsDictionary.CwmUr1).ShowEx();
				}
				else if (newState.HasFlag(RtState.Taglio))
				{
					setBusy(busy: true);
					_cashRt.SendToDisplay(CynerenLabels._Labels.Labels.RtCutterIsBroken, " ", CynerenLabels._Labels.Labels.RtCutterIsBroken, " ");
					new PopUp(TypePopUp.Error, CynerenLabels._Labels.Labels.RtCutterIsBroken, this, TextBlockDictionary.Default, LabelDictionary.PopUpBig, WindowsDictionary.CwmUr1).ShowEx();
				}
				else if (newState.HasFlag(RtState.ErGenerico))
				{
					setBusy(busy: true);
					_cashRt.SendToDisplay(CynerenLabels._Labels.Labels.RtGenericEr, " ", CynerenLabels._Labels.Labels.RtGenericEr, " ");
					new PopUp(TypePopUp.Error, CynerenLabels._Labels.Labels.RtGenericEr, this, TextBlockDictionary.Default, LabelDictionary.PopUpBig, WindowsDictionary.CwmUr1).ShowEx();
				}
				else
				{
					// Only a state with none of the checked flags re-enables work, which also
					// sends HolterOff to the scanner.
					setBusy(busy: false);
				}
			});
		});
	}

	/// <summary>
	/// Shows the printer's raw error text after a fixed prefix; unlike status changes, it does not
	/// touch the busy state.
	/// </summary>
	private void cashRt_OnCommandError(object sender, string error)
	{
		Task.Run(delegate
		{
			base.Dispatcher?.Invoke(delegate
			{
				new PopUp(TypePopUp.Error, "Cash error message: " + error, this, TextBlockDictionary.Default, LabelDictionary.PopUpBig, WindowsDictionary.CwmUr1).ShowEx();
			});
		});
	}

	/// <summary>
	/// Returns null when the drawer is disabled or its type matches no case, so callers must check
	/// for null. Each type reads a different set of DrawerPath settings.
	/// </summary>
	private IAutomaticCash initAutomaticDrawer()
	{
		GlobalPropertyCash globalPropertyCash = GlobalPropertyCash.Instance();
		if (!globalPropertyCash.GetSetting<bool>(CashSetting.DrawerIsActive))
		{
			return null;
		}
		IAutomaticCash result = null;
		switch (globalPropertyCash.GetSetting<AutomaticDrownerType>(CashSetting.AutomaticDrawerType))
		{
		case AutomaticDrownerType.VneCastelli:
		{
			string drawerPath1 = globalPropertyCash.GetSetting<string>(CashSetting.DrawerPath1);
			string drawerPath2 = globalPropertyCash.GetSetting<string>(CashSetting.DrawerPath2);
			// Vne is the only drawer that also receives the logged-in cash user's username.
			result = new Vne(drawerPath1, drawerPath2, GlobalPropertyCash.Instance().CashUser.Username);
			break;
		}
		case AutomaticDrownerType.Ditron:
		{
			string drawerPath1 = globalPropertyCash.GetSetting<string>(CashSetting.DrawerPath1);
			string drawerPath2 = globalPropertyCash.GetSetting<string>(CashSetting.DrawerPath2);
			string drawerPath3 = globalPropertyCash.GetSetting<string>(CashSetting.DrawerPath3);
			result = new Ditron(drawerPath1, drawerPath2, drawerPath3);
			break;
		}
		case AutomaticDrownerType.Cashmatic:
		{
			string drawerPath1 = globalPropertyCash.GetSetting<string>(CashSetting.DrawerPath1);
			string drawerPath2 = globalPropertyCash.GetSetting<string>(CashSetting.DrawerPath2);
			string drawerPath3 = globalPropertyCash.GetSetting<string>(CashSetting.DrawerPath3);
			result = new Cashmatic(drawerPath1, drawerPath2, drawerPath3);
			// Cashmatic is the only type whose Init is called here; the other drawers are returned
			// without it.
			result.Init();
			break;
		}
		case AutomaticDrownerType.Glory:
			// DrawerPath1 supplies only the host part of the service URL. DrawerPath5 is read as
			// an int, while DrawerPath2, 3 and 4 are read as strings. Glory comes from the
			// controller's Instance accessor rather than a constructor.
			result = GloryController.Instance("http://" + globalPropertyCash.GetSetting<string>(CashSetting.DrawerPath1) + "/axis2/services/BrueBoxService", globalPropertyCash.GetSetting<string>(CashSetting.DrawerPath4), globalPropertyCash.GetSetting<int>(CashSetting.DrawerPath5), globalPropertyCash.GetSetting<string>(CashSetting.DrawerPath2), globalPropertyCash.GetSetting<string>(CashSetting.DrawerPath3));
			break;
		}
		return result;
	}

	/// <summary>
	/// Runs after initAutomaticDrawer on the start-up thread. An active drawer that could not be
	/// made is logged and shown, as initRT does for the fiscal printer.
	/// </summary>
	private void postinitAutomaticDrawer()
	{
		// Both conditions are needed: a null _iAutoCash is expected and silent when the drawer is
		// disabled.
		if (_iAutoCash == null && GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.DrawerIsActive))
		{
			Logger.Error("Automatic drawer not initializable.");
			base.Dispatcher?.Invoke(delegate
			{
				_waitPopUp?.Close();
				new PopUp(TypePopUp.ErrorPopUp, CynerenLabels._Labels.Labels.CashOperationError, null, TextBlockDictionary.TextBlock, LabelDictionary.WaitPopup, WindowsDictionary.PopUp).ShowEx();
			});
		}
	}

	private void deInitAutomaticDrawer()
	{
	}

	/// <summary>
	/// _busy is updated even when no scanner is attached; the scanner only gets HolterShort while
	/// busy and HolterOff when work is allowed again.
	/// </summary>
	private void setBusy(bool busy)
	{
		if (_scanner != null)
		{
			if (busy)
			{
				_scanner.SendCommand(SerialReader.CommandToSend.HolterShort);
			}
			else
			{
				_scanner.SendCommand(SerialReader.CommandToSend.HolterOff);
			}
		}
		_busy = busy;
	}

	private void updateBalance()
	{
		// Each refresh replaces the cached field with a fresh database result; nothing is merged.
		_balances = Db.Queries.GetBalances();
	}

	private void updateDepartments()
	{
		_departments = Db.Queries.GetDepartments();
	}

	private void updateItemTriggerValue()
	{
		_itemTriggedValue = Db.Queries.GetItemTriggerValue();
	}

	/// <summary>
	/// Any exception here is only logged; unlike saveSettings, no popup tells the user.
	/// </summary>
	private void drawSettings()
	{
		try
		{
			// _settings is rebuilt on every opening so that saveSettings reads only the controls
			// of this popup.
			_settings = new Dictionary<CashSetting, FrameworkElement>();
			_selectAccPopUp = new PopUp(TypePopUp.Settings, CynerenLabels._Labels.Labels.Settings, this, TextBlockDictionary.pupWrapPn, LabelDictionary.PopUpBig, WindowsDictionary.CwmUr1);
			_selectAccPopUp.MainBorder.Style = CiD.GetStyle(BorderDictionary.Popupbackground.ToString());
			_selectAccPopUp.ControlWrapPanel.Orientation = Orientation.Horizontal;
			_selectAccPopUp.ControlWrapPanel.Margin = new Thickness(0.0, -10.0, -15.0, -10.0);
			createBody(GlobalPropertyCash.Instance().CashSettings, _selectAccPopUp.ControlWrapPanel);
			ResizedView.UpdatePopUp(_selectAccPopUp);
			_selectAccPopUp.ShowEx();
			// A null or false DialogResult closes without saving.
			if (_selectAccPopUp.DialogResult.GetValueOrDefault())
			{
				saveSettings();
				// The log level is applied at once, while the popup that follows asks for a
				// restart for the other settings.
				Logger.SetLogLevel(GlobalPropertyCash.Instance().GetSetting<LoggerLevel>(CashSetting.LoggerLevel), loging: false);
				new PopUp(TypePopUp.Information, CynerenLabels._Labels.Labels.RestartAppForApplied, this, TextBlockDictionary.Default, LabelDictionary.PopUpBig, WindowsDictionary.CwmUr1).ShowEx();
			}
		}
		catch (Exception e)
		{
			Logger.Error(e, (int)LogCodes.ExceptionRaised);
		}
	}

	/// <summary>
	/// Each control type is read in its own way and formatted by SettedValue. A null CheckBox state
	/// counts as false and is saved as "0". Controls of unmatched types add no entry, so those
	/// settings are not written. On any exception the failure popup is shown and the method returns
	/// before the success popup.
	/// </summary>
	private void saveSettings()
	{
		try
		{
			Dictionary<CashSetting, string> dictionary = new Dictionary<CashSetting, string>();
			foreach (KeyValuePair<CashSetting, FrameworkElement> setting in _settings)
			{
				CashSettingDescriptorAttribute attribute = setting.Key.GetAttribute<CashSettingDescriptorAttribute>();
				if (setting.Value is TextBox textBox)
				{
					dictionary.Add(setting.Key, SettedValue(setting.Key, textBox.Text));
					continue;
				}
				if (setting.Value is PasswordBox passwordBox)
				{
					dictionary.Add(setting.Key, SettedValue(setting.Key, passwordBox.Password));
					continue;
				}
				if (setting.Value is IntegerUpDown integerUpDown)
				{
					dictionary.Add(setting.Key, SettedValue(setting.Key, integerUpDown.Value));
					continue;
				}
				if (setting.Value is DoubleUpDown doubleUpDown)
				{
					dictionary.Add(setting.Key, SettedValue(setting.Key, doubleUpDown.Value));
					continue;
				}
				if (setting.Value is ComboBox comboBox)
				{
					// With no selection the setting is saved as an empty string rather than left
					// out.
					if (comboBox.SelectedValue == null)
					{
						dictionary.Add(setting.Key, SettedValue(setting.Key, ""));
						continue;
					}
					// int is tried before long, so a value such as 42 is stored through the int
					// path. A value that parses as neither adds no entry.
					if (int.TryParse(comboBox.SelectedValue.ToString(), out var intValue))
					{
						dictionary.Add(setting.Key, SettedValue(setting.Key, intValue));
					}
					else if (long.TryParse(comboBox.SelectedValue.ToString(), out var longValue))
					{
						dictionary.Add(setting.Key, SettedValue(setting.Key, longValue));
					}
					continue;
				}
				if (setting.Value is CheckBox checkBox)
				{
					dictionary.Add(setting.Key, SettedValue(setting.Key, checkBox.IsChecked.GetValueOrDefault()));
					continue;
				}
				if (setting.Value is CustomTimeSpanUpDown customTimeSpanUpDown)
				{
					dictionary.Add(setting.Key, SettedValue(setting.Key, customTimeSpanUpDown.Value.GetValueOrDefault()));
					continue;
				}
				if (setting.Value is DateTimePicker dateTimePicker)
				{
					// An empty date saves as an empty string.
					dictionary.Add(setting.Key, SettedValue(setting.Key, dateTimePicker.Value));
					continue;
				}
				if (setting.Value is CheckComboBox checkComboBox && attribute.ComboboxSource == "Departments")
				{
					// Only a department multi-select is handled: the selected IDs are joined with
					// commas, e.g. IDs 3 and 7 give "3,7".
					dictionary.Add(setting.Key, SettedValue(setting.Key, checkComboBox.SelectedItems.Cast<DepartmentModel>().Select((DepartmentModel s) => s.ID).ToStringable(',')));
				}
			}
			Db.Queries.SetSettings(dictionary);
			// The cash name label is refreshed from the global settings after the write.
			LblCashName.Content = GlobalPropertyCash.Instance().GetSetting<string>(CashSetting.CashName);
		}
		catch (Exception e)
		{
			Logger.Error(e, (int)LogCodes.ExceptionRaised);
			new PopUp(TypePopUp.Error, CynerenLabels._Labels.Labels.SaveFailed, null, TextBlockDictionary.pupWrapPn, LabelDictionary.PopUpBig, WindowsDictionary.CwmUr1).ShowEx();
			return;
		}
		new PopUp(TypePopUp.Information, CynerenLabels._Labels.Labels.SaveSuccess, null, TextBlockDictionary.pupWrapPn, LabelDictionary.PopUpBig, WindowsDictionary.CwmUr1).ShowEx();
	}

	/// <summary>
	/// Builds one tab per SettingContext value except Hidden and places each setting in the tab
	/// matching its attribute's context. Settings without the descriptor attribute get no control
	/// and so are never saved. Since each setting has one context, each key is added to _settings
	/// once.
	/// </summary>
	private void createBody(IDictionary<CashSetting, string> settings, FrameworkElement body)
	{
		MessageDictonaryManager instance = MessageDictonaryManager.Instance();
		TabControl tabControl = CiD.AddTabControl(body);
		tabControl.Height = 500.0;
		tabControl.Width = 750.0;
		foreach (KeyValue item in CiD.GetSourceEnum(typeof(SettingContext)))
		{
			if (item.Value == (int)SettingContext.Hidden)
			{
				continue;
			}
			TabItem tabItem = CiD.AddTabItem(tabControl, item.Display);
			// The settings dictionary is scanned again for every tab, and only the settings for
			// this context are taken.
			ResizedView.AddElementFont(tabItem, StandardHelper.Enum.FontSize.Small, update: true);
			WrapPanel panel = CiD.AddWrapPanel(tabItem);
			foreach (KeyValuePair<CashSetting, string> setting in settings)
			{
				CashSettingDescriptorAttribute attribute = setting.Key.GetAttribute<CashSettingDescriptorAttribute>();
				if (attribute != null)
				{
					if (item.Value == (int)attribute.SettingContext)
					{
						_settings.Add(setting.Key, getControl(instance, panel, setting));
					}
				}
			}
		}
	}

	/// <summary>
	/// Turns a setting value into the string form used for storage. null gives "". Strings and
	/// numbers use ToString, so a double follows the current culture. TimeSpan and DateTime are
	/// stored as ticks, e.g. one minute gives "600000000". A bool gives "1" or "0". Any other type
	/// falls back to ToString.
	/// </summary>
	public static string SettedValue(CashSetting cashSetting, object value)
	{
		if (value == null)
		{
			return string.Empty;
		}
		if (value.GetType() == typeof(string))
		{
			return value.ToString();
		}
		if (value.GetType() == typeof(long))
		{
			return value.ToString();
		}
		if (value.GetType() == typeof(double))
		{
			return value.ToString();
		}
		if (value.GetType() == typeof(int))
		{
			return value.ToString();
		}
		// A boxed nullable with a value has the type of its underlying value, so a TimeSpan? or
		// DateTime? coming from a picker is matched by the plain TimeSpan or DateTime test.
		if (value.GetType() == typeof(TimeSpan))
		{
			if (!(value is TimeSpan timeSpan))
			{
				return 0L.ToString();
			}
			return timeSpan.Ticks.ToString();
		}
		if (value.GetType() == typeof(TimeSpan?))
		{
			if (!(value is TimeSpan timeSpan2))
			{
				return 0L.ToString();
			}
			return timeSpan2.Ticks.ToString();
		}
		if (value.GetType() == typeof(DateTime))
		{
			if (!(value is DateTime dateTime))
			{
				return 0L.ToString();
			}
			return dateTime.Ticks.ToString();
		}
		if (value.GetType() == typeof(DateTime?))
		{
			if (!(value is DateTime dateTime2))
			{
				return 0L.ToString();
			}
			return dateTime2.Ticks.ToString();
		}
		// Only a false bool gives "0"; true gives "1".
		if (value.GetType() == typeof(bool))
		{
			if (value is bool flag && !flag)
			{
				return "0";
			}
			return "1";
		}
		return value.ToString();
	}
}
