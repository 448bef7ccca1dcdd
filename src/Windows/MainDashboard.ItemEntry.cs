/*
 * Builds the editing control for each cash setting and turns keypad input into quantities, amounts
 * and meal-ticket payments, then adds sold items to the current bill. getControl chooses a control
 * from the setting's descriptor attribute and value type, and fills it from the stored string.
 * getQuantityDigit, getValueDigit and getValueDigitTicket read _txtNumDigit, where "*" separates
 * factors, and pass each part through adjDecimalWithoutComma. addItem reads the quantity, calls
 * addItemBase2 once or once per unit to save lines into _currBill.DocLinesModel, then refreshes
 * the lines, the total and the scroll position. These methods share _txtNumDigit, _returnFunction,
 * _withDecimalWithComma, _currBill and _ticketUnitVal.
 */
using AutomaticCashManager;
using Common;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using SymeLor.Db;
using CynerenLabels._Labels;
using StandardHelper;
using StandardHelper.Enum;
using StandardHelper.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Effects;
using VirtualKeyboard.Wpf;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls;
using VisualApplicationFramework.Controls.CustomControl;
using Xceed.Wpf.Toolkit;

namespace SymeLor.Windows
{
    /// <summary>
    /// Logica di interazione per MainDashboard.xaml
    /// </summary>
    public partial class MainDashboard : PageCashAncestral
    {
        #region Common

