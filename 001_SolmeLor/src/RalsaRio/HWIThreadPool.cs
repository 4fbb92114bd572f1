namespace RalsaRio
{
    using System;
    using System.Threading;

    /// <summary>
    /// Matches System.Threading.TimerCallback's signature; inside RalsaRio this name takes
    /// precedence.
    /// </summary>
    internal delegate void TimerCallback(Object state);
}
