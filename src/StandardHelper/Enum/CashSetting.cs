namespace StandardHelper.Enum
{
    /// <summary>
    /// Keys of the till's Settings table (SettingKey is the member's value). Every member carries
    /// its descriptor: Queries.Init seeds missing keys with its DefaultValue. Booleans are stored
    /// as "1"/"0", enums as their number and dates as ticks.
    /// </summary>
    public enum CashSetting
    {
        /// <summary>
        /// Members without an explicit value are numbered from 0 in order, and that number is the
        /// SettingKey: Rt is 0 and BaudRateRt is 2. Inserting or removing a member here moves every
        /// later key away from the rows already stored, so add new keys right after
        /// AuthTokenSecret.
        /// </summary>
        [CashSettingDescriptor("0", typeof(CashRtModel), SettingContext.Peripherals)]
        Rt,
        [CashSettingDescriptor("", typeof(string), SettingContext.Peripherals)]
        CRt,
        [CashSettingDescriptor("9600", typeof(int), SettingContext.Peripherals)]
        BaudRateRt,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Peripherals)]
        WithCashDrawerRt,
        [CashSettingDescriptor("0", typeof(PrinterModel), SettingContext.Printer)]
        PrinterModel,
        [CashSettingDescriptor("0", typeof(PrinterConnectionType), SettingContext.Printer)]
        PrinterConnectionType,
        [CashSettingDescriptor("", typeof(string), SettingContext.Printer)]
        PrinterPathUsb,
        [CashSettingDescriptor("", typeof(string), SettingContext.Printer)]
        PrinterPathLan,
        [CashSettingDescriptor("9100", typeof(int), SettingContext.Printer)]
        PrinterPathPort,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Printer)]
        PrinterPrintLayout,
        [CashSettingDescriptor("", typeof(string), SettingContext.Printer)]
        PrinterCaption,
        [CashSettingDescriptor("0", typeof(int), SettingContext.Hidden)]
        PrinterTicketNo,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Printer)]
        ElectronicReceiptActive,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Payments)]
        PosEnabled,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Payments)]
        PosReceiptEnabled,
        [CashSettingDescriptor("0", typeof(PosType), SettingContext.Payments)]
        PosType,
        [CashSettingDescriptor("", typeof(string), SettingContext.Payments)]
        PosIp,
        [CashSettingDescriptor("0", typeof(int), SettingContext.Payments)]
        PosPort,
        [CashSettingDescriptor("", typeof(string), SettingContext.Payments)]
        TerminalCode,
        [CashSettingDescriptor("", typeof(string), SettingContext.Payments)]
        PosMerchant,
        [CashSettingDescriptor("60", typeof(int), SettingContext.Payments)]
        PosWaitResponse,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Payments)]
        BankitEnabled,
        [CashSettingDescriptor("0", typeof(PosType), SettingContext.Payments)]
        PosReceiptType,
        [CashSettingDescriptor("", typeof(string), SettingContext.Payments)]
        PosReceiptIp,
        [CashSettingDescriptor("0", typeof(int), SettingContext.Payments)]
        PosReceiptPort,
        [CashSettingDescriptor("", typeof(string), SettingContext.Payments)]
        PosReceiptSerialNumber,
        [CashSettingDescriptor("", typeof(string), SettingContext.Payments)]
        PosReceiptMerchant,
        [CashSettingDescriptor("60", typeof(int), SettingContext.Payments)]
        PosReceiptWaitResponse,
        [CashSettingDescriptor("0", typeof(int), SettingContext.Payments)]
        gdo_pay_port,
        [CashSettingDescriptor("", typeof(string), SettingContext.Payments)]
        gdo_padscript_masterpos,
        [CashSettingDescriptor("0", typeof(int), SettingContext.Payments)]
        GdoPaySrv_TerminalId,
        [CashSettingDescriptor("", typeof(string), SettingContext.Payments)]
        GdoPaySrv_ApiBaseUrl,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Peripherals)]
        DrawerIsActive,
        [CashSettingDescriptor("0", typeof(AutomaticDrownerType), SettingContext.Peripherals)]
        AutomaticDrawerType,
        [CashSettingDescriptor("", typeof(string), SettingContext.Peripherals)]
        DrawerPath1,
        [CashSettingDescriptor("", typeof(string), SettingContext.Peripherals)]
        DrawerPath2,
        [CashSettingDescriptor("", typeof(string), SettingContext.Peripherals)]
        DrawerPath3,
        [CashSettingDescriptor("", typeof(string), SettingContext.Peripherals)]
        DrawerPath4,
        [CashSettingDescriptor("0", typeof(int), SettingContext.Peripherals)]
        DrawerPath5,
        /// <summary>
        /// Kept as text and parsed as a double; "0" reads the same under any culture's separator.
        /// </summary>
        [CashSettingDescriptor("0", typeof(double), SettingContext.General)]
        CashFound,
        [CashSettingDescriptor("", typeof(string), SettingContext.General)]
        Cash_LimitValue,
        [CashSettingDescriptor("0", typeof(ScannerModel), SettingContext.Peripherals)]
        ScannerModel,
        [CashSettingDescriptor("", typeof(string), SettingContext.Peripherals)]
        ScannerSerialPort,
        [CashSettingDescriptor("9600", typeof(int), SettingContext.Peripherals)]
        ScannerSerialBaudRate,
        [CashSettingDescriptor("0", typeof(Parity), SettingContext.Peripherals)]
        ScannerSerialParity,
        [CashSettingDescriptor("8", typeof(int), SettingContext.Peripherals)]
        ScannerSerialDataBits,
        /// <summary>
        /// Stop bits are kept as a number, and the default is "1", not "0" like the other enum
        /// keys.
        /// </summary>
        [CashSettingDescriptor("1", typeof(StopBits), SettingContext.Peripherals)]
        ScannerSerialStopBits,
        [CashSettingDescriptor("0", typeof(Handshake), SettingContext.Peripherals)]
        ScannerSerialHandshake,
        [CashSettingDescriptor("1", typeof(int), SettingContext.General)]
        MachineId,
        [CashSettingDescriptor("1", typeof(long), SettingContext.General)]
        MachineCode,
        [CashSettingDescriptor("", typeof(string), SettingContext.General)]
        NetworkServerAddress,
        [CashSettingDescriptor("0", typeof(int), SettingContext.General)]
        NetworkServerPort,
        [CashSettingDescriptor("", typeof(string), SettingContext.General)]
        CashServerDbIp,
        [CashSettingDescriptor("8080", typeof(int), SettingContext.General)]
        ListenHttpPort,
        /// <summary>
        /// DebugLevel is key 54, and LoggerLevel below is the same key.
        /// </summary>
        [CashSettingDescriptor("0", typeof(LoggerLevel), SettingContext.General)]
        DebugLevel,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Peripherals)]
        BypassAllPeripherals,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.General)]
        TestMode,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Hidden)]
        IsDailyCalling,
        [CashSettingDescriptor("0", typeof(int), SettingContext.Hidden)]
        DailyClosingValue,
        [CashSettingDescriptor("0", typeof(CeDiType), SettingContext.Display)]
        CeDiType,
        [CashSettingDescriptor("", typeof(string), SettingContext.General)]
        CashName,
        [CashSettingDescriptor("", typeof(string), SettingContext.Display)]
        WorkType,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Display)]
        ShowCustomerDisplay,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Display)]
        CD_scrsvr_enabled,
        [CashSettingDescriptor("60", typeof(int), SettingContext.Display)]
        CD_scrsvr_inactivity_secs,
        [CashSettingDescriptor("10", typeof(int), SettingContext.Display)]
        CustomerDisplayScreenshotLines,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Display)]
        CashItemImage,
        [CashSettingDescriptor("1", typeof(bool), SettingContext.Display)]
        ShowElectronicWidget,
        [CashSettingDescriptor("1", typeof(bool), SettingContext.Display)]
        ShowEletectronicPayment,
        [CashSettingDescriptor("1", typeof(bool), SettingContext.Display)]
        ShowCashPayment,
        [CashSettingDescriptor("1", typeof(bool), SettingContext.Display)]
        DisplayAlertOnSuspectReadings,
        [CashSettingDescriptor("1", typeof(bool), SettingContext.Display)]
        PlayNAKSoundDisable,
        [CashSettingDescriptor("1", typeof(bool), SettingContext.Display)]
        PlayACKSoundDisable,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Display)]
        WithDecimalWithComma,
        /// <summary>
        /// The only price-group key that starts at "1"; Default_PriceGroup shares key 74.
        /// </summary>
        [CashSettingDescriptor("1", typeof(long), SettingContext.General)]
        PriceGroupsID,
        [CashSettingDescriptor("0", typeof(long), SettingContext.General)]
        DefaultPriceGroupsID,
        [CashSettingDescriptor("0", typeof(long), SettingContext.General)]
        DefaultCustomerPricingGroupID,
        [CashSettingDescriptor("0", typeof(long), SettingContext.General)]
        RestaurantTablePriceGroupID,
        [CashSettingDescriptor("0", typeof(int), SettingContext.General)]
        RoundScaleID,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.General)]
        MargeItems,
        [CashSettingDescriptor("0", typeof(CashPaymentType), SettingContext.Payments)]
        AutomaticTender_CashPaymentType,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Printer)]
        Sell_MarkDiscountedLines,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Printer)]
        Sell_Payment_PrintUnitPrice,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Printer)]
        Sell_PrintCustomer,
        [CashSettingDescriptor("", typeof(string), SettingContext.Printer)]
        CashShopDataV3Extern,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Payments)]
        BeDiscount,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Payments)]
        ManageFidelity,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Payments)]
        ManageCoupon,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Payments)]
        ManageCredits,
        [CashSettingDescriptor("0", typeof(long), SettingContext.Payments)]
        GenerateInvoicePaymentCashId,
        [CashSettingDescriptor("0", typeof(long), SettingContext.Payments)]
        GenerateInvoicePaymentPosId,
        [CashSettingDescriptor("0", typeof(long), SettingContext.Payments)]
        GenerateInvoicePaymentFidelityId,
        [CashSettingDescriptor("0", typeof(long), SettingContext.Payments)]
        GenerateInvoicePaymentCreditsId,
        [CashSettingDescriptor("0", typeof(long), SettingContext.Payments)]
        GenerateInvoicePaymentTicketId,
        [CashSettingDescriptor("0", typeof(long), SettingContext.Payments)]
        GenerateInvoicePaymentCouponId,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.General)]
        DoXmlFiles,
        [CashSettingDescriptor("", typeof(string), SettingContext.General, FolderBtn = true)]
        XmlDirectory,
        /// <summary>
        /// The default "100" has no decimal separator, so it parses the same under any culture.
        /// </summary>
        [CashSettingDescriptor("100", typeof(double), SettingContext.Payments)]
        TicketRestaurantPerc,
        [CashSettingDescriptor("", typeof(string), SettingContext.Payments, ComboboxSource = "Departments")]
        TicketRestaurantExcludedDepartmentPerc,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Payments)]
        TicketRestaurantExcludePromotions,
        [CashSettingDescriptor("0", typeof(int), SettingContext.Payments)]
        TicketRestaurantMaxPayed,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Payments)]
        ManageSpecificTicketsForBill,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Payments)]
        PaperTicketActivationPoint,
        [CashSettingDescriptor("0", typeof(TicketAutomaticType), SettingContext.Payments)]
        TicketAutomaticType,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Promotions)]
        PromoCouponEnabled,
        [CashSettingDescriptor("0", typeof(double), SettingContext.Promotions)]
        PromoCouponValueDefault,
        [CashSettingDescriptor("0", typeof(double), SettingContext.Promotions)]
        PromoCouponMinTotalToUse,
        /// <summary>
        /// Dates are ticks, so "0" is DateTime.MinValue until a date is set.
        /// </summary>
        [CashSettingDescriptor("0", typeof(System.DateTime), SettingContext.Promotions)]
        PromoCouponDateFrom,
        [CashSettingDescriptor("0", typeof(System.DateTime), SettingContext.Promotions)]
        PromoCouponDateTo,
        [CashSettingDescriptor("0", typeof(double), SettingContext.Promotions)]
        PromoCouponTicketMinToGenerate,
        [CashSettingDescriptor("0", typeof(System.DateTime), SettingContext.Promotions)]
        PromoEnablePromoFrom,
        [CashSettingDescriptor("0", typeof(System.DateTime), SettingContext.Promotions)]
        PromoEnablePromoTo,
        [CashSettingDescriptor("", typeof(string), SettingContext.Promotions)]
        PromoCouponPrintAddText,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Promotions)]
        PromoCouponBuyOneGetOneEnabled,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Promotions)]
        PromoCouponOutEnabledOnNegativeTicket,
        [CashSettingDescriptor("", typeof(string), SettingContext.Promotions)]
        PromoCouponOutBrands,
        [CashSettingDescriptor("", typeof(string), SettingContext.Promotions, ComboboxSource = "Departments")]
        PromoCouponOutDepartments,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Promotions)]
        PromoCouponInEnabledOnNegativeTicket,
        [CashSettingDescriptor("", typeof(string), SettingContext.Promotions)]
        PromoCouponInBrands,
        [CashSettingDescriptor("", typeof(string), SettingContext.Promotions, ComboboxSource = "Departments")]
        PromoCouponInDepartments,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Promotions)]
        CashCouponIsActive,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Fidelity)]
        FidelityIsEnabled,
        [CashSettingDescriptor("0", typeof(Common.Enum.FidelityEngine), SettingContext.Fidelity)]
        FidelityEngine,
        [CashSettingDescriptor("", typeof(string), SettingContext.Fidelity)]
        FidelityEndPoint,
        [CashSettingDescriptor("", typeof(string), SettingContext.Fidelity)]
        FidelitySocietyCode,
        [CashSettingDescriptor("", typeof(string), SettingContext.Fidelity, Password = true)]
        FidelityPass,
        [CashSettingDescriptor("0", typeof(double), SettingContext.Fidelity)]
        CashForPoint,
        [CashSettingDescriptor("", typeof(string), SettingContext.Fidelity)]
        Fidelity_GiftCard_ClientGuard,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Fidelity)]
        Fidelity_LoyaltyCode_PrintBarCode,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Fidelity)]
        LuxuryStores_IdSquare_ReadOnly_Enabled,
        [CashSettingDescriptor("", typeof(string), SettingContext.Fidelity)]
        LuxuryStores_CediID,
        [CashSettingDescriptor("", typeof(string), SettingContext.Fidelity)]
        PrintFidelityCardCode,
        /// <summary>
        /// The last implicitly numbered member, key 132; a new key placed after it takes 133.
        /// </summary>
        [CashSettingDescriptor("99", typeof(int), SettingContext.Hidden)]
        AuthTokenSecret,

        // The fiscal printer model, as the start-up check reads it.
        [CashSettingDescriptor("0", typeof(CashRtModel), SettingContext.Peripherals)]
        CashRtModelPresent = Rt,
        // The text at the foot of the receipt, as the ticket printing reads it.
        [CashSettingDescriptor("", typeof(string), SettingContext.Printer)]
        CashBankCode = PrinterCaption,
        // The payment terminals, as the start-up check reads them.
        [CashSettingDescriptor("0", typeof(PosType), SettingContext.Payments)]
        POSConnectionType = PosType,
        /// <summary>
        /// Each alias takes the number, and so the stored row, of the member it names:
        /// POSTelIpAddress is PosIp, key 16. Writing through either name changes the same setting.
        /// </summary>
        [CashSettingDescriptor("", typeof(string), SettingContext.Payments)]
        POSTelIpAddress = PosIp,
        /// <summary>
        /// Each alias repeats the descriptor of its member. Reflection that goes through the name,
        /// such as ToString then GetField, may land on either name, so a different default or type
        /// would depend on which one it lands on.
        /// </summary>
        [CashSettingDescriptor("0", typeof(int), SettingContext.Payments)]
        POSTelIpPort = PosPort,
        [CashSettingDescriptor("", typeof(string), SettingContext.Payments)]
        POSTelIpParam1 = TerminalCode,
        [CashSettingDescriptor("", typeof(string), SettingContext.Payments)]
        POSTelIpParam2 = PosMerchant,
        [CashSettingDescriptor("60", typeof(int), SettingContext.Payments)]
        POSTelIpParam3 = PosWaitResponse,
        /// <summary>
        /// Aliases are the same constant as their member. A switch cannot list PosReceiptEnabled
        /// and Pos2Enabled as two cases, and a Dictionary keyed by CashSetting rejects adding both.
        /// </summary>
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Payments)]
        Pos2Enabled = PosReceiptEnabled,
        /// <summary>
        /// POS2ConnectionType is PosReceiptType, key 22, and both read as PosType numbers.
        /// </summary>
        [CashSettingDescriptor("0", typeof(PosType), SettingContext.Payments)]
        POS2ConnectionType = PosReceiptType,
        [CashSettingDescriptor("", typeof(string), SettingContext.Payments)]
        POSTel2IpAddress = PosReceiptIp,
        [CashSettingDescriptor("0", typeof(int), SettingContext.Payments)]
        POSTel2IpPort = PosReceiptPort,
        [CashSettingDescriptor("", typeof(string), SettingContext.Payments)]
        POSTel2IpParam1 = PosReceiptSerialNumber,
        [CashSettingDescriptor("", typeof(string), SettingContext.Payments)]
        POSTel2IpParam2 = PosReceiptMerchant,
        [CashSettingDescriptor("60", typeof(int), SettingContext.Payments)]
        POSTel2IpParam3 = PosReceiptWaitResponse,
        // Working without peripherals, as each screen spells it.
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Peripherals)]
        ByPassPeripherals = BypassAllPeripherals,
        /// <summary>
        /// BypassAllPeripherals and four aliases share key 55. Enum.ToString and Enum.GetName may
        /// return any of the five names, so never compare setting names as text.
        /// </summary>
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Peripherals)]
        BypassPeripheral = BypassAllPeripherals,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Peripherals)]
        setStandAlone = BypassAllPeripherals,
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Peripherals)]
        ExecutionTestNoPeripheral = BypassAllPeripherals,
        // The log level, as the settings screen spells it.
        [CashSettingDescriptor("0", typeof(LoggerLevel), SettingContext.General)]
        LoggerLevel = DebugLevel,
        // The till's name, as the reports spell it.
        [CashSettingDescriptor("", typeof(string), SettingContext.General)]
        CurrentCashName = CashName,
        // The default price group, as the end of a sale reads it.
        [CashSettingDescriptor("1", typeof(long), SettingContext.General)]
        Default_PriceGroup = PriceGroupsID,
        // The automatic ticket payment, as the ticket screen spells it.
        [CashSettingDescriptor("0", typeof(TicketAutomaticType), SettingContext.Payments)]
        ticket_automatic_payment = TicketAutomaticType,
        // The loyalty engine and its connection, as the end of a sale, the coupon check and the bill view spell them.
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Fidelity)]
        Fidelity_Enabled = FidelityIsEnabled,
        /// <summary>
        /// FidelityIsEnabled, key 121, is also read as Fidelity_Enabled and fidelity_engine_enable.
        /// </summary>
        [CashSettingDescriptor("0", typeof(bool), SettingContext.Fidelity)]
        fidelity_engine_enable = FidelityIsEnabled,
        /// <summary>
        /// Enum.GetValues lists aliases too: key 122 appears three times, once for FidelityEngine
        /// and once per alias. Loops over it see repeated keys.
        /// </summary>
        [CashSettingDescriptor("0", typeof(Common.Enum.FidelityEngine), SettingContext.Fidelity)]
        Fidelity_Engine = FidelityEngine,
        [CashSettingDescriptor("0", typeof(Common.Enum.FidelityEngine), SettingContext.Fidelity)]
        fidelity_engine_connection_type = FidelityEngine,
        [CashSettingDescriptor("", typeof(string), SettingContext.Fidelity)]
        Fidelity_EndPoint = FidelityEndPoint,
        [CashSettingDescriptor("", typeof(string), SettingContext.Fidelity)]
        fidelity_engine_url = FidelityEndPoint,
        /// <summary>
        /// FidelityEndPoint, key 123, has three aliases, and all four names read and write one row.
        /// </summary>
        [CashSettingDescriptor("", typeof(string), SettingContext.Fidelity)]
        ArdWalletUrl = FidelityEndPoint,
        [CashSettingDescriptor("", typeof(string), SettingContext.Fidelity)]
        Fidelity_SocietyCode = FidelitySocietyCode,
        [CashSettingDescriptor("", typeof(string), SettingContext.Fidelity)]
        fidelity_engine_user = FidelitySocietyCode,
        /// <summary>
        /// FidelitySocietyCode, key 124, goes by three other names, and all of them share one row.
        /// </summary>
        [CashSettingDescriptor("", typeof(string), SettingContext.Fidelity)]
        ArdWalletKey = FidelitySocietyCode,
        [CashSettingDescriptor("", typeof(string), SettingContext.Fidelity, Password = true)]
        Fidelity_Password = FidelityPass,
        /// <summary>
        /// Password = true is repeated on every alias of FidelityPass, key 125, so each name
        /// carries the same marking.
        /// </summary>
        [CashSettingDescriptor("", typeof(string), SettingContext.Fidelity, Password = true)]
        fidelity_engine_password = FidelityPass,
        [CashSettingDescriptor("", typeof(string), SettingContext.Fidelity, Password = true)]
        ArdWalletShop = FidelityPass,
        /// <summary>
        /// A member added after this one without a value would take 127, CashForPoint's 126 plus
        /// one, and collide with Fidelity_GiftCard_ClientGuard. Give any member added here an
        /// explicit value.
        /// </summary>
        [CashSettingDescriptor("0", typeof(double), SettingContext.Fidelity)]
        Fidelity_CashForPoint = CashForPoint
    }
}
