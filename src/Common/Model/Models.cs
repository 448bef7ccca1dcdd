using System;

namespace Common.Model
{
    /// <summary>Base of the till's models: the ID of the row they show.</summary>
    [Serializable]
    public class Models
    {
        public long ID { get; set; }
    }
}
