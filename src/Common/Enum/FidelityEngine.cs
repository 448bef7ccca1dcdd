namespace Common.Enum
{
    public enum FidelityEngine
    {
        Cyneren,
        PromoShops,
        ArdWallet,
        FidelityEngineIdSquare,

        // The same engines as the screens that close a sale, show a bill and check coupons
        // spell them.
        Nerp = Cyneren,
        FidelityEngineCyneren = Cyneren,
        PromoShop = PromoShops,
        FidelityEnginePromoShop = PromoShops,
        arden = ArdWallet
    }
}