        /// <summary>
        /// Adds to content a control that edits one setting, preloaded from its stored string, and
        /// returns the input control itself rather than any panel around it. Values that don't
        /// parse fall back to 0, or to the current time for dates. A value type with no matching
        /// branch throws NotImplementedException.
        /// </summary>
        private System.Windows.FrameworkElement getControl(MessageDictonaryManager mdm, System.Windows.FrameworkElement content, KeyValuePair<CashSetting, string> keyValue)
        {
            var name = mdm.GetNameFromEnumValue("CashSetting", keyValue.Key.FirstName());
            var style = LabelDictionary.CashSettingBase;
            var attr = keyValue.Key.GetAttribute<CashSettingDescriptorAttribute>();
            var settingType = attr.SettingType!;

            // The department source is checked before the value type, so this branch is taken
            // whatever SettingType is.
            if (attr.ComboboxSource == "Departments")
            {
                var cmbValue = content.AddCheckComboBox(name, style);
                cmbValue.AddSource(Queries.GetDepartments(), "ID", "Department");

                // The stored value is a comma-separated list of department IDs. For example, "3,7"
                // selects departments 3 and 7, and IDs with no matching item are skipped.
                keyValue.Value.ToArrayable<string>(',').Select(s => Convert.ToInt64(s)).ToList()
                    .ForEach(id =>
                     {
                         var gp = cmbValue.Items.Cast<DepartmentModel>().FirstOrDefault(f => f.ID == id);
                         if (gp != null)
                             cmbValue.SelectedItems.Add(gp);
                     });

                return cmbValue;
            }

            if (settingType! == typeof(string))
            {
                if (attr.FolderBtn)
                {
                    // The text box and the browse button share one panel. The text box is returned
                    // so the caller reads the path from it.
                    var parent = content.AddStackPanel(StackPanelDictionary.WithBtn, false);
                    var txt = parent.AddTextBox(name, TextBoxDictionary.Normal, style);
                    txt.Text = keyValue.Value;

                    var btn = parent.AddButton("", Labels.Folder_Img, ButtonDictionary.ReadCode, ImageDictionary.BigBase,
                        LabelDictionary.Base_WithPaddingLeft);

                    btn.Click += (sender, e) =>
                    {
                        // The dialog is disposed when the handler ends. If the dialog is
                        // cancelled, the text is left as it was.
                        using var dialog = new FolderBrowserDialog();
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            txt.Text = dialog.SelectedPath;
                    };

                    return txt;
                }

                if (attr.FolderBtn)
                {
                    var parent = content.AddStackPanel(StackPanelDictionary.WithBtn, false);
                    var txt = parent.AddTextBox(name, TextBoxDictionary.Normal, style);
                    txt.Text = keyValue.Value;

                    var btn = parent.AddButton("", Labels.File_Img, ButtonDictionary.ReadCode, ImageDictionary.BigBase,
                        LabelDictionary.Base_WithPaddingLeft);

                    btn.Click += (sender, e) =>
                    {
                        using var dialog = new OpenFileDialog();
                        dialog.FilterIndex = 1;
                        dialog.RestoreDirectory = false;
                        // With several files chosen, their full paths are joined with commas into
                        // the text box.
                        dialog.Multiselect = true;
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            txt.Text = string.Join(",", dialog.FileNames);
                    };

                    return txt;
                }

                // The Password flag switches to a masked box for string settings.
                if (attr.Password)
                {
                    var passw = content.AddPasswordBox(name, style);
                    passw.Password = keyValue.Value;
                    return passw;
                }
                else
                {
                    var txt = content.AddTextBox(name, TextBoxDictionary.Normal, style);
                    txt.Text = keyValue.Value;
                    return txt;
                }
            }

            if (settingType! == typeof(long))
            {
                // These two long settings hold price-group IDs, so a combo bound on ID is used. An
                // unparsable value selects 0.
                if (keyValue.Key == CashSetting.DefaultCustomerPricingGroupID)
                {
                    var cmb = content.AddComboBox(name, style);
                    cmb.AddSource(Queries.GetPricesGroups(), "ID", "PriceGroup");
                    if (long.TryParse(keyValue.Value, out var value))
                        cmb.SelectedValue = value;
                    else
                        cmb.SelectedValue = 0;

                    return cmb;
                }
                else if (keyValue.Key == CashSetting.RestaurantTablePriceGroupID)
                {
                    var cmb = content.AddComboBox(name, style);
                    cmb.AddSource(Queries.GetPricesGroups(), "ID", "PriceGroup");
                    if (long.TryParse(keyValue.Value, out var value))
                        cmb.SelectedValue = value;
                    else
                        cmb.SelectedValue = 0;

                    // The restaurant-table price group is shown but cannot be changed here.
                    cmb.IsEnabled = false;

                    return cmb;
                }
                else
                {
                    // Any other long setting goes into an integer up-down, so the parsed value is
                    // cast to int.
                    var num = content.AddIntegerUpDownBase(name, IntegerUpDownDictionary.Normal, style);
                    if (long.TryParse(keyValue.Value, out var value))
                        num.Value = (int)value;
                    else
                        num.Value = 0;

                    return num;
                }
            }

            if (settingType! == typeof(double))
            {
                var num = content.AddDoubleUpDown(name, DoubleUpDownDictionary.Normal, style);
                // The value is shown rounded to two decimals, so "3.14159" displays 3.14. Parsing
                // uses the current culture.
                if (double.TryParse(keyValue.Value, out var value))
                    num.Value = Math.Round(value, 2);
                else
                    num.Value = 0;
                return num;
            }

            if (settingType! == typeof(int))
            {
                var num = content.AddIntegerUpDownBase(name, IntegerUpDownDictionary.Normal, style);
                if (int.TryParse(keyValue.Value, out var value))
                    num.Value = value;
                else
                    num.Value = 0;
                return num;
            }

            // An enum setting is stored as the integer value of its member, and that integer is
            // what gets selected.
            if (attr.SettingType.IsEnum)
            {
                var cmb = content.AddComboBox(name, style);
                cmb.AddSourceEnum(attr.SettingType);
                if (int.TryParse(keyValue.Value, out var value))
                    cmb.SelectedValue = value;
                else
                    cmb.SelectedValue = 0;
                return cmb;
            }

            if (settingType! == typeof(TimeSpan) || settingType! == typeof(TimeSpan?))
            {
                var dt = content.AddCustomTimeSpanUpDown(name, style);
                // A tick count is tried before TimeSpan text. "36000000000" and "01:00:00" both
                // give one hour, but "10" is read as 10 ticks, not 10 days.
                if (long.TryParse(keyValue.Value, out var ltime))
                    dt.Value = ltime;
                else if (TimeSpan.TryParse(keyValue.Value, out var value))
                    dt.Value = value.Ticks;
                else dt.Value = 0;
                return dt;
            }

            if (settingType! == typeof(DateTime) || settingType! == typeof(DateTime?))
            {
                var dt = content.AddDateTimePicker(name, style);
                // Ticks are tried first, then date text. Unparsable text shows the current time,
                // not an empty picker.
                if (long.TryParse(keyValue.Value, out var ltime))
                    dt.Value = new DateTime(ltime);
                else if (DateTime.TryParse(keyValue.Value, out var value))
                    dt.Value = value;
                else dt.Value = DateTime.Now;
                return dt;
            }

            if (settingType! == typeof(bool))
            {
                var chk = content.AddCheckBox(name, LabelDictionary.CashSettingBase, CheckBoxDictionary.Normal);
                // Only "1" checks the box; "true" or any other text leaves it unchecked.
                chk.IsChecked = keyValue.Value == "1";
                return chk;
            }

            if (settingType! == typeof(Guid))
            {
                // A Guid is edited as plain text, with no format check.
                var txt = content.AddTextBox(name, TextBoxDictionary.Normal, style);
                txt.Text = keyValue.Value;
                return txt;
            }

            throw new NotImplementedException($"Key type '{settingType!.Name}' not implemented");
        }

