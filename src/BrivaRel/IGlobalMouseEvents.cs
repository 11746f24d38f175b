namespace BrivaRel
{
    using System;
    using System.Windows.Forms;

    internal interface IGlobalMouseEvents : IDisposable
    {
        /// <summary>
        /// Raised for clicks made anywhere on the system, not only inside Excel.
        /// </summary>
        event MouseEventHandler GlobalMouseClick;
    }
}
