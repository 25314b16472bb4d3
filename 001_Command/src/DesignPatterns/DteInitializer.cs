/*
 * Waits for the shell to leave its zombie state and then runs a callback once. The constructor
 * subscribes to shell property changes, and the handler unsubscribes and invokes the callback when
 * the zombie property becomes false.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System;
namespace DesignPatterns
{
    // Class to initialize the Visual Studio DTE when it's ready.
    class DteInitializer : IVsShellPropertyEvents
    {
        IVsShell shellService;
        /// <summary>
        /// Token returned by AdviseShellPropertyChanges, needed to unsubscribe; reset to zero
        /// afterwards.
        /// </summary>
        uint cookie;
        Action callback;
        internal DteInitializer(IVsShell shellService, Action callback)
        {
            this.shellService = shellService;
            this.callback = callback;
            ErrorHandler.ThrowOnFailure(this.shellService.AdviseShellPropertyChanges(this, out cookie));
        }
        #region IVsShellPropertyEvents Members

        public int OnShellPropertyChange(int propid, object var)
        {
            // When zombie state changes to false, finish package initialization
            if ((int)__VSSPROPID.VSSPROPID_Zombie == propid)
            {
                if ((bool)var == false)
                {
                    // Unsubscribe before invoking the callback so later property changes cannot
                    // run it again.
                    ErrorHandler.ThrowOnFailure(shellService.UnadviseShellPropertyChanges(cookie));
                    cookie = 0;
                    callback();
                }
            }
            return VSConstants.S_OK;
        }
        #endregion
    }
}