        /// <summary>
        /// When _withDecimalWithComma is false, integer text with no dot is read as cents: "1250"
        /// becomes "12.5". Text with a dot, or any text when the flag is true, comes back trimmed
        /// and otherwise unchanged.
        /// </summary>
        private string adjDecimalWithoutComma(string val)
        {
            var v = val.Trim();
            if (!_withDecimalWithComma && !v.Contains(".") && int.TryParse(v, out var vv))
                v = Math.Round(vv / 100.0, 2).ToString();
            return v;
        }

        /// <summary>
        /// Returns the quantity typed before a trailing "*", for example "3*" gives 3. With no
        /// trailing star and changeQuantity false, the quantity is 1. Returns null if the text
        /// doesn't parse, is 0 or less, or is above 999.
        /// </summary>
        private double? getQuantityDigit(UMs um, bool changeQuantity)
        {
            var strDigit = _txtNumDigit.Text.Trim();
            double dQuantity = 1;
            if ((strDigit != null && strDigit.EndsWith("*")) || changeQuantity)
            {
                strDigit = strDigit.Replace("*", "");
                if (!double.TryParse(strDigit, out dQuantity))
                    return null;

                // Weight units keep three decimals. Other units are floored, so "2.7*" gives 2 and
                // "0.5*" floors to 0, which returns null.
                if (um.GetAttribute<UMsDescriptorAttribute>().IsBalanceWeight)
                    dQuantity = Math.Round(dQuantity, 3);
                else
                    dQuantity = Math.Floor(dQuantity);

                if (dQuantity <= 0)
                    return null;
            }

            if (dQuantity > 999)
                return null;

            // The sign is flipped only after the range checks, so in return mode a typed 3 becomes
            // -3 without failing the positive and 999 checks.
            if (_returnFunction)
                dQuantity = -dQuantity;

            return dQuantity;
        }

        /// <summary>
        /// Reads an amount from the keypad text. A single leading star marks a plain amount, so
        /// "*500" gives 5 in cents mode. Otherwise the parts between stars are multiplied together.
        /// </summary>
        private double? getValueDigit()
        {
            var strDigit = _txtNumDigit.Text.Trim();
            if (strDigit!.Trim().StartsWith("*"))
            {
                // With more than one star the text falls through to the product loop below. There
                // the empty first part leaves the result at 0, so "*5*2" gives 0.
                if (strDigit.Trim().ToCharArray().Where(w => w == '*').Count() == 1)
                    if (double.TryParse(adjDecimalWithoutComma(strDigit.Replace("*", "")), out var val))
                        return val;
            }

            if (strDigit.Contains("*"))
            {
                double ret = 0;

                var strDigits = strDigit.Split('*');

                for (int i = 0; i < strDigits.Length; i++)
                {
                    var d = strDigits[i];

                    // Parts that don't parse are skipped. In cents mode every integer part is
                    // divided by 100, so "2*1.5" gives 0.03, while with _withDecimalWithComma true
                    // it gives 3.
                    if (double.TryParse(adjDecimalWithoutComma(d), out var val))
                    {
                        if (i == 0)
                            ret = val;
                        else ret *= val;
                    }
                }

                return ret;
            }
            else
            {
                // Without a star the whole text is the amount; unparsable text returns null.
                if (double.TryParse(adjDecimalWithoutComma(strDigit), out var val))
                    return val;
            }

            return null;
        }

