using System;

namespace Common.Model
{
    /// <summary>
    /// Binary serialization also needs the base class Models marked Serializable.
    /// </summary>
    [Serializable]
    public class BarcodeModel : Models
    {
    }
}
