namespace VisualApplicationFramework
{
    /// <summary>
    /// Kind of a PopUp. It decides the buttons the popup shows and so the result it gives: OK and
    /// Yes give DialogResult true, No and Annulla give false.
    /// </summary>
    public enum TypePopUp
    {
        // Messages with one OK button; the kinds differ only in the colour of the popup.
        Information,
        Warning,
        Error,
        SuccessPopUp,
        // Message with an OK button that also closes by itself after a few seconds.
        AutoClose,
        // Question with Yes and No.
        YesNo,
        // The controls the caller adds to ControlWrapPanel, with OK and Annulla.
        OkCancel,
        Settings,
        CashCounter,
        MessageWithArticle,
        // Cash operations, with OK and Annulla; MainDashboard.setTypeOperation dispatches on them.
        Withdrawal,
        Deposit,
        Transfer,
        Check,
        // Progress of a cash-in whose message the caller updates: OK accepts, Annulla cancels.
        Working,
        // Wait message without buttons, closed by the caller.
        Wait,
        // Wait message with Annulla only.
        WaitCanceCustum,
        // Menus without buttons of their own: the caller adds its buttons and closes the popup.
        BaseWrapPanel,
        ButtonListImg,
        ControlWGrid,
        Operator,

        // Information: the same results (OperationDone, OperationFailed, NotAuth, ...) are shown
        // under these names in the other pieces of the dashboard.
        INFO = Information,
        InfoChiudi = Information,
        Ok = Information,
        _OK = Information,
        Message = Information,

        // Warning: NotAuth is shown as Alert (MainDashboard) and as Warning (UtilityModules),
        // the daily-closing error as warning (App) and as WarningPopUp (MainDashboardPeripherals);
        // Exclamation and Alarm carry the same kind of notice (amount exceeded, not enough cash).
        warning = Warning,
        WarningPopUp = Warning,
        Alert = Warning,
        Alarm = Warning,
        Exclamation = Warning,

        // Error: the same login messages are danger in App and Error/ErrorEx in the dashboard's
        // copy of the login, PrinterError is ErrorPopUp and Error; FAIL comes with
        // WindowsDictionary.ERROR.
        ERROR = Error,
        ErrorPopUp = Error,
        danger = Error,
        ErrorMsg = Error,
        ErrorChiudi = Error,
        ErrorEx = Error,
        FAIL = Error,

        // Success: DailyClosingSuccess is success in App and SuccessPopUp in the dashboard;
        // ValidationMsg shows OperationComplete next to ErrorMsg's OperationFailed.
        success = SuccessPopUp,
        ValidationMsg = SuccessPopUp,

        // Yes/No: every caller reads DialogResult == true as the answer; QuestionMsg fills a
        // variable named popYesNo, ConfirmOperation is asked as Info and as Question.
        YesNO = YesNo,
        YN = YesNo,
        Question = YesNo,
        QuestionMsg = YesNo,
        Info = YesNo,
        AskContinue = YesNo,

        // OK/Cancel: each caller adds a text box (or the keypad) to ControlWrapPanel and reads it
        // only when DialogResult is true.
        OKCancel = OkCancel,
        Confirm = OkCancel,
        Input = OkCancel,
        TextAndLabel = OkCancel,
        InsertNumber = OkCancel,
        _2x2Bottoms = OkCancel,

        // Wait: DailyClosingOnProgress is wait in App and WaitingPopUp in the dashboard,
        // PaymentOnProgress is Wait and WaitCustum.
        wait = Wait,
        WaitingPopUp = Wait,
        WaitCustum = Wait,

        // Menus: both fill the same _operationalPopUp with the operation buttons and Close.
        Operational = BaseWrapPanel,

        // Cash operations: the menu passes the short names, setTypeOperation tests these.
        WithdrawalMoneyOperation = Withdrawal,
        DepositMoneyOperation = Deposit,
        TransferMoneyOperation = Transfer,
        CheckMoneyOperation = Check
    }
}
