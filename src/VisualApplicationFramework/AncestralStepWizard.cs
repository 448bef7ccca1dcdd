using System.Collections.Generic;
using System.Windows;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Base of a wizard shown by PageWizard: Steps are its pages in order, Model is the object they
    /// fill in, which PageWizard.TryGetModel hands back.
    /// </summary>
    public abstract class AncestralStepWizard
    {
        public List<FrameworkElement> Steps { get; } = new List<FrameworkElement>();

        public object Model { get; protected set; }
    }
}
