/*
 * Event codes carried in the wParam of Wm.WtsSessionChange, running from 0x1 to 0xB with no gaps.
 * They are plain int constants rather than an enum, so a handler compares the message's wParam,
 * cast to int, directly against them, for example in a switch. A code outside this range matches
 * none of them, and the handler should ignore it.
 */
namespace MelmeRix.Native
{
    internal static class Wts
    {
        /// <summary>
        ///  The session identified by lParam was connected to the console terminal or RemoteFX session.
        /// </summary>
        public const int ConsoleConnect = 0x1;
        /// <summary>
        ///  The session identified by lParam was disconnected from the console terminal or RemoteFX session.
        /// </summary>
        public const int ConsoleDisconnect = 0x2;
        /// <summary>
        ///  The session identified by lParam was connected to the remote terminal.
        /// </summary>
        public const int RemoteConnect = 0x3;
        /// <summary>
        ///  The session identified by lParam was disconnected from the remote terminal.
        /// </summary>
        public const int RemoteDisconnect = 0x4;
        /// <summary>
        ///  A user has logged on to the session identified by lParam.
        /// </summary>
        public const int SessionLogon = 0x5;
        /// <summary>
        ///  A user has logged off the session identified by lParam.
        /// </summary>
        public const int SessionLogoff = 0x6;
        /// <summary>
        ///  The session identified by lParam has been locked.
        /// </summary>
        public const int SessionLock = 0x7;
        /// <summary>
        ///  The session identified by lParam has been unlocked.
        /// </summary>
        public const int SessionUnlock = 0x8;
        /// <summary>
        ///  The session identified by lParam has changed its remote controlled status. To determine the status, call <see cref="WTSIsRemoteSessionControlled"/>.
        /// </summary>
        public const int SessionRemoteControl = 0x9;

        /// <summary>
        /// SessionCreate and SessionTerminate, like the codes above, identify their session through
        /// lParam.
        /// </summary>
        public const int SessionCreate = 0xA;

        public const int SessionTerminate = 0xB;
    }
}