        /// <summary>
        /// The ceiling for meal-ticket payment is the smallest of three values: a percentage of the
        /// bill total, the sum of eligible line totals, and total. For example, with 50% of a 40
        /// bill (20), eligible lines worth 30 and total 40, the result is 20. A total of 0 or less
        /// returns 0.
        /// </summary>
        private double getMaximumValuePayedWithTickets(double total)
        {
            if (total <= 0) return 0;

            // The setting is a comma-separated list of department IDs. If it is missing, the array
            // is empty and no department is excluded.
            var departmentToExclude = GlobalPropertyCash.Instance().GetSetting<string>(CashSetting.TicketRestaurantExcludedDepartmentPerc)?
                .ToArrayable<string>(',')?.Select(ss => (long?)long.Parse(ss))?.ToArray() ?? new long?[0];

            var ticketRestaurantPerc = GlobalPropertyCash.Instance().GetSetting<double>(CashSetting.TicketRestaurantPerc);
            var excludePromo = GlobalPropertyCash.Instance().GetSetting<bool>(CashSetting.TicketRestaurantExcludePromotions);

            var maxByTicketRestaurantPerc = Math.Round((ticketRestaurantPerc / 100.0) * _currBill.Total, 2);
            var maxByDepartmentAndPromo = 0.0;

            // When promotions are excluded, only lines with no unit discount, or lines that are
            // card discounts, count as eligible.
            _currBill.DocLinesModel.Where(w =>
                        !departmentToExclude.Contains(w.ItemDepartmentId) &&
                        (excludePromo ? (w.DiscountUnitPrice == null || w.DiscountUnitPrice == 0 || isCardDiscountLine(w)) : true))
                        .ToList()
                        .ForEach(f =>
                        {
                            // Each eligible line is rounded to cents before it is added to the
                            // sum.
                            maxByDepartmentAndPromo += Math.Round(f.TotalLineVat, 2);
                        });

            return Math.Min(Math.Min(maxByDepartmentAndPromo, maxByTicketRestaurantPerc), total);
        }

        /// <summary>
        /// Works out how much is paid with meal tickets, limited to the smaller of the ticket
        /// ceiling and preTotal. _ticketUnitVal is cleared first and set again only when a ticket
        /// face value is read.
        /// </summary>
        private double? getValueDigitTicket(double preTotal)
        {
            _ticketUnitVal = null;
            var total = Math.Min(getMaximumValuePayedWithTickets(_currBill.Total), preTotal);

            var strDigit = _txtNumDigit.Text.Trim();
            if (strDigit!.Trim().StartsWith("*"))
            {
                if (strDigit.Trim().ToCharArray().Where(w => w == '*').Count() == 1)
                {
                    if (double.TryParse(adjDecimalWithoutComma(strDigit.Replace("*", "")), out var val))
                    {
                        // "*X" gives the face value of one ticket, and as many whole tickets as
                        // fit are used. With a limit of 20 and X of 7, that is floor(2.857) = 2
                        // tickets, or 14. A TicketRestaurantMaxPayed of 1 (any value above 0 caps
                        // the count) lowers it to 7.
                        var num = Math.Floor(total / val).ToInt();
                        var maxPriceTick = GlobalPropertyCash.Instance().GetSetting<int>(CashSetting.TicketRestaurantMaxPayed);
                        _ticketUnitVal = val;
                        if (maxPriceTick > 0 && num > maxPriceTick)
                            return maxPriceTick * val;
                        else
                            return num * val;
                    }

                    return null;
                }
            }

            if (strDigit.Contains("*"))
            {
                double ret = 0;

                var strDigits = strDigit.Split('*');

                for (int i = 0; i < strDigits.Length; i++)
                {
                    var d = strDigits[i];

                    if (double.TryParse(adjDecimalWithoutComma(d), out var val))
                    {
                        if (i == 0)
                        {
                            // The first factor is kept as the ticket unit value, so "7*3" in comma
                            // mode records 7 and pays 21.
                            _ticketUnitVal = val;
                            ret = val;
                        }
                        else ret *= val;
                    }
                }

                // Going over the limit shows a popup and returns null instead of clamping the
                // amount.
                if (ret > total)
                {
                    new PopUp(TypePopUp.Exclamation, Labels.MaximumAmountExceeded).ShowEx();
                    return null;
                }

                return Math.Min(ret, total); ;
            }
            else
            {
                if (double.TryParse(adjDecimalWithoutComma(strDigit), out var val))
                {
                    // A plain amount over the limit is also rejected with a popup rather than
                    // reduced.
                    if (val > total)
                    {
                        new PopUp(TypePopUp.Exclamation, Labels.MaximumAmountExceeded).ShowEx();
                        return null;
                    }

                    return Math.Min(val, total);
                }
            }

            return null;
        }

