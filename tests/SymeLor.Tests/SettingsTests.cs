using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Common.GlobalProperties;
using Common.Model;
using DbCashManager;
using Common.Helper.Extention;
using SymeLor.Db;
using StandardHelper.Enum;
using Xunit;

namespace SymeLor.Tests
{
    public class SettingsTests
    {
        public SettingsTests()
        {
            TestDatabase.Create();
        }

        [Fact]
        public void InitSeedsEveryKeyWithItsDefault()
        {
            var stored = Queries.GetSettings();

            // Each key of the enum is stored with the default from its descriptor attribute.
            foreach (CashSetting setting in Enum.GetValues(typeof(CashSetting)))
                Assert.Equal(setting.GetAttribute<CashSettingDescriptorAttribute>().DefaultValue, stored[setting]);
            // After Init, the in-memory settings must match the table.
            Assert.Equal(stored, GlobalPropertyCash.Instance().CashSettings);
        }

        [Fact]
        public void InitKeepsStoredValues()
        {
            Queries.SetSetting(CashSetting.ListenHttpPort, "9000");

            // Running Init again must not overwrite a value that is already stored.
            Queries.Init();

            Assert.Equal("9000", Queries.GetSettings()[CashSetting.ListenHttpPort]);
        }

        [Fact]
        public void SetSettingsAndSetSettingAreReadBackWithTheirTypes()
        {
            Queries.SetSettings(new Dictionary<CashSetting, string>
            {
                { CashSetting.WithCashDrawerRt, "1" },
                { CashSetting.Rt, ((int)CashRtModel.Epson).ToString() },
                { CashSetting.CRt, "COM3" }
            });
            // SetSetting runs after SetSettings, and GetSetting must see both.
            Queries.SetSetting(CashSetting.BaudRateRt, "19200");

            var cash = GlobalPropertyCash.Instance();
            Assert.True(cash.GetSetting<bool>(CashSetting.WithCashDrawerRt));
            // The enum is stored as its integer, written as text.
            Assert.Equal(CashRtModel.Epson, cash.GetSetting<CashRtModel>(CashSetting.Rt));
            Assert.Equal("COM3", cash.GetSetting<string>(CashSetting.CRt));
            Assert.Equal(19200, cash.GetSetting<int>(CashSetting.BaudRateRt));
            Assert.Equal("19200", Queries.GetSettings()[CashSetting.BaudRateRt]);
        }

        [Fact]
        public void NumbersAreReadAsTheSettingsScreenWritesThem()
        {
            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("it-IT");
                // Under it-IT this writes "12,5", so the read must parse with the same culture.
                Queries.SetSetting(CashSetting.TicketRestaurantPerc, 12.5.ToString());
                // 4000000000 is above the int maximum, so it fits only when read as a long.
                Queries.SetSetting(CashSetting.MachineCode, "4000000000");

                Assert.Equal(12.5, GlobalPropertyCash.Instance().GetSetting<double>(CashSetting.TicketRestaurantPerc));
                Assert.Equal(4000000000L, GlobalPropertyCash.Instance().GetSetting<long>(CashSetting.MachineCode));
            }
            finally
            {
                // The culture is restored so it does not leak into other tests.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TheSettingsScreenChoosesAmongTheDepartmentsAndPriceGroups()
        {
            TestDatabase.Add(new Departments { ID = 1, Department = "Pane", DepartmentId = 3 }, new PriceGroups { ID = 2, PriceGroup = "Soci" });

            var department = Queries.GetDepartments().Single();
            // DepartmentID comes from the DepartmentId column (3), not from the row ID (1).
            Assert.Equal(3, department.DepartmentID);
            Assert.False(department.EnabledTicket);
            Assert.Equal("Soci", Queries.GetPricesGroups().Cast<PriceGroupsModel>().Single(g => g.ID == 2).PriceGroup);
        }
    }
}
