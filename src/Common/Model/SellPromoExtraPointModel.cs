using System;

namespace Common.Model
{
    /// <summary>
    /// SerializableAttribute is not inherited, so Models must carry it too for binary
    /// serialization.
    /// </summary>
    [Serializable]
    public class SellPromoExtraPointModel : Models
    {
    }
}
