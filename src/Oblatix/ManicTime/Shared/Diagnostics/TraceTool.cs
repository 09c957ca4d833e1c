/*
 * Forwards to Logger. Info builds its line with string.Format first, so a format with unmatched
 * braces throws.
 */
using System;
using Oblatix.ManicTime.Client.Win.Logging;

namespace Oblatix.ManicTime.Shared.Diagnostics
{
    public static class TraceTool
    {
        public static void Info(string format, params object[] args) => Logger.Write(string.Format(format, args));

        public static void Error(Exception exception) => Logger.Error(exception);
    }
}
