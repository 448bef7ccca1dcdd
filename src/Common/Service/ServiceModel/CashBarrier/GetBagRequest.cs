using ServiceStack;

namespace Common.Service.ServiceModel.CashBarrier
{
    /// <summary>The lines of a bag, by the balance group of its scales and the bag number on its label.</summary>
    public class GetBagRequest : IReturn<GetBagResponse>
    {
        public GetBagRequest(int balanceGroup, int bag)
        {
            BalanceGroup = balanceGroup;
            Bag = bag;
        }

        public int BalanceGroup { get; set; }
        public int Bag { get; set; }
    }
}
