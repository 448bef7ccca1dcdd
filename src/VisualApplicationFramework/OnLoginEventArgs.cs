using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Carries no data; subscribers get only the event itself.
    /// </summary>
    public class OnLoginEventArgs : EventArgs
    {
    }
}