        /// <summary>
        /// Calls addItemBase, passing isLast before isExternalWeight and a missing
        /// priceForItemValue as 0. Each returned line is saved into the bill and marked changed.
        /// error is overwritten on every call, and becomes true when no lines come back.
        /// checkTrigger is updated only by lines with no percent discount or by card-discount
        /// lines; otherwise it keeps the value it came in with.
        /// </summary>
        private List<DocumentLinesModel> addItemBase2(double quantity, ItemCashModel itemCashModel, ItemVariantSelectedModel selectedVariant, string code, double? pricePlu, double? quantityPlu, bool isBag, bool isExternalWeight, bool isLast, double? priceForItemValue, ref bool checkTrigger, ref bool error, long? reternedLineId = null)
        {
            var lines = addItemBase(quantity, itemCashModel, selectedVariant, code, pricePlu, quantityPlu, isBag, isLast, isExternalWeight, priceForItemValue ?? 0.0, reternedLineId);

            if (lines == null || !lines.Any())
                error = true;
            else
            {
                error = false;
                foreach (var line in lines!)
                {
                    _currBill.DocLinesModel.Add(saveDocumentLine(line));
                    line.DataChanged();

                    if (line._priceDiscountPerc == null || isCardDiscountLine(line))
                        checkTrigger = itemTriggerToCheck(itemCashModel, selectedVariant, isExternalWeight);
                }
            }

            return lines;
        }

        /// <summary>
        /// Adds one scanned or chosen item to the bill using the keypad quantity, then refreshes
        /// the display and gives sound or alert feedback.
        /// </summary>
        private void addItem(ItemCashModel itemCashModel, ItemVariantSelectedModel selectedVariant, string code, double? pricePlu = null, double? quantityPlu = null, bool isBag = false, bool isExternalWeight = false, long? reternedLineId = null)
        {
            // The operator cancelled the variant choice: nothing is sold.
            if (selectedVariant != null && !selectedVariant.Result)
                return;

            // Any pending ticket state is reset and code-reading mode is cleared before the sale.
            resetTicket();

            _funcReadCode = false;

            // A null quantity, from bad text or a value above 999, falls back to 1. A negative
            // return quantity never enters the per-unit loop, because it is not above 1.
            var quantity = getQuantityDigit(itemCashModel.UM, false) ?? 1;

            bool error = false;
            bool checkTrigger = true;

            // For items other than bags with a whole quantity above 1, units are added one at a time so
            // that triggers are checked for each unit. Once a trigger check returns false, the
            // rest goes in as a single line. Example: with quantity 5 and a stop after the second
            // unit, the last line holds 3.
            if (!isBag && quantity > 1 && quantity % 1 == 0) //metodico per tutti gli articoli, quando superiore di 1
            {
                for (int i = 1; i <= quantity; i++)
                {
                    // Only the final unit is passed isLast true.
                    addItemBase2(1, itemCashModel, selectedVariant, code, pricePlu, quantityPlu, isBag, isExternalWeight, i == quantity, null, ref checkTrigger, ref error, reternedLineId);
                    if (!checkTrigger && i < quantity)
                    {
                        var rest = quantity - i;
                        addItemBase2(rest, itemCashModel, selectedVariant, code, pricePlu, quantityPlu, isBag, isExternalWeight, true, null, ref checkTrigger, ref error, reternedLineId);
                        break;
                    }
                }
            }
            else //veloce per articoli che non hanno bisogno di metodico
            {
                addItemBase2(quantity, itemCashModel, selectedVariant, code, pricePlu, quantityPlu, isBag, isExternalWeight, true, null, ref checkTrigger, ref error, reternedLineId);
            }

            // The display refreshes after every line is added. Because error holds only the result
            // of the last addItemBase2 call, the sound or the alert reflects that call alone.
            showBillLines(false);

            updateTotal(true);
            scrollToBottomTicket();

            if (!error)
            {
                playAckSound();
            }
            else alert(Labels.ItemNotValid, true);
        }

        #endregion Common
    }
}
