/*
 * Plain holder for one notification: when it arrived, who sent it, and its text.
 */
using System;

namespace CydeNo.Core
{
    public sealed class GameNotification
    {
        public DateTime TimeReceived { get; set; }
        public string Source { get; set; }
        public string Message { get; set; }

        public GameNotification()
        { }
    }
}
