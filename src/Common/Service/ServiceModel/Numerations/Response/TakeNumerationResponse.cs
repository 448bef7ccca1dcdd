using Common.Model;

namespace Common.Service.ServiceModel.Numerations.Response
{
    public class TakeNumerationResponse
    {
        public bool Result { get; set; }
        /// <summary>
        /// NumerationsModel stays null unless assigned, so read it together with Result.
        /// </summary>
        public NumerationsModel NumerationsModel { get; set; }
    }
}
