using System;

namespace StandardHelper.Enum
{
    /// <summary>
    /// Rights an operator holds besides the user level, one bit each, stored together as a
    /// number in Users.CashPriviledges.
    /// </summary>
    [Flags]
    public enum CashPriviledge
    {
        Sell = 1 << 0,
        Payments = 1 << 1,
        ManageDiscount = 1 << 2,
        SetDiscountOnTotal = 1 << 3,
        ManageReturnedDoc = 1 << 4,
        ReturnEnabled = 1 << 5,
        RETURN_FROM_TICKET = 1 << 6,
        RemoveItemReturnFromClosedTicket = 1 << 7,
        CancellaRigaDocumento = 1 << 8,
        Edit_Disabled = 1 << 9,
        CurrentCashierRefund = 1 << 10,
        ChildCoupon = 1 << 11,
        ChildFideslity = 1 << 12,
        CASH_OPERATION = 1 << 13,
        ChangeCassetteInventory = 1 << 14,
        CanSeeCashContent = 1 << 15,
        DAILY_CLOSING = 1 << 16,
        DAILY_READ = 1 << 17,
        PRE_BILL_PRINT = 1 << 18,
        PERMISSION_UPDATE_BILL = 1 << 19,
        Auth_Ins = 1 << 20,
        CanAccessSettings = 1 << 21
    }
}
